/*
 * Launches a held grenade, then damages nearby enemies after a delay. Throw detaches the grenade
 * from its holder, disables pickup and pushes it forward and up, adding the player's max speed and
 * a random spin. Once thrown, a collision starts the fuse coroutine. When the fuse ends, each
 * enemy in the spawner list within radius takes random damage between damage.x and damage.y. The
 * particle effect is then unparented so it keeps playing after the grenade is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Grenade : MonoBehaviour
{
    private Rigidbody rb;
    public float Force;
    bool thrown = false;
    public float radius;
    public Vector2 damage;
    public float Time;
    public ParticleSystem boom;
    public float Torque;
    void Start()
    {
        rb = GetComponent<Rigidbody>();

    }
    public void Throw(){
        gameObject.layer = 16;
        this.gameObject.tag = "Gun";
        rb = GetComponent<Rigidbody>();
        GetComponent<BoxCollider>().isTrigger = false;
        GetComponent<PickableObj>().enabled = false;
        thrown = true;
        transform.SetParent(null);
        rb.AddForce(transform.forward * Force * 1.2f + transform.up * Force * UnityEngine.Random.Range(1.1f, 1.5f) + transform.forward * Mathf.Abs(PlayerController.singleton.maxSpeed));
        rb.AddTorque(transform.forward * UnityEngine.Random.Range(-Torque, Torque));
        

    }
    IEnumerator Explode()
    {
        yield return new WaitForSeconds(Time);
        
        // Comparing squared distance with radius squared avoids a square root. A radius of 5
        // admits enemies whose squared distance is at most 25.
        foreach(Transform zombie in Spawner.singleton.Enemies.Where(enemy => (object)enemy != null && (transform.localPosition - enemy.localPosition).sqrMagnitude <= radius * radius).ToArray()){
            
            // The float roll is truncated by the cast, so a roll of 14.7 deals 14.
            zombie.GetComponent<ZombieHealth>().GetDamage((int)UnityEngine.Random.Range(damage.x, damage.y));
        }
        boom.transform.SetParent(null);
        boom.transform.rotation = Quaternion.identity;
        boom.transform.Rotate(-90, 0 ,0);
        // The effect outlives the grenade because it was unparented above, and it cleans itself up
        // six seconds later.
        Destroy(boom.gameObject, 6);
        boom.Play();
        Destroy(this.gameObject);

    }
    void OnCollisionEnter(Collision other){
        if(thrown)
        StartCoroutine(Explode());
    }
}
