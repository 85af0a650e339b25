using UnityEngine;

/// <summary>
/// One inventory, hotbar, armour, container, crafting or furnace slot. Its item copy lives under the
/// holder of its group, which is shown and hidden with the group's panel.
/// </summary>
public class Slot : MonoBehaviour
{
    public enum SlotType
    {
        Inventory,
        Hotbar,
        Armor,
        Container,
        CraftingTable,
        CraftingTableOutput,
        BlustFurnace,
        BlustFurnaceOutput
    }

    public SlotType Type;
    public int ID, localID, index;
    public Item Items;
    public int amount;
    Transform Handler;

    public bool Empty { get { return Items == null; } }

    public bool Output { get { return Type == SlotType.CraftingTableOutput || Type == SlotType.BlustFurnaceOutput; } }

    public void InitHandlers()
    {
        Inventory inv = Inventory.singleton;
        switch (Type)
        {
            case SlotType.Hotbar: Handler = inv.HotBarItems; break;
            case SlotType.Armor: Handler = inv.ArmorStandItems; break;
            case SlotType.Container: Handler = inv.ContainerItems; break;
            case SlotType.Inventory: Handler = inv.InventoryItems; break;
            default: Handler = inv.CraftItems; break;
        }
        if (!Empty) Items.transform.SetParent(Handler);
    }

    /// <summary>
    /// Takes the amount when empty, or when it holds the same item and the total stays within
    /// maxAmount.
    /// </summary>
    public bool AddItem(Item item, int amount)
    {
        if (Empty)
        {
            if (Handler == null) InitHandlers();
            Items = Instantiate(ItemBase.singleton.GetItem(item.ID), transform.position, Quaternion.identity, Handler);
            this.amount = amount;
        }
        else if (Items.ID == item.ID && this.amount + amount <= item.maxAmount) this.amount += amount;
        else return false;
        SetAmount(this.amount);
        return true;
    }

    /// <summary>Shows the item that the scene put into this slot, with the slot's amount.</summary>
    public void AddItem(Item item)
    {
        int filled = amount;
        Items = null;
        AddItem(item, filled);
    }

    public void SetAmount(int value)
    {
        amount = value;
        Items.attachedIndex = index;
        Items.amountText.text = amount.ToString();
    }

    /// <summary>Holds the given item copy, moved here from another slot.</summary>
    public void Take(Item item, int value)
    {
        if (Handler == null) InitHandlers();
        Items = item;
        item.transform.SetParent(Handler);
        SetAmount(value);
        item.Sinc();
    }

    public void DestroyLast()
    {
        amount--;
        if (amount <= 0) HardClear();
        else Items.amountText.text = amount.ToString();
    }

    public void Clear()
    {
        Items = null;
        amount = 0;
    }

    public void HardClear()
    {
        if (!Empty) Destroy(Items.gameObject);
        Clear();
    }

    /// <summary>
    /// Tells whoever depends on this slot that the player changed it; taken is true when its item
    /// left.
    /// </summary>
    public void Changed(bool taken)
    {
        switch (Type)
        {
            case SlotType.CraftingTable: Craft.singleton.UpdateCraft(CraftingTable.Type.CraftingTable); break;
            case SlotType.BlustFurnace: Craft.singleton.UpdateCraft(CraftingTable.Type.BlustFurnace); break;
            case SlotType.CraftingTableOutput: if (taken) Craft.singleton.DoCraft(CraftingTable.Type.CraftingTable, true); break;
            case SlotType.Hotbar: HotBar.singleton.UpdateActiveItem(); break;
            case SlotType.Container:
                if (Empty) ContainerManager.singleton.CurrentContainer.Remove(localID);
                else ContainerManager.singleton.CurrentContainer.Add(Items, amount, localID);
                break;
        }
    }
}
