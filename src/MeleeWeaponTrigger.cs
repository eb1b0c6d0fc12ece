/*
 * Turns contact with a weapon's trigger colliders into hits during a window opened by
 * ActivateTrigger and closed by DeactivateTrigger. Each object is handled at most once per window
 * through whatIhit. A bot hit with positive Damage dies and scores a melee kill; with zero or
 * negative Damage it is stunned. A hit player is stunned and disarmed, and is killed when Damage
 * is positive or when more than a second of stun remains before this trigger's first hit. A bot's
 * main trigger passes activation to the triggers in MWT and applies no hits itself.
 */
using UnityEngine;

public class MeleeWeaponTrigger : MonoBehaviour {

	public Collider[] coll;//Collider for Melee Objects where attack happens
	private Animator animator;//Animator to track status of attack
	public Weapon weapon;

	public bool BotsMainMWT;//if used by bot

	public MeleeWeaponTrigger[] MWT;//other MeleeTriggers for other bodyparts

	public bool HitAnything;

	public bool isBot;
    public int Damage = 500;
    System.Collections.Generic.List<GameObject> whatIhit = new System.Collections.Generic.List<GameObject>();

	// Use this for initialization
	void Start () {
		// With no colliders assigned, every collider on this object is used.
		if(coll.Length == 0)coll = GetComponents<Collider>();
		animator = GetComponent<Animator>();
	}
	
	void Update () {
		
	}

	/// <summary>
	/// Colliders start disabled each time the object is enabled, so hits register only between
	/// ActivateTrigger and DeactivateTrigger.
	/// </summary>
	void OnEnable(){
		ActivateColl(false);
	}

	void OnTriggerEnter (Collider other) {
        if (!whatIhit.Contains(other.gameObject)) {
            // Objects with a BulletsReflector are ignored and not recorded, so later contacts
            // check them again.
            if (other.GetComponent<BulletsReflector>()) return;

            whatIhit.Add(other.gameObject);
            // Skips the wielder's own root. A bot's main trigger records hits but applies none.
            if (other.transform != transform.parent.root && !BotsMainMWT) {
                Vector3 centr = Vector3.Lerp(transform.position, other.transform.position, .5f);
                if (other.CompareTag("bot")) {
                    if (Damage > 0) {
                        GameController.instance.EarnScoreForKill(GameController.KillType.melee);
                        other.GetComponent<BotController>().Death();
                    } else {
                        other.GetComponent<BotController>().Stun(1.5f);
                    }
                    GameController.instance.SpawnBlood(centr);
                }
                else if (other.CompareTag("Player")) {
                    UnityStandardAssets.Characters.FirstPerson.FirstPersonController playerF =
                        other.GetComponent<UnityStandardAssets.Characters.FirstPerson.FirstPersonController>();
                    if (playerF != null) {
                        if ((playerF.isStunned && !(HitAnything)
                                && playerF.StunTimer > Time.time + 1)
                            || Damage > 0) {
                            other.GetComponent<Player>().Kill();
                        }
                        playerF.Stun(1.5f);
                        WeaponController wp = other.GetComponent<WeaponController>();
                        // The player's weapon drops 3 units in front of them, keeping its ammo.
                        if (!wp.isUnarmed)
                            LevelController.instance
                                .SpawnNewWeapon(wp.currentWeaponId, wp.weapons[wp.currentWeaponId].bulletsInMag, other.transform.position + other.transform.forward * 3);

                        wp.ChangeWeaponToZERO();
                        GameController.instance.SpawnBlood(centr);
                    }
                }

                // Only the first hit in a window takes one from bulletsInMag. At 0, the bullet
                // prefab of the weapon's throwable variant is spawned at this trigger and the
                // wielder is disarmed.
                if (!HitAnything) {
                    weapon.bulletsInMag--;
                    HitAnything = true;
                    if (weapon.bulletsInMag <= 0) {
                        Instantiate(weapon.SameButThrowable.bulletPrefab, transform.position, transform.rotation);

                        weapon.wp.ChangeWeaponToZERO();
                    }
                }
            }
        }
    }

    void ActivateColl(bool act){
		for(int i=0;i<coll.Length;i++){
			if(coll[i]){
				coll[i].enabled = act;
			}
		}
	}

	/// <summary>
	/// Clears the hit list and HitAnything so a fresh window starts. A bot's main trigger also
	/// opens each trigger in MWT.
	/// </summary>
	public void ActivateTrigger(){
        whatIhit.Clear(); 
		ActivateColl(true);
        HitAnything = false;
        if (BotsMainMWT){
			for(int i =0;i<MWT.Length;i++){
				MWT[i].ActivateTrigger();
			}
		}
	}

	public void DeactivateTrigger(){
        whatIhit.Clear();
        ActivateColl(false);
		if(animator != null)animator.SetBool("Attack", false);
		if(BotsMainMWT){
			for(int i =0;i<MWT.Length;i++){
				MWT[i].DeactivateTrigger();
			}
		}
        HitAnything = false;
    }
}
