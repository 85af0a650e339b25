/*
 * Shows one container in the container slots: Open and Close switch the panel and its item holder
 * on or off and set opened, Fill copies the parallel Items and amounts arrays into the slot of the
 * same index, and Clear destroys each slot's item copy.
 */
using UnityEngine;

/// <summary>
/// Shows the open container's items in the container slots, beside the inventory.
/// </summary>
public class ContainerManager : MonoBehaviour
{
    public static ContainerManager singleton { get; private set; }
    public bool opened;
    public Inventory inv;
    public GameObject ContainerPanel;
    public Container CurrentContainer;
    public Item[] Items;
    public int[] amounts;

    void Awake()
    {
        singleton = this;
    }

    Slot ContainerSlot(int i)
    {
        return inv.ContainerSlots.GetChild(i).GetComponent<Slot>();
    }

    /// <summary>Container slot i shows the container's index i.</summary>
    public void Fill()
    {
        for (int i = 0; i < Items.Length; i++)
        {
            // Slots are not emptied here: a slot already holding the same item adds to its count,
            // and one holding another item refuses the new one.
            if (Items[i] != null && amounts[i] > 0) ContainerSlot(i).AddItem(Items[i], amounts[i]);
        }
    }

    public void Clear()
    {
        for (int i = 0; i < inv.ContainerSlots.childCount; i++)
        {
            ContainerSlot(i).HardClear();
        }
    }

    public void Open()
    {
        ContainerPanel.SetActive(true);
        inv.ContainerItems.gameObject.SetActive(true);
        opened = true;
    }

    public void Close()
    {
        // With no container set, Close only hides the panel and holder.
        if (CurrentContainer != null) CurrentContainer.Close();
        ContainerPanel.SetActive(false);
        inv.ContainerItems.gameObject.SetActive(false);
        opened = false;
    }
}
