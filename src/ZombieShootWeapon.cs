/*
 * A zombie's gun, firing pooled bullets from a magazine. Start fills the magazine, takes the pool
 * singleton and runs WeaponInit, which copies the bullet settings onto the template's BulletScript
 * and caches the reload waits. Shoot fires one bullet when ready and marks it as a zombie shot
 * from enemyAI. It then waits the per-bullet reload and, after the last round, the magazine reload
 * before refilling. Only then are the weapon and enemyAI ready again.
 */
using System.Collections;
using UnityEngine;

public class ZombieShootWeapon : MonoBehaviour
{
    [SerializeField]
    int bultsLeft;
    public bool ready = true;
    public bool Empty;

    [SerializeField]
    int BultsInTheMagazine = 8;
    [SerializeField]
    float MagazineReloadTime = 2f;
    [SerializeField]
    float BultReloadTime = .5f;

    [Header("Bullet")]
    [SerializeField]
    short BultSpeed = 1400;
    [SerializeField]
    float BulletGravity = -1;
    [SerializeField]
    float BulletNerfTime = .5f;
    [SerializeField]
    short BulletNerfValue = 1;

    [SerializeField]
    float Mass = 2f;


    public short Distance;
    [SerializeField]
    short Damage;



    [SerializeField]
    Transform ShootStartPoint;

    public void WeaponInit()
    {
        // Instantiate copies Bult, so a bullet made later starts with these values.
        BulletScript script = Bult.GetComponent<BulletScript>();
        script.Force = BultSpeed;
        script.Damage = Damage;
        script.Gravity = BulletGravity;
        script.nerfValue = BulletNerfValue;
        ready = true;
        // The waits are cached, so changed reload times apply only after WeaponInit runs again.
        bultReloadWait = new WaitForSeconds(BultReloadTime);
        magazineReloadWait = new WaitForSeconds(MagazineReloadTime);
    }
    private void Start()
    {
        bultsLeft = BultsInTheMagazine;
        BulletPoolingSystem = global::BulletPoolingSystem.singleton;
        WeaponInit();
    }

    [SerializeField]
    GameObject Bult;



    public ZombieAI enemyAI;

    [SerializeField]
    ParticleSystem Shot;

    private BulletPoolingSystem BulletPoolingSystem;

    WaitForSeconds bultReloadWait, magazineReloadWait;

    public IEnumerator Shoot()
    {
        if (!ready)
            yield break;
        ready = false;
        bultsLeft--;
        // With 8 rounds, the eighth shot leaves 0 and sets Empty, which adds the 2 second magazine
        // wait to the 0.5 second one.
        if (bultsLeft == 0)
            Empty = true;
        Shot.Play();
        // When the pool has no sleeping bullet, a new one is made and registered.
        GameObject bult = BulletPoolingSystem.WakeUp();
        if (bult)
        {
            bult.transform.position = ShootStartPoint.position;
            bult.transform.rotation = ShootStartPoint.rotation;
            // A pooled bullet may have been fired by another weapon, so it takes this one's numbers.
            BulletScript pooled = bult.GetComponent<BulletScript>();
            pooled.Force = BultSpeed;
            pooled.Damage = Damage;
            pooled.Gravity = BulletGravity;
            pooled.nerfValue = BulletNerfValue;
            // Position and rotation are set first because enabling reruns the bullet's Start,
            // which launches it along its current forward axis.
            bult.SetActive(true);
        }
        else
        {
            bult = Instantiate(Bult, ShootStartPoint.position, ShootStartPoint.rotation);
            BulletPoolingSystem.AddAwake(bult);
        }
        // Scales the prefab's size by the muzzle scale on every shot, so a reused bullet keeps it.
        bult.transform.localScale = GlobalMethods.Multiply(Bult.transform.localScale, ShootStartPoint.localScale);
        BulletScript bulletScript = bult.GetComponent<BulletScript>();
        bulletScript.senderType = BulletScript.SenderType.Zombie;
        bulletScript.Sender = enemyAI.gameObject;
        yield return bultReloadWait;
        if (bultsLeft == 0)
        {
            yield return magazineReloadWait;
            bultsLeft = BultsInTheMagazine;
        }

        Empty = false;
        ready = true;
        enemyAI.ready = true;
    }
}
