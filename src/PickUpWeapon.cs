/*
 * Drives a weapon pickup lying in the level. On Start it shows the model for WeaponId and, if a
 * downward ray within 30 units hits the wallsOnly layers, lets the pickup sink to the hit point at
 * one unit per second. Bots that touch it take the weapon straight away if they are unarmed or
 * hold weapon 20. The weapon's spawn point is then removed and the bot is sent after the player.
 * The player only reports entering and leaving the trigger to GameController with 1 and -1.
 */
using UnityEngine;

public class PickUpWeapon : MonoBehaviour
{
    public int WeaponId;
    public bool FullyLoaded;
    public int Ammo;

    public GameObject[] WeaponModels;

    Transform tr;

    /// <summary>
    /// Indexed by WeaponId, so it needs an entry for every weapon id that can be set.
    /// </summary>
    public bool[] canRotate;
    public bool[] canSpawn;

    bool movingToTargetPosition;
    Vector3 targetPosition;
    public LayerMask wallsOnly;

    void Start()
    {
        tr = transform;
        SetWeapon(WeaponId);
        // Needs tr set first, since Update moves tr once a ground point is found.
        SetTargetPosition();
    }

    public void SetTargetPosition()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 30, wallsOnly))
        {
            targetPosition = hit.point;
            movingToTargetPosition = true;
        }
    }

    void Update()
    {
        if (canRotate[WeaponId])
            tr.Rotate(Vector3.up * Time.deltaTime * 160);
        if (movingToTargetPosition)
        {
            // Uses Time.deltaTime as the maximum step, so the pickup falls at one unit per second.
            tr.position = Vector3.MoveTowards(tr.position, targetPosition, Time.deltaTime);

            // Stops once within 0.1 vertically, so a tiny remaining offset is left in place.
            if (Mathf.Abs(tr.position.y - targetPosition.y) < 0.1f)
                movingToTargetPosition = false;
        }
    }

    /// <summary>
    /// Hides every model before showing the chosen one, so weaponID must be a valid index into
    /// WeaponModels.
    /// </summary>
    public void SetWeapon(int weaponID)
    {
        for (int i = 0; i < WeaponModels.Length; i++)
        {
            WeaponModels[i].SetActive(false);
        }
        WeaponModels[weaponID].SetActive(true);
        WeaponId = weaponID;
        if (weaponID == 20)
        {
            Debug.Log("<color=red> Fists spawned in PickUpWeapon</color>");
        }
    }

    public void BotPickUpWeapon(WeaponController wp)
    {
        // A bot that already holds a weapon other than 20 ignores the pickup.
        if (wp.isUnarmed || wp.currentWeaponId == 20)
        {
            wp.ChangeWeaponTo(WeaponId);
            if (FullyLoaded)
            {
                // A fully loaded pickup fills the magazine to its size; otherwise the stored Ammo
                // count is used.
                wp.weapons[WeaponId].bulletsInMag = wp.weapons[WeaponId].bulletsMagSize;
            }
            else
            {
                wp.weapons[WeaponId].bulletsInMag = Ammo;
            }
            wp.weapons[WeaponId].canFire = true;
            wp.GetComponent<BotController>().weaponId = WeaponId;
            wp.GetComponent<BotController>().state = BotController.BotState.RunToPlayer;
            LevelController.instance.RemoveSpawnPoint(gameObject);
            // Passes -1 for the consumed pickup, just as OnTriggerExit does when the player leaves
            // it.
            GameController.instance.CheckIfCanPickUpSomething(-1, gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        WeaponController wp = other.GetComponent<WeaponController>();
        if (wp != null)
        {
            if (wp.isBot)
            {

                BotController bot = wp.GetComponent<BotController>();
                Hammer hammer = GetComponent<Hammer>();
                // True when the object carries an enabled Hammer whose master is some transform
                // other than this bot.
                bool isBotOwnedWeapon = hammer && hammer.enabled && hammer.myMaster && hammer.myMaster != wp.transform;

                // Stunned bots and other bots' hammers are skipped.
                if (bot && bot.state != BotController.BotState.Stunned && !isBotOwnedWeapon)
                {
                    BotPickUpWeapon(wp);
                }
            }
            else
            {
                GameController.instance.CheckIfCanPickUpSomething(1, gameObject);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        WeaponController wp = other.GetComponent<WeaponController>();
        if (wp != null)
        {
            if (!wp.isBot)
            {
                GameController.instance.CheckIfCanPickUpSomething(-1, gameObject);
            }
        }
    }
}
