/*
 * Instantiates the level prefab for the saved 1-based levelCurrent, so a saved 1 loads
 * levelInfos[0].
 */
using UnityEngine;

public class initiate : MonoBehaviour {
	void Awake () {

		Instantiate(LevelController.instance.levelInfos[PlayerPrefs.GetInt("levelCurrent")-1].levelPrefab);
	}
}
