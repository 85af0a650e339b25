using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Poison : MonoBehaviour
{

    [SerializeField]
    private short Damage;
    [SerializeField]
    private float ReloadTime;
    public short Distance;
    private WaitForSeconds ReloadWait;
    private WaitForSeconds Delay;
    public ZombieAI enemyAI;
    public bool ready // готов ли зомби атаковать через эту атаку
    {
        get;
        private set;
    }
    void Start()
    {
        ReloadWait = new WaitForSeconds(ReloadTime);
        Delay = new WaitForSeconds(0.8f);
        ready = true;//после старта он уже готов
    }
    public IEnumerator Kick()
    {
        // The attack delay is 0.8 s, and ready stays false through both the delay and the reload.
        ready = false;
        yield return Delay;
        if (enemyAI.hpScript.dead)
        {
            //если перед смертью он дал запрос на атаку и сразу умер,
            //тогда его игнорим и возвращаем ему ready и какие то другие его поля.
            ready = true;
            enemyAI.ready = true;
            yield break;
        }
        // Distance is compared with a squared length, so a value of 9 means a range of 3 units.
        if (((transform.position - PlayerController.singleton.transform.position).sqrMagnitude) <= Distance)
        {
            //нанести урон 
            Effects.singleton.Poison(10, 1f, Damage);
        }
        yield return ReloadWait;

        // Both flags are restored only after the reload, so the zombie cannot attack again before
        // then.
        ready = true;
        enemyAI.ready = true;
    }


}
