using UnityEngine;

/// <summary>
/// A bot's weapon id and state, read and set by the weapon scripts. Its movement is not part of
/// these scripts.
/// </summary>
public class BotController : MonoBehaviour
{
    public enum BotState { RunToPlayer, RunToWeapon, Stunned }

    public int weaponId;
    public BotState state;
    public bool isActive = true;
    public Animator animator;
    float stunEnd;

    void Update()
    {
        if (state == BotState.Stunned && Time.time >= stunEnd)
            state = BotState.RunToPlayer;
    }

    public void Stun(float seconds)
    {
        state = BotState.Stunned;
        stunEnd = Time.time + seconds;
    }

    public void Death()
    {
        isActive = false;
        LevelController.instance.BotDies(gameObject);
        Destroy(gameObject);
    }
}
