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
        // Right mouse opens the tool only when no menu is open and the player is alive.
        if (Input.GetMouseButtonDown(1) && !managerSc.opened && !InventorySc.opened && PlayerHealth.singleton.hp>0)
        {
            // Squared distances are compared, so a Distance of 5 means within 5 units.
            ableToOpen = (transform.position - player.position).sqrMagnitude < Distance * Distance;
            RaycastHit hit;
            if (ableToOpen && Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out hit, Distance, (1 << 22)))
            {
                int mask = 1 << 22;
                int _mask = 1 << 12;
                RaycastHit hit1;
                bool rayhitted1 = Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out hit1, Distance, _mask);
                RaycastHit hit2;
                bool rayhitted2 = Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out hit2, Distance, mask);
                // Opens only when the layer-22 hit is this tool and closer than any layer-12 hit, so
                // an obstacle in front blocks access.
                if (rayhitted2 && hit2.transform == transform && (hit1.distance > hit2.distance || !rayhitted1))
                {
                    managerSc.ChangeState(type == Type.CraftingTable);

                    if (managerSc.opened)
                    {
                        managerSc.CurrentTool = this;
                    }
                }
            }
        }
    }
}
