using UnityEngine;

/// <summary>
/// Sits on each hit collider; BulletScript multiplies its damage by damageMod, so 10 damage at mod
/// 2.5 gives 25.
/// </summary>
public class ZombiePart : MonoBehaviour
{
    public ZombieHealth zombieHealth;
    public float damageMod;
}
public class ZombieRagdoll : MonoBehaviour
{
    public RigidbodyArray[] bones;
    [HideInInspector]
    public ZombieMesh zombieMesh;
    /// <summary>
    /// Only the current model's bones switch, so inactive models stay kinematic.
    /// </summary>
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
