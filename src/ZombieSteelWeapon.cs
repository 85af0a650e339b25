/*
 * A zombie's melee attack. Kick waits through a 0.8 second wind-up, gives up if the zombie has
 * died, and otherwise hurts a player within range. It then waits ReloadTime before it and enemyAI
 * are ready again.
 */
using System.Collections;
using UnityEngine;

public class ZombieSteelWeapon : MonoBehaviour
{
    [SerializeField]
    short Damage;

    [SerializeField]
    float ReloadTime;
    public short Distance;
    WaitForSeconds ReloadWait, Delay;

    public ZombieAI enemyAI;
    public bool ready
    {
        get; private set;
    }
    private void Start()
    {
        ReloadWait = new WaitForSeconds(ReloadTime);
        Delay = new WaitForSeconds(.8f);
        ready = true;
    }
    public IEnumerator Kick()
    {
        ready = false;
        yield return Delay;
        if (enemyAI.hpScript.dead)
        {
            ready = true;
            enemyAI.ready = true;
            yield break;
        }

        // The squared distance is compared with Distance unsquared, so a Distance of 4 reaches 2
        // units.
        if ((transform.position - PlayerController.singleton.transform.position).sqrMagnitude <= Distance)
        {
            PlayerHealth.singleton.GetDamage(Damage, PlayerHealth.DamageType.Damage);
        }
        yield return ReloadWait;
        ready = true;
        enemyAI.ready = true;
    }
}
