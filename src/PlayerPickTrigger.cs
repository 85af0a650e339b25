/*
 * While a solid collider on layer 13 stays inside this trigger, the script looks up its item by ID
 * and tries the hotbar first, then the inventory. On success it adds the amount to the returned
 * slot, copies ammo and readiness for shooting weapons, and destroys the world object.
 */
using UnityEngine;

public class PlayerPickTrigger : MonoBehaviour
{
    public Transform Inventory;
    Inventory invSc;
    public Transform stuff;
    public GameObject ItemBaseObject;
    ItemBase itemBase;
    void Start()
    {
        invSc = Inventory.GetComponent<Inventory>();
        itemBase = ItemBaseObject.GetComponent<ItemBase>();
    }
    void OnTriggerStay(Collider other) {
        if(other.gameObject.layer == 13 && !other.isTrigger)
        {
            PickableObj pickable = other.GetComponent<PickableObj>();
            Item item = itemBase.GetItem(pickable.ItemID);
            // The || short-circuits, so the inventory is tried only when the hotbar refuses, and
            // slot holds whichever call succeeded.
            if(invSc.CanAddToHotbar(item, pickable.Amount, out Slot slot) || invSc.CanAddToInventory(item, pickable.Amount, out slot) )
            {
                slot.AddItem(item, pickable.Amount);
                if(item.Type == Item.ItemType.ShootWeapon){
                    slot.Items.GetComponent<ItemWeapon>().BultsLeft = other.GetComponent<ShootWeapon>().bultsLeft;
                    slot.Items.GetComponent<ItemWeapon>().ready = other.GetComponent<ShootWeapon>().ready;
                }   
                // A difference of zero means the slot was empty before this pickup, so a newly
                // filled hotbar slot refreshes the active item.
                if(slot.amount - pickable.Amount == 0 && slot.Type == Slot.SlotType.Hotbar)
                {
                    HotBar.singleton.UpdateActiveItem();
                }
                Destroy(other.gameObject);
            }
            else 
            {
                return;
            }
        }
    }
}
