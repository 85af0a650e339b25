/*
 * Scatters loot from a zombie. DropRandom draws an item count, then for each item picks a weighted
 * prefab. Each item spawns at the current model's middle spine bone, tipped 90 degrees about X. It
 * is then launched with random force and torque. Start copies the chances into an array
 * beforehand.
 */
using System;
using UnityEngine;
[Serializable]
class Drop
{
    public int chance;
    public GameObject item;
    public Drop(int Chance, GameObject Item)
    {
        chance = Chance; item = Item;
    }
}
public class ZombieDrop : MonoBehaviour
{
    [SerializeField] private Drop[] possibleDrops;
    [SerializeField] private float averageForce;
    private int[] chances;
    [SerializeField] private int[] amountChances;
    private ZombieMesh zombieMesh;


    private void Start()
    {
        zombieMesh = GetComponent<ZombieMesh>();
        // Weights are copied once in Start, so possibleDrops changed later does not affect
        // GetRandomDrop.
        chances = new int[possibleDrops.Length];
        for (int i = 0; i < possibleDrops.Length; i++)
        {
            chances[i] = possibleDrops[i].chance;
        }
    }
    private Drop GetRandomDrop()
    {
        int index = GlobalMethods.GetChance(chances);
        return possibleDrops[index];
    }
    private int GetRandomAmount()
    {
        return GlobalMethods.GetChance(amountChances);
    }
    private void Force(Rigidbody drop)
    {
        // Strength is random between half and double averageForce: 10 gives 5 to 20, for both
        // force and torque.
        drop.AddForce(drop.transform.up * UnityEngine.Random.Range(averageForce / 2.0f, averageForce * 2.0f));
        drop.AddTorque(GlobalMethods.RandomVector3() * UnityEngine.Random.Range(averageForce / 2.0f, averageForce * 2.0f));
        drop.useGravity = true;
    }
    private Quaternion GetRotation()
    {
        return Quaternion.Euler(transform.eulerAngles + Vector3.right * 90.0f);
    }
    private Vector3 GetPosition()
    {
        // Spawn point follows the active model through its modelID.
        return zombieMesh.middleSpineObject[zombieMesh.modelID].transform.position;
    }

    public void DropRandom()
    {
        int amount = GetRandomAmount();
        for (int i = 0; i < amount; i++)
        {
            GameObject toDrop = Instantiate(GetRandomDrop().item, GetPosition(), GetRotation());
            toDrop.gameObject.layer = 13;
            Force(toDrop.GetComponent<Rigidbody>());
        }
    }
}
