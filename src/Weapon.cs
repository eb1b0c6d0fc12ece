/*
 * Runs one weapon's firing cycle and magazine bookkeeping, driven by WeaponController through the
 * shared wp reference. Fire starts the FireAction coroutine only while the weapon is active and
 * canFire is set. FireAction clears canFire, plays the sound, spawns projectiles or triggers melee
 * through FireType, waits shootDelay and then spends a round. An emptied magazine either swaps the
 * controller to the SameButThrowable variant with one round or leaves it unarmed. Reloads move a
 * spare magazine from bulletsMag into bulletsInMag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Weapon : MonoBehaviour
{
    public Weapon SameButThrowable;
    public enum WeaponType { NA, Raycast, PhysicalBullets, throwable,melee }
    public bool canFire=true;
    public bool isBot;
    public bool hasSound;
    public bool isActive;
    public string weaponName;
    public int bulletsInMag;
    public int bulletsMag;
    public int bulletsMagSize;
    public int bulletsPerShot=1;
    public int bulletsOchered = 1;
    public float shootDelay;
    public float rechargeDelay;
    public GameObject weaponObject;
    AudioSource sound;
    public AudioClip soundFire;
    public AudioClip soundRecharge;
    public WeaponType weaponType;
    public float weaponGranade_force;
    public float weaponGranade_forceH;
    public float weaponGranade_rotation;
    public GameObject bulletPrefab;
    public WeaponController wp;
    public bool recharging;
    public Animator meleeAnimator;
    public float CurrentShootDelay;
    float bulletSpeedMultiplier = 0.6f;

    void Start()
    {
        sound = GetComponent<AudioSource>();
        // Bots run with this component disabled, so the CurrentShootDelay countdown in Update only
        // ticks for players.
        this.enabled = !isBot;
    }

    public void SetActive(bool on)
    {
        if (on)
        {
            isActive = true;
        }
        else
        {
            isActive = false;
        }
        weaponObject.SetActive(on);
    }

    public void Fire()
    {
        if (isActive)
        {
            if (canFire)
            {
                StartCoroutine("FireAction");
            }
        }
    }


    IEnumerator FireAction()
    {
        if (bulletsInMag > 0)
        {
            // canFire is cleared before the wait because WeaponController calls Fire every frame
            // while firing; without this, a second FireAction could start during shootDelay.
            canFire = false;
            if (hasSound && soundFire != null)
            {
                if (sound.clip == null || sound.clip.name != soundFire.name)
                {
                    sound.clip = soundFire;
                }
                sound.Play();
            }
            FireType();
            CurrentShootDelay = shootDelay;
            // Shield and Hammer skip the delay and continue at once.
            if (weaponName != "Shield" && weaponName != "Hammer")
            {
                yield return new WaitForSeconds(shootDelay);
            }
            if (weaponType != WeaponType.melee)
            {
                // The round is spent after the delay, so bulletsInMag still counts it while the
                // shot is in flight. Melee never spends rounds and so never reaches the
                // empty-magazine branch.
                bulletsInMag--;
            }
            if (weaponName == "Hammer")
            {
                // A Hammer shot ends with the holder unarmed and this weapon's canFire left false.
                wp.ChangeWeaponToZERO();
                yield break;

            }
            if (bulletsInMag == 0 && weaponType != WeaponType.melee)
            {
                // The throwable variant is switched in with exactly one round and canFire set, so
                // a gun fired down to 0 becomes a form ready to throw once. Bots go back to
                // RunToPlayer.
                if (SameButThrowable != null && weaponName != "Shield")
                {
                    wp.ChangeWeaponTo(SameButThrowable);
                    wp.weapons[wp.currentWeaponId].bulletsInMag = 1;
                    wp.weapons[wp.currentWeaponId].canFire = true;
                    wp.weapons[wp.currentWeaponId].weaponObject.SetActive(true);
                    if (isBot)
                    {
                        wp.GetComponent<BotController>().state = BotController.BotState.RunToPlayer;
                    }
                }
                else
                {
                    wp.ChangeWeaponToZERO();
                }
            }
            else
            {
                // Only a weapon that still has rounds, or a melee weapon, is re-armed for the next
                // Fire.
                canFire = true;
            }
        }
        else
        {
            // With an empty magazine, the weapon switches to its throwable variant if there is
            // one, then checks the weapon one index below the now-current id. If that weapon has a
            // throwable variant the controller throws; otherwise one round is added and FireAction
            // restarts to fire it.
            if (SameButThrowable)
            {
                wp.ChangeWeaponTo(SameButThrowable);
            }
            if (wp.weapons[wp.currentWeaponId - 1].SameButThrowable)
            {
                wp.Throw();
            }
            else
            {
                bulletsInMag++;
                StartCoroutine("FireAction");
            }
        }
    }

    public void WeaponFix()
    {
        if (bulletsMag > 0)
        {
            // Refills the magazine without spending a spare one, unlike WeaponRechargeNow and
            // WeaponRecharge, which both decrement bulletsMag.
            bulletsInMag = bulletsMagSize;
            if (this.gameObject.name == "w4")
            {
                Debug.LogError("bulletsInMag");
            }
        }
    }

    public void WeaponRechargeNow()
    {
        if (bulletsMag > 0)
        {
            bulletsMag--;
            canFire = true;
            bulletsInMag = bulletsMagSize;
            Debug.LogError("Recharged!!!");
        }

    }

    IEnumerator WeaponRecharge()
        {
            canFire = false;
            recharging = true;
            if (hasSound && soundRecharge != null)
            {
                if (sound.clip == null || sound.clip.name != soundRecharge.name)
                {
                    sound.clip = soundRecharge;
                }
                sound.Play();
            }
            // Each loop adds rechargeDelay / 10 to i until it reaches rechargeDelay / 2, which
            // takes about five steps per direction, each waiting rechargeDelay / 20. With
            // rechargeDelay 2 the model drops 0.05 per step, 0.25 in all, then rises back, taking
            // about one second.
            Vector3 pos = transform.localPosition;
            for (float i = 0; i < rechargeDelay / 2; )
            {
                transform.localPosition += new Vector3(0, -0.05f * rechargeDelay / 2, 0);
                yield return new WaitForSeconds(rechargeDelay / 20);
                i += rechargeDelay / 10;
            }
            for (float i = 0; i < rechargeDelay / 2;)
            {
                transform.localPosition += new Vector3(0, +0.05f * rechargeDelay / 2, 0);
                yield return new WaitForSeconds(rechargeDelay / 20);
                i += rechargeDelay / 10;
            }
            // Restoring the saved position cancels any drift from an uneven step count.
            transform.localPosition = pos;
            // With no spare magazine left, canFire stays false and recharging stays true.
            if (bulletsMag > 0)
            {
                bulletsMag--;
                canFire = true;
                bulletsInMag = bulletsMagSize;
                recharging = false;
            }
        }
    private void Update()
    {
        if (!isBot)
        {
            if (CurrentShootDelay > 0)
            {
                CurrentShootDelay -= Time.deltaTime;
                if (CurrentShootDelay <= 0)
                {
                    CurrentShootDelay = 0;
                }
            }
        }
    }
    void FireType()
        {
            switch (weaponType)
            {
                case WeaponType.throwable:
                    {
                        // The object spawns two units ahead. VelocityChange sets the speed
                        // directly regardless of mass, so force 10 and forceH 4 give 10 forward
                        // plus 2 up, with a random spin of up to 5 on each axis.
                        var _bullet = GameObject.Instantiate(bulletPrefab, transform.position + transform.forward * 2, transform.rotation);
                        _bullet.GetComponent<Rigidbody>().AddForce(transform.forward * weaponGranade_force + new Vector3(0, 0.5f, 0) * weaponGranade_forceH, ForceMode.VelocityChange);
                        _bullet.GetComponent<Rigidbody>().AddTorque(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)) * 5, ForceMode.Impulse);
                        if (weaponGranade_rotation != 0)
                        {
                            float x = UnityEngine.Random.Range(-1f, 1f) * weaponGranade_rotation;
                            float y = UnityEngine.Random.Range(-1f, 1f) * weaponGranade_rotation;
                            float z = UnityEngine.Random.Range(-1f, 1f) * weaponGranade_rotation;
                        }
                        _bullet.transform.LookAt(transform.forward * 5 + transform.position);
                        if (isBot)
                        {
                            // A bot that throws switches to RunToWeapon and sets its animator
                            // Param to 1.
                            var bot = wp.GetComponent<BotController>();
                            bot.state = BotController.BotState.RunToWeapon;
                            bot.animator.SetInteger("Param", 1);
                        }
                    break;
                    }
                case WeaponType.PhysicalBullets:
                    {
                        if (bulletsOchered == 1)
                        {
                            for (int i = 0; i < bulletsPerShot; i++)
                            {
                                Vector3 bulletOfss;
                                if (bulletsPerShot > 1)
                                {
                                    // These are the int overloads of Random.Range, so each offset
                                    // component is a whole number from -bulletsPerShot to
                                    // bulletsPerShot - 1 (for example -5 to 4 for five pellets).
                                    // The offset is scaled by 0.03 at spawn and by 0.2 on the aim
                                    // point five units ahead.
                                    bulletOfss = new Vector3(UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot), UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot), UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot));
                                }
                                else
                                {
                                    bulletOfss = Vector3.zero;
                                }
                                var _bullet = GameObject.Instantiate(bulletPrefab, transform.position + transform.forward * 1 + bulletOfss * 0.03f, transform.rotation);
                                _bullet.transform.LookAt(transform.forward * 5 + bulletOfss * 0.2f + transform.position);
                                _bullet.GetComponent<Rigidbody>().AddForce(_bullet.transform.forward * weaponGranade_force, ForceMode.VelocityChange);
                                // Projectile.Start later multiplies this by 1.5, so the final
                                // cruise speed is 0.9 × weaponGranade_force.
                                _bullet.GetComponent<Projectile>().Speed = weaponGranade_force * bulletSpeedMultiplier;

                        if (weaponName == "Hammer")
                        {
                            var hammerComponent = _bullet.GetComponent<Hammer>();
                            hammerComponent.myMaster = wp.transform;
                            // The spawned Hammer carries the rounds left after this shot, since
                            // FireAction decrements afterwards; 3 loaded rounds give 2 charges.
                            hammerComponent.chargesLeft = bulletsInMag - 1;
                            hammerComponent.enabled = false;
                        }
                    }
                    }
                    else
                    {
                        for (int i = 0; i < bulletsOchered; i++)
                        {
                            // This fires a burst of bulletsOchered rounds spaced 0.07 seconds
                            // apart, so 3 rounds fire at 0, 0.07 and 0.14 seconds, while
                            // FireAction spends only one round from the magazine.
                            Invoke("DelayedShot", 0.07f * i);
                        }
                    }
                break;
                    }
                case WeaponType.melee:
                    {
                        if (meleeAnimator != null)
                        {
                            meleeAnimator.SetBool("Attack", true);
                        }
                        break;
                    }
            }
        }

        void DelayedShot()
        {
            // Each burst round reads the transform when it fires, so it follows the current aim.
            // Even with bulletsPerShot 1 the components are -1 or 0, so burst rounds can still
            // scatter, and AK widens the spread by 1.5.
            Vector3 bulletOfss = new Vector3(UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot), UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot), UnityEngine.Random.Range(-bulletsPerShot, bulletsPerShot));
            if (weaponName == "AK")
            {
                bulletOfss = bulletOfss * 1.5f;
            }
            var _bullet = GameObject.Instantiate(bulletPrefab, transform.position + transform.forward * 1 + bulletOfss * 0.01f, transform.rotation);
            _bullet.transform.LookAt(transform.forward * 5 + bulletOfss * 0.2f + transform.position);
            _bullet.GetComponent<Rigidbody>().AddForce(_bullet.transform.forward * weaponGranade_force, ForceMode.VelocityChange);
            _bullet.GetComponent<Projectile>().Speed = weaponGranade_force * bulletSpeedMultiplier;
        }
    }
