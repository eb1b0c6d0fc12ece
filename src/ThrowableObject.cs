/*
 * Breaks a thrown object apart on its first trigger contact and applies the hit to whatever it
 * touched. Crack freezes the main body, frees the Rigidbody parts with their colliders, and
 * schedules removal after 3 seconds; Cracked makes every later contact return early. A bot that is
 * already stunned is killed and scores a melee kill. A first-person player whose stun timer runs
 * more than a second past now is killed. In both cases the target is then stunned for 1.5 seconds.
 */
using UnityEngine;
using UnityStandardAssets.Characters.FirstPerson;

    public class ThrowableObject : MonoBehaviour
    {
        public Rigidbody[] Parts;
        bool Cracked;
        AudioSource audioSource;
        public AudioClip WhenBroken;
        void Start()
        {
            audioSource = GetComponent<AudioSource>();
        }

        void Update()
        {

        }

        void Crack()
        {
            if (audioSource != null)
            {
                audioSource.PlayOneShot(WhenBroken);
            }
            GetComponent<Rigidbody>().isKinematic = true;
            for (int i = 0; i < Parts.Length; i++)
            {
                Parts[i].isKinematic = false;
                Parts[i].GetComponent<Collider>().enabled = true;
            }
            Cracked = true;
            Destroy(this.gameObject, 3);
        }

        void OnTriggerEnter(Collider other)
        {
            if (!Cracked)
            {
                Crack();
            }
            else
            {
                return;
            }
            var _b = other.GetComponent<BotController>();
            if (_b != null)
            {
           if (other.GetComponent<BotController>().state == BotController.BotState.Stunned)
            {
                other.GetComponent<Player>().Kill();
                GameController.instance.EarnScoreForKill(GameController.KillType.melee);
            }
                _b.Stun(1.5f);
            }
            var _p = other.GetComponent<FirstPersonController>();
            if (_p != null)
            {
                if (_p.isStunned && _p.StunTimer > Time.time + 1)
                {
                    other.GetComponent<Player>().Kill();
                }
                _p.Stun(1.5f);
                var wc = other.GetComponent<WeaponController>();

                // An armed player drops the current weapon three units in front, with its loaded
                // rounds, and is then left unarmed.
                if (!wc.isUnarmed)
                {
                    LevelController.instance.SpawnNewWeapon(wc.currentWeaponId, wc.weapons[wc.currentWeaponId].bulletsInMag, other.transform.position + other.transform.forward*3);
                }
                wc.ChangeWeaponToZERO();
        }
        }
    }
