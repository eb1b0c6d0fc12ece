using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the money earned for a kill, as "+n", until the text's HideByTimer hides it.
/// </summary>
public class BonusMoneyForKillVisualize : MonoBehaviour
{
    public Text text;

    private static BonusMoneyForKillVisualize _instance;
    public static BonusMoneyForKillVisualize instance {
        get {
            if (_instance == null) {
                _instance = GameObject.FindObjectOfType<BonusMoneyForKillVisualize>();
            }
            return _instance;
        }
    }

    public void AddScore(int amount) {
        text.text = "+" + amount;
        text.gameObject.SetActive(true);
    }
}
