/*
 * Picks a zombie's model and puts it back into its posed state after a ragdoll. Init records, per
 * model, every bone's local rotation and every weapon rigidbody's local position and rotation,
 * then holds the current model's weapons kinematic. SetRandomMesh chooses modelID, which then
 * indexes bones, defaults, weapons and weaponsParents, so these arrays must list models in the
 * order of ModelsHandler's children. EnableWeaponsRB lets the weapons drop loose. ResetCurrentMesh
 * undoes a ragdoll by restoring bone rotations, reattaching the weapons at their stored poses and
 * zeroing the model transform, and it relies on Init having run. ResetModelTransform eases the
 * model back to zero over several frames instead.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Wraps one model's bones so the inspector can serialize a list of lists, which Unity cannot do
/// with nested arrays.
/// </summary>
[System.Serializable]
class TransformArray
{
    public Transform[] transforms;
    public TransformArray(Transform[] trs)
    {
        transforms = trs;
    }
}

public class ZombieMesh : MonoBehaviour
{
    [HideInInspector]
    public ZombieAI zombie;

    [SerializeField]
    TransformArray[] bones;

    /// <summary>
    /// defaults[x][y] holds the rotation of bones[x].transforms[y].
    /// </summary>
    Quaternion[][] defaults;

    [SerializeField]
    RigidbodyArray[] weapons;
    [SerializeField]
    Transform[] weaponsParents;
    public Transform[] middleSpineObject;

    Vector3[,] weaponsDefaultsPositions;
    Quaternion[,] weaponsDefaultsRotations;

    public int modelID;


    public void Init()
    {
        InitBones();
        InitWeapons();
        DisableWeaponsRB();
    }
    void InitBones()
    {
        defaults = new Quaternion[bones.Length][];
        for (int x = 0; x < bones.Length; x++)
        {
            defaults[x] = new Quaternion[bones[x].transforms.Length];
            for (int y = 0; y < bones[x].transforms.Length; y++)
            {
                defaults[x][y] = bones[x].transforms[y].transform.localRotation;
            }
        }
    }
    void InitWeapons()
    {
        // Both arrays are sized by the largest weapon count of any model.
        int most = 0;
        foreach (RigidbodyArray model in weapons) most = Mathf.Max(most, model.rigidbodies.Length);
        // Model weapon counts of 2, 0 and 3 give 3 by 3 arrays whose unused cells stay default.
        // With no weapons at all the arrays stay null, and the reset and physics toggles return
        // early before reading them.
        if (most == 0)
            return;

        weaponsDefaultsPositions = new Vector3[weapons.Length, most];
        weaponsDefaultsRotations = new Quaternion[weapons.Length, most];

        for (int x = 0; x < weapons.Length; x++)
            for (int y = 0; y < weapons[x].rigidbodies.Length; y++)
                weaponsDefaultsPositions[x, y] = weapons[x].rigidbodies[y].transform.localPosition;

        for (int x = 0; x < weapons.Length; x++)
            for (int y = 0; y < weapons[x].rigidbodies.Length; y++)
                weaponsDefaultsRotations[x, y] = weapons[x].rigidbodies[y].transform.localRotation;
    }

    /// <summary>
    /// Infected zombies always wear model 0; the others a random one.
    /// </summary>
    public void SetRandomMesh()
    {
        if (zombie.TypeOfZombie == ZombieAI.ZombieType.Infected)
        {
            modelID = 0;
            zombie.model = zombie.ModelsHandler.transform.GetChild(modelID).gameObject;
            return;
        }
        // The integer Random.Range excludes its upper bound, so any child index from 0 to
        // childCount - 1 can come out.
        modelID = Random.Range(0, zombie.ModelsHandler.transform.childCount);
        zombie.model = zombie.ModelsHandler.transform.GetChild(modelID).gameObject;
    }

    public void ResetCurrentMesh()
    {
        ResetBones();
        ResetWeapons();
        zombie.model.transform.localPosition = Vector3.zero;
        zombie.model.transform.localRotation = Quaternion.identity;
    }
    void ResetBones()
    {
        for (int i = 0; i < bones[modelID].transforms.Length; i++)
        {
            bones[modelID].transforms[i].localRotation = defaults[modelID][i];
        }
    }
    void ResetWeapons()
    {
        if (weapons.Length == 0 || weapons[modelID].rigidbodies.Length == 0)
            return;

        for (int x = 0; x < weapons[modelID].rigidbodies.Length; x++)
        {
            // Reparents before writing local values, since EnableWeaponsRB detached the weapons
            // and the stored poses are relative to this parent.
            weapons[modelID].rigidbodies[x].transform.SetParent(weaponsParents[modelID]);
            weapons[modelID].rigidbodies[x].transform.localRotation = weaponsDefaultsRotations[modelID, x];
            weapons[modelID].rigidbodies[x].transform.localPosition = weaponsDefaultsPositions[modelID, x];
        }
    }

    public void EnableWeaponsRB()
    {
        if (weapons.Length == 0 || weapons[modelID].rigidbodies.Length == 0)
            return;

        foreach (var rb in weapons[modelID].rigidbodies)
        {
            rb.transform.SetParent(null);
            rb.isKinematic = false;
            rb.useGravity = true;
        }
    }
    public void DisableWeaponsRB()
    {
        if (weapons.Length == 0 || weapons[modelID].rigidbodies.Length == 0)
            return;

        foreach (var rb in weapons[modelID].rigidbodies)
        {
            rb.isKinematic = true;
            rb.useGravity = false;
        }
    }

    public void ResetModelTransform()
    {
        IEnumerator Reset()
        {
            WaitForEndOfFrame wait = new WaitForEndOfFrame();
            Vector3 originRotation = zombie.model.transform.localEulerAngles;
            Vector3 targetRotation = Vector3.zero;
            Vector3 originPosition = zombie.model.transform.localPosition;
            Vector3 targetPosition = Vector3.zero;
            for (int i = 0; i < 6; i++)
            {
                yield return wait;
                // Quits early, leaving the model partway, once the zombie sees the player or is
                // deactivated.
                if (zombie.ableToSeePlayer || !gameObject.activeSelf) yield break;
                // Lerps from the stored origin a sixth further each frame, reaching zero on the sixth.
                zombie.model.transform.localEulerAngles = Vector3.Lerp(originRotation, targetRotation, (i + 1) / 6f);
                zombie.model.transform.localPosition = Vector3.Lerp(originPosition, targetPosition, (i + 1) / 6f);
            }
        }
        StartCoroutine(Reset());
    }
}
