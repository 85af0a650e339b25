/*
 * Lets the player open this station with the right mouse button when alive, with no other panel
 * open and the game neither paused nor in settings. It first checks that the player is within
 * reach. It then casts rays from the player, at the station's height and along the player's facing
 * direction, to make sure the player is looking at it.
 */
using UnityEngine;

public class CraftingTable : MonoBehaviour
{
    [SerializeField]
    private bool ableToOpen = false;
    public enum Type
    {
        CraftingTable, BlustFurnace
    }
    public Type type;
    private byte Distance;
    private Inventory InventorySc;
    private CraftingManager managerSc;
    private Settings settingsSc;
    private Transform player;
    // Start is called before the first frame update
    void Start()
    {
        InventorySc = Inventory.singleton;
        managerSc = CraftingManager.singleton;
        player = PlayerController.singleton.transform;
        settingsSc = Settings.singleton;
        Distance = managerSc.Distance;
    }

    // Update is called once per frame
    void Update()
    {
        if (settingsSc.opened || settingsSc.pause) return;
        if (Input.GetMouseButtonDown(1) && !managerSc.opened && !InventorySc.opened && PlayerHealth.singleton.hp>0)
        {
            // Both sides are squared, so with the manager's reach of 5 the squared distance must
            // be under 25.
            ableToOpen = (transform.position - player.position).sqrMagnitude < Distance * Distance;
            RaycastHit hit;
            // This first cast is a quick check that something on layer 22 lies ahead within reach.
            if (ableToOpen && Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out hit, Distance, (1 << 22)))
            {
                int toolMask = 1 << 22;
                int wallMask = 1 << 12;
                RaycastHit wallHit;
                bool wall = Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out wallHit, Distance, wallMask);
                RaycastHit toolHit;
                bool tool = Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out toolHit, Distance, toolMask);
                // Opens only when the layer-22 hit is this tool and closer than any layer-12 hit, so
                // an obstacle in front blocks access.
                if (tool && toolHit.transform == transform && (wallHit.distance > toolHit.distance || !wall))
                {
                    managerSc.ChangeState(type == Type.CraftingTable);

                    if (managerSc.opened)
                    {
                        // Stored only after opening, so that CloseCT can cancel crafting for this
                        // station's type.
                        managerSc.CurrentTool = this;
                    }
                }
            }
        }
    }
}
