/*
 * Tracks a zombie's hit points and recycles the zombie on death. GetDamage subtracts the damage; a
 * surviving zombie receives the callback with arg, while a lethal hit starts Die. Die stops the
 * AI, idle wandering and navigation, turns the body into a ragdoll and waits 3.5 seconds. It then
 * moves the zombie from Spawner.Enemies into the cache for its ID, deactivates it and restores it
 * for reuse before dropping loot. Init must run first, since Die uses the ragdoll controller that
 * Init fetches.
 */
using System.Collections;
using UnityEngine;

public class ZombieHealth : MonoBehaviour
{

    private Spawner spawnSystem;

    public int hp, maxHP;

    public short EnableDistance = 35;

    private Transform player;

    public int index = 0;

    public short ID;

    public bool dead = false;

    public Animator anim;

    [HideInInspector]
    public GameObject model;

    public GameObject FakeShadow;

    public SkinnedMeshRenderer[] SkinComponents;

    private ZombieRagdoll ragDollController;
    private ZombieDrop zombieDrop;
    private void Start()
    {
        hp = maxHP;
        spawnSystem = Spawner.singleton;
        player = PlayerController.singleton.transform;
        zombieDrop = GetComponent<ZombieDrop>();
    }
    public void Init(Animator a)
    {
        anim = a;
        ragDollController = GetComponent<ZombieRagdoll>();
    }
    public void GetDamage(int damage, System.Action<Vector3> callback = null, Vector3 arg = default)
    {
        hp -= damage;
        if (CheckDead()) return;
        if (callback != null)
        {
            if (hp > 0)
                callback.Invoke(arg);
        }
    }
    bool CheckDead()
    {
        if (hp <= 0)
        {
            // dead keeps later hits during the 3.5 second wait from starting Die again.
            if (!dead) StartCoroutine(Die());
            return true;
        }
        return false;
    }
    IEnumerator Die()
    {
        dead = true;
        anim.SetBool("walking", false);
        anim.SetBool("aiming", false);
        ZombieAI runsc = GetComponent<ZombieAI>();
        runsc.enabled = false;
        ZombieIdle idlesc = GetComponent<ZombieIdle>();
        idlesc.Stop();
        idlesc.enabled = false;
        GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        ragDollController.ToRagDoll(anim);
        model.transform.localPosition = new Vector3(model.transform.localPosition.x, 0f, model.transform.localPosition.z);
        yield return new WaitForSeconds(1.75f);
        yield return new WaitForSeconds(1.75f);
        int activeIndex = System.Array.IndexOf(spawnSystem.Enemies, transform);
        spawnSystem.Enemies[activeIndex] = null;
        short cacheIndex = spawnSystem.GetNextEnemyEmptyIndex(ID);
        if (ID == 0) spawnSystem.EnemiesCACHEusual[cacheIndex] = gameObject; else if (ID == 1) spawnSystem.EnemiesCACHEinfected[cacheIndex] = gameObject;
        // Deactivation stops this object's coroutines, but the rest of this one still runs, since
        // no yield follows.
        gameObject.SetActive(false);
        dead = false;
        ragDollController.ToAnimator(anim);
        anim.Rebind();
        runsc.enabled = true;
        idlesc.enabled = true;
        runsc.rotated = true;
        // Start does not run again on reactivation, so health is refilled here.
        hp = maxHP;
        GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
        GetComponent<ZombieMesh>().ResetCurrentMesh();
        zombieDrop.DropRandom();
    }
}
