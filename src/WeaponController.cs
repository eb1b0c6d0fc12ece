/*
 * Owns the weapons array of one player or bot and switches which entry is active. Update calls the
 * current weapon's Fire every frame while isFire is set, leaving rate limiting to Weapon.canFire.
 * For the player, it also copies armRotator's rotation onto the arm. Weapons call back into the
 * controller through wp to switch to a throwable variant or to the unarmed state.
 */
using UnityEngine;

    public class WeaponController : MonoBehaviour
    { 
        public bool isBot;
        public Weapon[] weapons;
        public int defaultWeaponId;
        public Transform arm;
        public Transform armRotator;
        public int currentWeaponId;
        public bool isFire;
        public GameObject blood;
        public GameObject fireFlare;
        public Animator blinkerAnimator;
        public bool isUnarmed;

        void Awake()
        {
            // Every controller, bot or player, takes its blinkerAnimator from the WeaponController
            // on the PlayerController object. Each weapon gets this controller as wp.
            blinkerAnimator = FindObjectOfType<PlayerController>().GetComponent<WeaponController>().blinkerAnimator;
            foreach (var item in weapons)
            {
                item.wp = this;
            }
        }
        void Start()
        {
        if (!isBot)
        {
            weapons[3].wp = this;
        }
        }

        void Update()
        {
            if (isFire)
            {
                Fire();
            }
            if (!isBot)
            {
                arm.rotation = armRotator.transform.rotation;
            }
        }

        public void SetFire(bool on)
        {
            isFire = on;
        }

        public void Throw()
        {
            // A weapon that is not throwable and has no variant is left as it is, and nothing
            // fires.
            if (weapons[currentWeaponId].weaponType == Weapon.WeaponType.throwable)
            {
                weapons[currentWeaponId].Fire();
            }
            else
            {
                if (weapons[currentWeaponId].SameButThrowable != null)
                {
                    ChangeWeaponTo(weapons[currentWeaponId].SameButThrowable);
                    weapons[currentWeaponId].Fire();
                }
            }
        }


        public void Fire()
        {
            weapons[currentWeaponId].Fire();
        }
        public void AimArmAt(Vector3 target)
        {
            arm.LookAt(target);
            float ax = arm.rotation.eulerAngles.x;
            float ay = arm.rotation.eulerAngles.y;
            // Keeps the pitch and yaw from LookAt and zeroes the roll.
            arm.rotation = Quaternion.Euler(new Vector3(ax, ay, 0));
        }

        public void ChangeWeaponTo(int id)
        {
            // An id outside the array leaves every weapon inactive and currentWeaponId unchanged.
            for (int i = 0; i < weapons.Length; i++)
            {
                if (i == id)
                {
                    weapons[i].SetActive(true);
                    weapons[i].weaponObject.SetActive(true);
                    currentWeaponId = id;
                }
                else
                {
                    weapons[i].SetActive(false);
                    weapons[i].weaponObject.SetActive(false);
                }
            }
            isUnarmed = false;
            if (!isBot)
            {
                FireIconVisualizator.instance.SetSprite(weapons[currentWeaponId].weaponType);
            }
        }

        public void ChangeWeaponTo(Weapon weap)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                // Weapons are matched by reference, so a weapon not in the array turns everything
                // off and keeps the old currentWeaponId.
                if (weap == weapons[i])
                {
                    weap.SetActive(true);
                    weap.weaponObject.SetActive(true);
                    currentWeaponId = i;
                    if (isBot)
                    {
                        // Bots record the new index in weaponId.
                        GetComponent<BotController>().weaponId = i;
                }
                }
                else
                {
                    weapons[i].weaponObject.SetActive(false);
                    weapons[i].SetActive(false);
                }
            }
            isUnarmed = false;
            if (!isBot)
            {
                FireIconVisualizator.instance.SetSprite(weap.weaponType);
            }
        }

        public void ChangeWeaponToZERO()
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                weapons[i].weaponObject.SetActive(false);
                weapons[i].SetActive(false);
            }
            // ChangeWeaponTo clears isUnarmed, so isUnarmed must be set after this call.
            ChangeWeaponTo(20);
            isUnarmed = true;
        }
    }
