/*
 * Swaps a zombie between Animator control and ragdoll physics by toggling the Animator and the
 * kinematic flag of the rigidbodies listed under zombieMesh.modelID; zombieMesh must be set first.
 */
using UnityEngine;

public class ZombieRagdoll : MonoBehaviour
{
    public RigidbodyArray[] bones;
    [HideInInspector]
    public ZombieMesh zombieMesh;
    public void ToRagDoll(Animator anim)
    {
        anim.enabled = false;
        foreach (Rigidbody rb in bones[zombieMesh.modelID].rigidbodies)
            rb.isKinematic = false;
        zombieMesh.EnableWeaponsRB();
    }
    public void ToAnimator(Animator anim)
    {
        anim.enabled = true;
        foreach (Rigidbody rb in bones[zombieMesh.modelID].rigidbodies)
            rb.isKinematic = true;
        zombieMesh.DisableWeaponsRB();
    }
}
