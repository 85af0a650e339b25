/*
 * A trigger collider that tells the player controller singleton whether it touches anything on
 * layers 18, 19, 12 or the Default layer 0. Entering sets the grounded flag and also reports the
 * current vertical velocity as a fall.
 */
using UnityEngine;

public class GroundCheck : MonoBehaviour
{
    private void OnTriggerEnter(Collider other) {
        if(other.gameObject.layer == 18 || other.gameObject.layer == 19 || other.gameObject.layer == 12 || other.gameObject.layer == 0){
            PlayerController.singleton.SetGroundedState(true);
            PlayerController.singleton.Fall(PlayerController.singleton.rb.velocity.y);
        }
    }
    private void OnTriggerStay(Collider other) {
        if(other.gameObject.layer == 18 || other.gameObject.layer == 19 || other.gameObject.layer == 12 || other.gameObject.layer == 0){
            // Re-asserting grounded each physics step matters when two ground colliders overlap,
            // because leaving one of them clears the flag in OnTriggerExit.
            PlayerController.singleton.SetGroundedState(true);
        
        }
    }
    void OnTriggerExit(Collider other){
        if(other.gameObject.layer == 18 || other.gameObject.layer == 19 || other.gameObject.layer == 12 || other.gameObject.layer == 0)
            PlayerController.singleton.SetGroundedState(false);
    }
}
