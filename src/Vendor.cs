/*
 * Lets the player open this vendor's trade window with a right click. This works only within
 * Distance, while the trade UI and inventory are closed and while health is above zero. Its
 * parallel arrays describe one trade per index for VendorManager to read. Update runs only while a
 * camera sees the vendor.
 */
using UnityEngine;

public class Vendor : MonoBehaviour
{
    public float Distance;

    public bool ableToOpen;

    public short[] amounts, costs;

    public Item[] items;

    [Header("Optional settings")]
    public short[] moneyProducts;
    public Item[] itemCosts;
    public short[] itemCostsAmounts;

    [Header("Description of the trades")]
    public string[] descriptions;

    public short ID;

    private Transform player;
    private VendorManager vendorManager;

    private void Start()
    {
        vendorManager = VendorManager.singleton;
        player = PlayerController.singleton.transform;
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(1) && !vendorManager.opened && !vendorManager.inv.opened && PlayerHealth.singleton.hp > 0)
        {   
            // Compares squared lengths, which avoids a square root: Distance 3 accepts a
            // sqrMagnitude below 9.
            ableToOpen = (transform.position - player.position).sqrMagnitude < Distance * Distance;
            // Rays start at the player's x and z at this vendor's height and follow the player's
            // facing. A layer 15 hit must belong to a vendor with this ID.
            if(ableToOpen && Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out RaycastHit hit, Distance, 1 << 15))
            {
                if(hit.collider.GetComponent<Vendor>().ID == ID)
                {
                    int layerVendor = 1 << 15;
                    int layerWall = 1 << 12;
                    bool wall = Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out RaycastHit wallhit, Distance, layerWall);
                    bool vendor = Physics.Raycast(new Vector3(player.position.x, transform.position.y, player.position.z), player.forward, out RaycastHit vendorHit, Distance, layerVendor);

                    // Opens only if a vendor is hit and no layer 12 wall is closer, e.g. a wall at
                    // 2 and the vendor at 1.5 opens.
                    if(vendor && (wallhit.distance > vendorHit.distance || wall == false))
                    {
                        vendorManager.CurrentVendor = this;
                        if(!vendorManager.opened)
                        vendorManager.Open();
                    }
                }
            }
        }
    }

    private void OnBecameVisible()
    {
        enabled = true;
        return;
    }

    private void OnBecameInvisible()
    {
        enabled = false;
        return;
    }
}
