/*
 * Instantiates the assigned prefab in Awake, so it exists before any Start in the scene runs.
 */
using UnityEngine;

public class InitWorld : MonoBehaviour
{
    public GameObject prefab;

    private void Awake() {
        Instantiate(prefab);
    }
}
