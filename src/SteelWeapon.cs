/*
 * Handles a melee weapon. A left click, when the inventory is closed and ready is true, plays the
 * hit animation and damages the enemy the trigger callbacks last cached. It then waits Delay
 * seconds before allowing another swing. Trigger enter and stay on layer 10 cache that object's
 * ZombieHealth and ZombieAI, and exit clears them.
 */
using System.Collections;
using UnityEngine;

public class SteelWeapon : MonoBehaviour
{
    public bool ready = true;
    public int Damage;
    private bool isEnemyNere;
    private ZombieHealth enemyHpScript;
    private ZombieAI enemyRunScript;
    private System.Action<Vector3> func;
    public float Delay;

    [HideInInspector] public Animator anim;

    private void Awake()
    {
        anim = GetComponent<Animator>();    
    }

    void Update()
    {
        if(Input.GetMouseButtonDown(0) && !Inventory.singleton.opened && ready)
            StartCoroutine(Kick());
    }
    /// <summary>
    /// Damage doubles when the zombie reports the player near but unable to be seen, e.g. 15
    /// becomes 30. The zombie's StealthRespond is passed along with the hit.
    /// </summary>
    public IEnumerator Kick()
    {
        anim.SetTrigger("hit");

        ready = false;
        int damage = Damage;
        if(enemyHpScript != null)
        {
            if(enemyRunScript != null)
            {
                func = enemyRunScript.StealthRespond;
                if(enemyRunScript.isPlayerNere && !enemyRunScript.ableToSeePlayer)
                {
                    damage = Damage * 2;
                }
            } 

            enemyHpScript.GetDamage(damage, func, transform.position);
        }

        // The cached target is dropped after every swing, so the next hit needs a fresh trigger
        // callback.
        enemyHpScript = null;
        enemyRunScript = null;
        func = null;
        yield return Reload();
    }
    public IEnumerator Reload()
    {
        yield return new WaitForSeconds(Delay);
        ready = true;
    }

    private void OnTriggerEnter(Collider other) 
    {
        if(other.gameObject.layer == 10)
        {
            isEnemyNere = true;
            // enemyRunScript is looked up only when the object has a ZombieHealth.
            if(other.gameObject.TryGetComponent(out enemyHpScript))
                other.gameObject.TryGetComponent(out enemyRunScript);
            else
            {
                enemyHpScript = null;
                enemyRunScript = null;   
            }
             
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if(other.gameObject.layer == 10)
        {
            isEnemyNere = true;
            if(other.gameObject.TryGetComponent(out enemyHpScript))
                other.gameObject.TryGetComponent(out enemyRunScript);
            else
            {
                enemyHpScript = null;
                enemyRunScript = null;   
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if(other.gameObject.layer == 10)
        {
            isEnemyNere = false;
            enemyHpScript = null;
            enemyRunScript = null;
        }
    }

    /// <summary>
    /// When the weapon comes back with ready still false, Reload runs again so it can swing after
    /// Delay.
    /// </summary>
    private void OnEnable()
    {
        if(!ready)
            StartCoroutine(Reload());
    }
    private void OnDisable()
    {
        // Rebind resets the animator so a half-played swing does not resume later.
        anim.Rebind();
    }

}
