/*
 * Moves a physics projectile at a fixed speed and decides what each hit does. Weapon sets Speed
 * after spawning, Start then scales it by 1.5, and FixedUpdate holds the velocity at that
 * magnitude along whatever direction physics gives it, so bounces keep their speed. Hits on
 * players or bots kill them, and walls either count bounces or stop the round. RemoveBullet spawns
 * effects and either retires the object or, for a penetrating round that hit a body, turns the
 * colliders off briefly so it passes through. Any remaining Hammer charges are dropped as a new
 * weapon where the round stopped.
 */
using UnityEngine;


    public class Projectile : MonoBehaviour
    {
        public int Damage=50000;
        public int BounceMax = 3;
        private int BounceCur;
        private float BounceTimer;

        public bool Penetrate;
        private float PenetrateTimer;
        public GameObject HitParticlesPrefab;
        public GameObject HitBloodParticlesPrefab;
        public Renderer rend;
        public ParticleSystem partSyst;
        public float Speed;
        Vector3 MySpeedBeforePenetration;
        Rigidbody rb;
        Vector3 RbSpeed;
        float speedMultiplier = 1.5f;
        AudioSource audioSource;
        public AudioClip WhenHitSomething;
        void Awake()
        {
            rb = GetComponent<Rigidbody>();
            audioSource = GetComponent<AudioSource>();
            // The object removes itself after 30 seconds even if it never hits anything.
            Destroy(this.gameObject, 30);
        }

        void Start()
        {
        // Start runs after Weapon has assigned Speed on the spawned object. For example, a force
        // of 20 gives 20 × 0.6 = 12 from Weapon, which becomes 18 here.
        Speed *= speedMultiplier;
        }
    private void FixedUpdate()
    {
        // Normalizing keeps the direction but fixes the magnitude, and a zero velocity stays zero.
        rb.velocity = rb.velocity.normalized * Speed;

        if (Penetrate)
        {
            if (PenetrateTimer > 0)
            {
                PenetrateTimer -= Time.deltaTime;
                rb.velocity = RbSpeed;
                if (PenetrateTimer <= 0)
                {
                    ActivateColliders(true);
                }
            }
            // The velocity is recorded every step, so once a pass-through begins the same velocity
            // is reapplied each step until the timer ends.
            RbSpeed = rb.velocity;
        }
    }
    private void LateUpdate()
    {
        if (PenetrateTimer > 0)
        {
            PenetrateTimer -= Time.deltaTime;
            rb.velocity = MySpeedBeforePenetration;
            if (PenetrateTimer <= 0)
            {
                ActivateColliders(true);
            }
        }
    }
    void RemoveBullet(bool bloodParticles)
        {
            if (!bloodParticles)
            {
                if (HitParticlesPrefab != null)
                {
                    var _hitParticles = GameObject.Instantiate(HitParticlesPrefab, transform.position, Quaternion.identity);
                    Destroy(_hitParticles, 1.5f);
                }
            }
            else
            {
                if (HitBloodParticlesPrefab != null)
                {
                    var _hitBloodParticles = GameObject.Instantiate(HitBloodParticlesPrefab, transform.position, Quaternion.identity);
                    Destroy(_hitBloodParticles, 1.5f);
                }
            }
            // Non-penetrating rounds and wall hits stop here. The body goes kinematic, colliders
            // and visuals are turned off, and the object is removed after 3 seconds. A penetrating
            // round that hit a body instead loses its colliders for 0.23 seconds and keeps its
            // current velocity.
            if (!Penetrate || !bloodParticles)
            {
                GetComponent<Rigidbody>().isKinematic = true;
                ActivateColliders(false);
                rend.enabled = false;
                rend.gameObject.SetActive(false);
                partSyst.Stop();
                Destroy(this.gameObject, 3);
            }
            else
            {
                ActivateColliders(false);
                PenetrateTimer = 0.23f;
                MySpeedBeforePenetration = rb.velocity;
            }
            var hammer = GetComponent<Hammer>();
            // Only a Hammer with charges left leaves a pickup, and the new object gets its own
            // Hammer pointing at the same myMaster.
            if (hammer && hammer.chargesLeft > 0)
            {
                GameObject _Hammer;
                LevelController.instance.SpawnNewWeapon(37, hammer.chargesLeft, transform.position, out _Hammer);
                var _h = _Hammer.AddComponent<Hammer>();
                _h.myMaster = hammer.myMaster;
            }
        }
    void ActivateColliders(bool on)
    {
        foreach (var item in GetComponents<Collider>())
        {
            item.enabled = on;
        }
    }
    void OnTriggerEnter(Collider other)
        {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(WhenHitSomething);
        }
            if (other.gameObject.CompareTag("Player"))
            {
                other.gameObject.GetComponent<Player>().Kill();
                RemoveBullet(true);
            }
            else if (other.gameObject.CompareTag("bot"))
            {
                other.gameObject.GetComponent<Player>().Kill();
                GameController.instance.EarnScoreForKill(GameController.KillType.shot);
                RemoveBullet(true);
            }
            else if (other.gameObject.CompareTag("Wall"))
            { 
                RemoveBullet(false);
            }
        }
        void OnCollisionEnter(Collision other)
        {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(WhenHitSomething);
        }
        if (other.gameObject.CompareTag("Player"))
            {
                other.gameObject.GetComponent<Player>().Kill();
                RemoveBullet(true);
            }
            else if (other.gameObject.CompareTag("bot"))
            {
                other.gameObject.GetComponent<Player>().Kill();
                GameController.instance.EarnScoreForKill(GameController.KillType.shot);
                RemoveBullet(true);
            }
            else if (other.gameObject.CompareTag("Bullet"))
            {
            }
            else if (other.gameObject.CompareTag("Wall"))
            {
                // Contacts within 0.05 seconds of the last counted bounce are ignored, so a single
                // wall hit that touches several contact points counts once. With BounceMax 3, the
                // third counted bounce removes the round.
                if (BounceTimer < Time.time)
                {
                    BounceCur++;
                    if (BounceCur >= BounceMax)
                    {
                        RemoveBullet(false);
                    }
                    BounceTimer = Time.time + 0.05f;
                }
            }
            else if (other.gameObject.CompareTag("RagDoll"))
            {
                RemoveBullet(true);
            }
        }

    }
