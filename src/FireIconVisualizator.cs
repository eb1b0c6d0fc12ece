using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts the sprite of the player's weapon type on the fire button. sprites is indexed by
/// Weapon.WeaponType.
/// </summary>
public class FireIconVisualizator : MonoBehaviour
{
    public Image image;
    public Sprite[] sprites;

    private static FireIconVisualizator _instance;
    public static FireIconVisualizator instance {
        get {
            if (_instance == null) {
                _instance = GameObject.FindObjectOfType<FireIconVisualizator>();
            }
            return _instance;
        }
    }

    public void SetSprite(Weapon.WeaponType type) {
        image.sprite = sprites[(int)type];
    }
}
