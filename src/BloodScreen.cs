using UnityEngine;

/// <summary>
/// Shows the blood overlay on a hit until the overlay's HideByTimer hides it.
/// </summary>
public class BloodScreen : MonoBehaviour
{
    public GameObject overlay;

    private static BloodScreen _instance;
    public static BloodScreen instance {
        get {
            if (_instance == null) {
                _instance = GameObject.FindObjectOfType<BloodScreen>();
            }
            return _instance;
        }
    }

    public void StartBleeding() {
        overlay.SetActive(true);
    }
}
