using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// An item as the inventory shows it. ItemBase keeps one per kind as a template; slots hold copies,
/// which the player drags between slots or out of the panel.
/// </summary>
public partial class Item : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum ItemType
    {
        Default,
        Fuel,
        ShootWeapon
    }

    public int ID;
    public int maxAmount = 1;
    public ItemType Type;
    public float ObjectForce;
    [Tooltip("Pickable world object thrown out by Drop")]
    public GameObject WorldObject;
    public TextMeshProUGUI amountText;

    public bool Moving;
    public int attachedIndex;

    Slot AttachedSlot { get { return Inventory.singleton.slots[attachedIndex]; } }

    public void Sinc()
    {
        transform.position = AttachedSlot.transform.position;
    }

    /// <summary>
    /// Throws the whole stack (all) or one item into the world in front of the player; Inventory.Close
    /// pushes it.
    /// </summary>
    public void Drop(bool all)
    {
        Slot slot = AttachedSlot;
        Transform look = PlayerController.singleton.playerCameraParent;
        GameObject dropped = Instantiate(WorldObject, look.position + look.forward * 1.5f, Quaternion.identity);
        PickableObj pickable = dropped.GetComponent<PickableObj>();
        pickable.ItemID = ID;
        pickable.Amount = all ? slot.amount : 1;
        pickable.JustDropped = true;
        // A gun keeps its rounds and ready state for PlayerPickTrigger to read back.
        if (TryGetComponent(out ItemWeapon weapon))
        {
            ShootWeapon gun = dropped.GetComponent<ShootWeapon>();
            gun.bultsLeft = weapon.BultsLeft;
            gun.ready = weapon.ready;
        }
        if (all) slot.HardClear();
        else slot.DestroyLast();
    }

    Slot origin;

    public void OnBeginDrag(PointerEventData eventData)
    {
        origin = AttachedSlot;
        Moving = true;
        origin.Changed(false);
    }

    public void OnDrag(PointerEventData eventData)
    {
        transform.position = eventData.position;
    }

    /// <summary>
    /// Dropped on an empty slot the item moves, on the same item it stacks up to maxAmount, on another
    /// it swaps; out of the panel it is dropped into the world.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        Moving = false;
        if (eventData.pointerEnter == null)
        {
            Drop(true);
            origin.Changed(true);
            return;
        }
        Slot target = eventData.pointerEnter.GetComponent<Slot>();
        bool output = origin.Type == Slot.SlotType.CraftingTableOutput || origin.Type == Slot.SlotType.BlustFurnaceOutput;
        if (target == null || target == origin || target.Output
            || (output && !target.Empty && (target.Items.ID != ID || target.amount + origin.amount > maxAmount)))
        {
            Sinc();
            origin.Changed(false);
            return;
        }
        if (target.Empty)
        {
            target.Take(this, origin.amount);
            origin.Clear();
        }
        else if (target.Items.ID == ID)
        {
            int total = target.amount + origin.amount;
            target.SetAmount(Mathf.Min(total, maxAmount));
            if (total > maxAmount)
            {
                origin.SetAmount(total - maxAmount);
                Sinc();
            }
            else
            {
                origin.Clear();
                Destroy(gameObject);
            }
        }
        else
        {
            Item other = target.Items;
            int otherAmount = target.amount;
            target.Take(this, origin.amount);
            origin.Take(other, otherAmount);
        }
        origin.Changed(true);
        target.Changed(false);
    }
}
