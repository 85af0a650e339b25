/*
 * Spawns up to maxAmount loot containers around the player, one every 6 seconds while a slot in
 * containers is free. Each spawn picks a random ground point in a ring around the player and tilts
 * the container to the ground normal. It then gives the container fresh item arrays and registers
 * it under the free slot, whose number becomes its ID. The fields index and normal carry state
 * between steps: GetIndex sets index before Spawn uses it, and GetPos sets normal before
 * SetContainerRotation reads it.
 */
using System.Collections;
using UnityEngine;

public class ContainerSpawner : MonoBehaviour
{
    public static ContainerSpawner singleton { get; private set; }
    void Awake()
    {
        singleton = this;
    }

    public GameObject ContainerPrefab;
    Transform player;
    public Vector2 Distance;
    public GameObject ManagerObject;
    public Transform ContainerStuff;
    public GameObject[] containers;
    public int index;
    public int maxAmount = 4;
    [SerializeField] private ContainerItem[] containerItems;
    int[] chances;

    void Start()
    {
        player = PlayerController.singleton.transform;
        containers = new GameObject[maxAmount];

        // The weights are gathered once, in containerItems order, and are passed to GetChance when
        // items are chosen.
        chances = new int[containerItems.Length];
        for (int i = 0; i < chances.Length; i++)
        {
            chances[i] = containerItems[i].chance;
        }

        StartCoroutine(Wait());
    }
    /// <summary>
    /// After each 6 second wait, one container spawns into the first free slot, and Spawn then
    /// starts the next wait; with no free slot the wait starts again.
    /// </summary>
    IEnumerator Wait()
    {
        yield return new WaitForSeconds(6);
        index = GetIndex();
        if (index < maxAmount && index != -1) Spawn();
        else StartCoroutine(Wait());
    }

    Vector3 normal;
    Vector3 GetPos()
    {
        float radius = Random.Range(Distance.x, Distance.y);
        // Integer Random.Range excludes its maximum, so the angle is a whole degree from 0 to 359.
        float angle = Random.Range(0, 360) * Mathf.Deg2Rad;
        var x = radius * Mathf.Sin(angle) + player.position.x;
        var z = radius * Mathf.Cos(angle) + player.position.z;

        // Points closer than the inner radius Distance.x are rerolled.
        if ((player.position - new Vector3(x, 1, z)).sqrMagnitude < Distance.x * Distance.x) return GetPos();
        RaycastHit hit;
        // Casts down from height 16 for 16 units against layer mask 1, so only ground between
        // heights 0 and 16 is found.
        Physics.Raycast(
            new Vector3(x, 16, z),
            -Vector3.up,
            out hit,
            16,
            1
        );
        normal = hit.normal;
        // A spot with no ground below, or over a layer 12 collider, is rerolled.
        if (hit.collider == null || hit.collider.gameObject.layer == 12) return GetPos();
        return new Vector3(x, hit.point.y, z);
    }
    void Spawn()
    {
        Vector3 pos = GetPos();
        // The prefab's own height is added to the ground height as an offset.
        pos.y += ContainerPrefab.transform.position.y;
        GameObject ContainerObject = Instantiate(ContainerPrefab, pos, Quaternion.identity);
        SetContainerRotation(ContainerObject);
        Container containerScript = ContainerObject.GetComponent<Container>();
        ResetContainerScript(containerScript, ContainerObject);
        GenerateItems(containerScript);
        StartCoroutine(Wait());
    }

    int GetIndex()
    {
        for (int i = 0; i < maxAmount; i++)
        {
            if (containers[i] == null) return i;
        }
        return -1;
    }

    void GenerateItems(Container Container)
    {
        int itemsamount = GlobalMethods.GetChance(new int[] { 60, 20, 5, 2 }) + 1;
        var indexes = new int[itemsamount];
        for (int i = 0; i < itemsamount; i++)
        {
            // Slots are chosen independently, so two picks can land on the same slot, and the
            // later one overwrites it.
            indexes[i] = Random.Range(0, Container.capacity);
        }

        var amounts = new int[itemsamount];
        var itemindexes = new int[itemsamount];
        for (int i = 0; i < itemsamount; i++)
        {
            itemindexes[i] = GlobalMethods.GetChance(chances);
        }

        for (int i = 0; i < itemsamount; i++)
        {
            // Stackable items get from 1 up to just below maxAmount / 5 * 3 in integer math; with
            // maxAmount 20 that is Random.Range(1, 12), giving 1 to 11.
            amounts[i] = containerItems[itemindexes[i]].item.maxAmount == 1 ? 1 : Random.Range(1, containerItems[itemindexes[i]].item.maxAmount / 5 * 3);
        }
        for (int i = 0; i < itemsamount; i++)
        {
            Container.items[indexes[i]] = containerItems[itemindexes[i]].item;
            Container.amounts[indexes[i]] = amounts[i];
        }
    }

    void SetContainerRotation(GameObject containerObject)
    {
        containerObject.transform.rotation = Quaternion.FromToRotation(Vector3.up, normal);
        // Translate works in local space, so the container sinks 0.2 units along its tilted up
        // axis.
        containerObject.transform.Translate(Vector3.down * 0.2f);
    }

    void ResetContainerScript(Container containerScript, GameObject containerObject)
    {
        containerScript.Containerstuff = ContainerStuff;
        // Fresh arrays keep a spawned container from sharing arrays with the prefab, and they must
        // exist before GenerateItems fills them.
        containerScript.items = new Item[Container.capacity];
        containerScript.amounts = new int[Container.capacity];
        containers[index] = containerObject;
        containerScript.ID = index;
    }
}

[System.Serializable]
class ContainerItem
{
    public int chance;
    public Item item;
    public ContainerItem(int Chance, Item Item)
    {
        chance = Chance;
        item = Item;
    }
}
