using UnityEngine;

namespace UnityStandardAssets.Characters.FirstPerson
{
    /// <summary>
    /// The player's stun. StunTimer is the time the stun ends.
    /// </summary>
    public class FirstPersonController : MonoBehaviour
    {
        public bool isStunned;
        public float StunTimer;

        void Update()
        {
            if (isStunned && Time.time >= StunTimer)
                isStunned = false;
        }

        public void Stun(float seconds)
        {
            isStunned = true;
            StunTimer = Time.time + seconds;
        }
    }
}
