/*
 * Starts one lift ride when the player enters this trigger while the lift is still. Into then
 * blocks further rides until the player leaves while no ride is running.
 */
using UnityEngine;

public class LiftTrigger : MonoBehaviour
{
    public GameObject Bunker;
    Lift BunkerScript;
    public bool Into;
    // Start is called before the first frame update
    void Start()
    {
        BunkerScript = Bunker.GetComponent<Lift>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!BunkerScript.moving && other.gameObject.CompareTag("Player") && !Into)
        {
            Into = true;
            BunkerScript.Change();
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (!BunkerScript.moving && other.gameObject.CompareTag("Player") && Into)
        {
            Into = false;
        }
    }
}
