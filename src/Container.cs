/*
 * Lets the player open a loot container by right-clicking it while close and looking at it.
 * Opening passes the container's item and amount arrays to ContainerManager and pauses the game
 * through Time.timeScale. Closing resumes the game only if the inventory is also shut, and removes
 * the container once it is empty. Visibility toggles the component, so the per-frame checks run
 * only while a camera sees the object.
 */
using UnityEngine;

public class Container : MonoBehaviour
{
    public Item[] items = new Item[capacity];
    public int[] amounts = new int[capacity];
    public bool opened;
    public const int capacity = 16;
    public Transform Containerstuff;
    public bool ableToOpen = false, Destroyable = true;
    public Transform player;
    public float Distance;
    public int ID;
    [SerializeField]
    ParticleSystem DestroyParticles;

    void Start()
    {
        player = PlayerController.singleton.transform;
    }
    void Update()
    {
        if (Input.GetMouseButtonDown(1) && !Settings.singleton.pause && !Settings.singleton.opened && PlayerHealth.singleton.hp > 0)
        {
            // Squared distances are compared so that no square root is needed; with Distance 3 the
            // player must be within 3 units.
            var toPlayer = transform.position - player.position;
            float distance = toPlayer.sqrMagnitude;
            ableToOpen = distance < Distance * Distance;
            if (ableToOpen && Physics.Raycast(PlayerController.singleton.playerCameraParent.position, PlayerController.singleton.playerCameraParent.forward, Distance, 16384)
            && !ContainerManager.singleton.opened && !ContainerManager.singleton.inv.opened)
            {
                int LayerMaskIgnoreHand = 16384, PlayerMask = 4096;
                RaycastHit PlayerHit, WorldHit;
                bool didPlayer = Physics.Raycast(player.position, PlayerController.singleton.playerCameraParent.forward, out PlayerHit, Distance, PlayerMask);
                bool didWorld = Physics.Raycast(PlayerController.singleton.playerCameraParent.position, PlayerController.singleton.playerCameraParent.forward, out WorldHit, Distance, LayerMaskIgnoreHand);
                // A ray that hits nothing leaves distance 0, so that case is replaced by 10000 to
                // count as farther than any real hit.
                var WorldDist = (WorldHit.distance != 0) ? WorldHit.distance : 10000;
                var PlayerDist = (PlayerHit.distance != 0) ? PlayerHit.distance : 10000;
                // Opens when the world ray reaches something before the player ray does, or when
                // only the world ray hit and the container it hit has this ID. The container that
                // opens is the one the ray hit, not necessarily this one.
                if ((WorldDist < PlayerDist)
                || (!didPlayer && didWorld && WorldHit.collider.GetComponent<Container>().ID == ID))
                {
                    if (!ContainerManager.singleton.inv.opened) ContainerManager.singleton.inv.Open(false);
                    WorldHit.collider.GetComponent<Container>().Open();
                }
            }

            // check destroy
            var playerDist = (transform.position - player.position).sqrMagnitude;
            // Checked only on a right-click press: an empty, destroyable container is removed once
            // its squared distance exceeds 35 times Distance squared, about 5.9 times Distance;
            // with Distance 3 that is beyond roughly 17.7 units.
            if (playerDist > Distance * Distance * 35 && Destroyable && Empty) Destroy();
        }
    }
    void Destroy()
    {
        ContainerSpawner.singleton.index--;
        ContainerSpawner.singleton.containers[ID] = null;
        DestroyParticles.Play();
        // The particles are detached first so they can keep playing for 3 seconds after the
        // container object is gone.
        DestroyParticles.transform.SetParent(null);
        Destroy(DestroyParticles.gameObject, 3);
        Destroy(gameObject);
    }

    private bool Empty
    {
        get
        {
            foreach (var _amount in amounts) if (_amount > 0) return false;
            return true;
        }
    }
    public void Open()
    {
        opened = true;
        ContainerManager.singleton.Clear();
        ContainerManager.singleton.CurrentContainer = this;
        Time.timeScale = 0;
        ContainerManager.singleton.Items = items;
        ContainerManager.singleton.amounts = amounts;
        ContainerManager.singleton.Fill();
        ContainerManager.singleton.Open();
    }
    public void Close()
    {
        opened = false;
        ContainerManager.singleton.Clear();
        ContainerManager.singleton.CurrentContainer = null;
        if (!ContainerManager.singleton.inv.opened) Time.timeScale = 1;
        if (Empty && Destroyable) Destroy();
    }

    public bool Add(Item item, int amount, int index)
    {
        // Stores the item that ItemBase returns for that ID, not the instance passed in; the
        // result is always true.
        items[index] = ItemBase.singleton.GetItem(item.ID);
        amounts[index] = amount;
        return true;
    }

    public void Remove(int index)
    {
        items[index] = null;
        amounts[index] = 0;
    }

    /// <summary>
    /// Returns the first slot that is empty or holds the same item ID with room left, or -1; with
    /// maxAmount 10, a slot holding 7 accepts am 3 but not am 4.
    /// </summary>
    public int GetNextEmpty(Item item, int am)
    {
        for (int i = 0; i < capacity; i++)
        {
            if (amounts[i] == 0 || items[i].ID == item.ID)
            {
                if (amounts[i] + am <= item.maxAmount) return i;
            }
        }
        return -1;
    }

    void OnBecameVisible()
    {
        this.enabled = true;
    }

    void OnBecameInvisible()
    {
        this.enabled = false;
    }
}
