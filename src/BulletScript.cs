/*
 * Flies a pooled projectile and applies its damage on contact. Start, which runs again on each
 * re-enable, resets the velocity, pushes the bullet along its forward axis by Force, restores full
 * damage and starts two coroutines. One returns the bullet to the pool after fifteen seconds; the
 * other shrinks its damage once a second. A hit on a suitable collider hurts the player when a
 * zombie fired the bullet, or the struck zombie when the player fired it. In every hit case the
 * bullet is then deactivated and handed back to BulletPoolingSystem.
 */
using UnityEngine;
using System.Collections;
public class BulletScript : MonoBehaviour
{
    public enum SenderType
    {
        Player,
        Zombie
    }

    /// <summary>
    /// Cached and reused across flights: wait paces the damage decay, and die sets the bullet's
    /// lifetime.
    /// </summary>
    WaitForSeconds wait = new WaitForSeconds(1f), die = new WaitForSeconds(15f);
    public short Force, Damage;
    public Vector2Int LimitDamage;

    public short CurrentDamage;

    [HideInInspector]
    Rigidbody rb;

    public GameObject Sender;

    public SenderType senderType;
    public string[] TagsToCollide;

    Vector3 lookAt;
    public float Gravity;
    public float nerfTime;
    public float nerfValue;
    /// <summary>
    /// Also called from OnEnable once it has run, so each reuse from the pool restarts the flight,
    /// the damage and both timers, and a new bullet runs it once.
    /// </summary>
    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        rb.velocity = Vector3.zero;
        rb.AddForce(transform.forward * Force);
        // Keeps the firing position, which a zombie hit passes on to StealthRespond.
        lookAt = transform.position;
        rb.velocity = new Vector3(rb.velocity.x, Gravity, rb.velocity.z);
        CurrentDamage = Damage;
        StartCoroutine(Die());
        StartCoroutine(NerfDamage());
    }
    IEnumerator Die()
    {
        yield return die;

        BulletPoolingSystem.singleton.SetSleep(gameObject);
        gameObject.SetActive(false);
    }
    IEnumerator NerfDamage()
    {
        if (!gameObject.activeSelf) yield break;
        yield return wait;
        // Damage drops only while the divided value stays inside LimitDamage. With Damage 40,
        // nerfValue 2 and limits (10, 40), it goes 40, 20, 10 and then stays, since 5 is below 10.
        // The cast drops fractions, so 15 / 2 gives 7.
        if (CurrentDamage/nerfValue >= LimitDamage.x && CurrentDamage / nerfValue <= LimitDamage.y)
            CurrentDamage = (short)(CurrentDamage / nerfValue);
        // Deactivation stops the bullet's coroutines, which is what ends this chain once the
        // bullet goes back to the pool.
        StartCoroutine(NerfDamage());
    }

    private void OnTriggerEnter(Collider other)
    {
        // Ignores the shooter, layer 16, inactive objects and trigger colliders; anything else
        // ends the flight.
        if (other.gameObject != Sender && other.gameObject.layer != 16 && other.gameObject.activeSelf && !other.isTrigger)
        {
            if (other.gameObject.CompareTag("Player") && senderType == SenderType.Zombie)
            {
                PlayerHealth.singleton.GetDamage(CurrentDamage, PlayerHealth.DamageType.Damage);
            }
            System.Action<Vector3> Callback = null;
            if (other.gameObject.layer == 10 && senderType == SenderType.Player)
            {
                ZombiePart part = other.GetComponent<ZombiePart>();
                ZombieHealth hp = part.zombieHealth;
                short damage = CurrentDamage;
                ZombieAI zombie = part.zombieHealth.GetComponent<ZombieAI>();
                Callback = zombie.StealthRespond;
                // A zombie near the player that cannot see it takes double damage: 30 damage with
                // a damageMod of 1.5 becomes 60, and then 90.
                if (zombie.isPlayerNere && !zombie.ableToSeePlayer) damage *= 2;
                hp.GetDamage(Mathf.RoundToInt(damage * part.damageMod), Callback, lookAt);
            }

            gameObject.SetActive(false);
            BulletPoolingSystem.singleton.SetSleep(gameObject);
            return;
        }
    }
    private void OnEnable()
    {
        if (rb != null) Start();
    }
}
