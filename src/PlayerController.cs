/*
 * Handles the player's life count on GameController. Death removes one life unless a 0.7 second
 * invulnerability window is still running, and at zero lives it plays the "sndDie" sound and calls
 * LevelController.Lose. Update gives back one life every 10 seconds while lives are below 3. Every
 * hit pushes that regeneration back by the full cooldown.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public bool isActive;
    WeaponController wc;
    public GameController gameController;
    public Player player;
    float invulnerabilityTimer;
    float invulnerabilityDuration = 0.7f;
    float healthRegenTimer;
    float healthRegenCooldown = 10f;

    void Awake()
    {
        isActive = true;
        wc = GetComponent<WeaponController>();
    }

    void Update()
    {
        // healthRegenTimer starts at 0, so if lives begin below 3 the first life returns
        // immediately.
        if (Time.time > healthRegenTimer)
        {
            if (GameController.instance.Lives < 3)
            {
                GameController.instance.Lives++;
                GameController.instance.UpdateKillsAndScoreTexts();
                healthRegenTimer = Time.time + healthRegenCooldown;
                return;
            }
        }
    }

    public void Death()
    {
        if (invulnerabilityTimer < Time.time)
        {
            // Restarts the regeneration cooldown, so a hit at time 20 delays the next regained
            // life until 30.
            healthRegenTimer = Time.time + healthRegenCooldown;
            GameController.instance.Lives--;
            BloodScreen.instance.StartBleeding();
            GameController.instance.UpdateKillsAndScoreTexts();
            if (GameController.instance.Lives <= 0)
            {
                isActive = false;
                Debug.LogWarning("YOU DIE!");
                GameObject.Find("sndDie").GetComponent<AudioSource>().Play();
                LevelController.instance.Lose();
            }
            // Set after every counted hit, so further hits within 0.7 seconds are ignored.
            invulnerabilityTimer = Time.time + invulnerabilityDuration;
        }
    }
}
