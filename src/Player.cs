/*
 * Holds a character's health and routes kills to either BotController or PlayerController,
 * depending on isBot.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public bool isBot;
    public int health;
    public int maxHealth = 5000;

    void Start()
    {
        // Bots start on 5 health, while the player starts on maxHealth.
        if (isBot)
            health = 5;
        else
            health = maxHealth;
    }

    void Update()
    {
        
    }

    public void Kill()
    {
        health = 0;
        if (isBot)
        {
            // Death is only called while the controller is active, so repeat kills after
            // deactivation only zero health.
            if (GetComponent<BotController>().isActive)
                GetComponent<BotController>().Death();
        }
        else
        {
            if (GetComponent<PlayerController>().isActive)
                GetComponent<PlayerController>().Death();
        }
    }

    public void SetActive(bool on)
    {
        if (isBot)
            GetComponent<BotController>().isActive = on;
        else
            GetComponent<PlayerController>().isActive = on;
    }
}
