/*
 * Moves a thrown hammer toward its master's position plus one unit up, at 10 units per second.
 * Once inside a squared distance of 3 (about 1.73 units) it stops updating and calls
 * SetTargetPosition on its PickUpWeapon. If the master is a bot whose WeaponController reports
 * currentWeaponId 20, the hammer hands itself to that bot through BotPickUpWeapon. With no master
 * it disables itself.
 */
using UnityEngine;

public class Hammer : MonoBehaviour
{
    public int chargesLeft;

    public Transform myMaster;

    private float speed = 10f;
    // Update is called once per frame
    void Update()
    {
        if (myMaster) {
            transform.position = Vector3.MoveTowards(transform.position, myMaster.position + Vector3.up,
                    speed * Time.deltaTime);
            if ((transform.position - myMaster.position).sqrMagnitude < 3f) {
                this.enabled = false;
                PickUpWeapon puw = GetComponent<PickUpWeapon>();
                puw.SetTargetPosition();
                if (myMaster.CompareTag("bot")) {
                    WeaponController wc = myMaster.GetComponent<WeaponController>();
                    if (wc && wc.currentWeaponId == 20)
                        puw.BotPickUpWeapon(wc);
                }
            }
        } else {
            this.enabled = false;
        }

    }
}
