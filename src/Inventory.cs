/*
 * Gathers every item slot in the UI into one flat array and exposes it as the shared inventory
 * through a static singleton. Start fills that array in a fixed group order and gives each slot a
 * running ID, so other methods can address slots by fixed index ranges. Open and Close swap the
 * cursor lock and pause the game. The query and removal methods scan the array in order, so
 * earlier slots are filled and drained first.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class Inventory : MonoBehaviour
{
	public static Inventory singleton { get; private set; }

	public GameObject InventoryPanel;

	[Header("Slots")]
	public Transform AllSlots;
	public Transform HotbarSlots;
	public Transform ContainerSlots;
	public Transform CraftingTableInputSlots;
	public Transform BlustFurnaceInputSlots;
	public Slot[] ArmorSlots;
	public Slot[] slots;
	public bool opened;

	[Space()]
	ItemBase itemBase;

	Canvas canvas;

	public Transform InventoryItems;
	public Transform ContainerItems;
	public Transform HotBarItems;
	public Transform ArmorStandItems;
	public Transform CraftItems;

	[Tooltip("Player vizualization gameobject")]
	public GameObject playerViz;
	public GameObject ArmorStandPanel;

	/// <summary>
	/// Running position while Start fills slots, so each slot's ID equals its index in the array.
	/// </summary>
	byte add;

	public Transform HighLighter;

	[HideInInspector] public GameObject panel;

	void Awake() => singleton = this;

	void Start()
	{
		canvas = GameObject.Find("Canvas").GetComponent<Canvas>();

		itemBase = ItemBase.singleton;

		// The size matches the fills below: the armor array minus its last entry, four table
		// inputs, one table output, three furnace inputs and one furnace output.
		slots = new Slot[AllSlots.childCount + HotbarSlots.childCount + ArmorSlots.Length - 1 + ContainerSlots.childCount + 1 + 4 + 3 + 1];

		for (int i = 0; i < AllSlots.childCount; i++)
		{
			slots[add] = AllSlots.GetChild(i).GetComponent<Slot>();
			slots[add].ID = add;
			slots[add].localID = i;
			add++;
		}

		for (int i = 0; i < HotbarSlots.childCount; i++)
		{
			slots[add] = HotbarSlots.GetChild(i).GetComponent<Slot>();
			slots[add].ID = add;
			slots[add].localID = i;
			add++;
		}

		for (int i = 0; i < ArmorSlots.Length - 1; i++)
		{
			slots[add] = ArmorSlots[i];
			slots[add].ID = add;
			slots[add].localID = i;
			add++;
		}

		for (int i = 0; i < ContainerSlots.childCount; i++)
		{
			slots[add] = ContainerSlots.GetChild(i).GetComponent<Slot>();
			slots[add].ID = add;
			slots[add].localID = i;
			add++;
		}

		for (int i = 0; i < 4; i++)
		{
			slots[add] = CraftingTableInputSlots.GetChild(i).GetComponent<Slot>();
			slots[add].ID = add;
			slots[add].localID = i;
			add++;
		}

		// The output slots come from Craft.singleton, so it must already be set when this Start
		// runs.
		slots[add] = Craft.singleton.CTOutputSlot;
		slots[add].ID = add;
		slots[add].localID = 0;
		add++;

		for (int i = 0; i < 3; i++)
		{
			slots[add] = BlustFurnaceInputSlots.GetChild(i).GetComponent<Slot>();
			slots[add].ID = add;
			slots[add].localID = i;
			add++;
		}

		slots[add] = Craft.singleton.BFOutputSlot;
		slots[add].ID = add;
		slots[add].localID = 0;
		add++;

		int index = 0;

		foreach (Slot s in slots)
		{
			s.index = index;
			index++;

			if (!s.Empty) s.AddItem(s.Items);

			s.InitHandlers();
		}	
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.E))
		{
			if (Settings.singleton.pause || Settings.singleton.opened) return;

			// While a vendor or crafting window is open, E closes that window instead of toggling
			// the inventory.
			if (!VendorManager.singleton.opened && !CraftingManager.singleton.opened)
			{
				opened = !opened;

				if (opened) Open();
				else if (!opened)
				{
					Close();
					
					if (ContainerManager.singleton.opened) ContainerManager.singleton.Close();
				}
			}
			else
			{
				if (VendorManager.singleton.opened) VendorManager.singleton.Close();
				else if (CraftingManager.singleton.opened)
				{
					CraftingManager.singleton.CloseCT();
					CraftingManager.singleton.CloseBF();
				}
			}
		}
	}
	
	public bool AddItem(Item item, int amount = 1)
	{
		// The first slot that accepts the item wins, in array order, so main slots fill before the
		// hotbar.
		for (int i = 0; i < slots.Length; i++)
		{
			if (slots[i].AddItem(item, amount)) return true;
		}

		return false;
	}

	public void DestroyItem(int index) => slots[index].DestroyLast();

	public void ClearSlot(int index) => slots[index].Clear();

	public void Open(bool armorstand = true)
	{
		// A refused open also clears opened, because Update flips that flag before calling here.
		if (Settings.singleton.pause || Settings.singleton.opened || PlayerHealth.singleton.hp <= 0)
		{
			opened = false;
			return;
		}

		opened = true;
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;

		InventoryPanel.SetActive(true);

		InventoryItems.gameObject.SetActive(true);

		panel.SetActive(true);

		HighLighter.gameObject.SetActive(true);

		if (armorstand)
		{
			ArmorStandPanel.SetActive(true);

			foreach (Slot i in ArmorSlots) i.gameObject.SetActive(true);
		}
		else
		{
			ArmorStandPanel.SetActive(false);

			foreach (Slot i in ArmorSlots) i.gameObject.SetActive(false);
		}

		// A zero timeScale pauses physics and scaled time while the panel is up; Close sets it
		// back to 1.
		Time.timeScale = 0;
	}

	public void Close(bool armorstand = true)
	{
		opened = false;
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;

		InventoryPanel.SetActive(false);

		InventoryItems.gameObject.SetActive(false);

		panel.SetActive(false);

		HighLighter.gameObject.SetActive(false);

		PickableObj[] pickableObjs = FindObjectsOfType<PickableObj>();

		// Objects flagged as dropped while the panel was open get their drop force here, and the
		// flag is cleared so each one is pushed only once.
		foreach (PickableObj i in pickableObjs)
		{
			if (i.JustDropped)
			{
				i.JustDropped = false;

				i.AddForceToDrop();
			}
		}

		if (armorstand)
		{
			ArmorStandPanel.SetActive(false);

			foreach (Slot i in ArmorSlots) i.gameObject.SetActive(false);
		}

		if (ContainerManager.singleton.opened) ContainerManager.singleton.Close();

		Time.timeScale = 1;
	}

	public bool CanAddToInventory(Item i, int amount, out Slot outputslot)
	{
		// Scans only indices 0 to 15 and returns the first slot that is empty or holds the same
		// item with room, e.g. 60 held plus 5 against a max of 64 fails.
		for (int j = 0; j < 16; j++)
		{
			if (slots[j].Empty)
			{
				outputslot = slots[j];
				return true;
			}
			else
			{
				if (slots[j].Items.ID == i.ID && slots[j].amount + amount <= i.maxAmount)
				{
					outputslot = slots[j];
					return true;
				}
			}
		}
		outputslot = null;
		return false;
	}

	public bool CanAddToHotbar(Item i, int amount, out Slot outputslot)
	{
		for (int j = 20; j < 24; j++)
		{
			if (slots[j].Empty)
			{
				outputslot = slots[j];
				return true;
			}
			else
			{
				if (slots[j].Items.ID == i.ID && slots[j].amount + amount <= i.maxAmount)
				{
					outputslot = slots[j];
					return true;
				}
			}
		}
		outputslot = null;
		return false;
	}

	public bool AreThere(Item i, int amount)
	{
		int finded = 0;

		foreach (Slot s in slots)
		{
			if (!s.Empty && s.Items.ID == i.ID) finded += s.amount;

			// Returns as soon as the running total reaches the request, e.g. finding 3 and then 2
			// meets a request of 5 at the second slot.
			if (finded >= amount)  return true;
		}

		return false;
	}

	public void Destroy(Item i, int amount)
	{
		int index = 0;
		int destroyed = 0;

		do
		{
			// Removes one unit per pass and stays on the same slot until it is empty or no longer
			// matches, then moves on; if fewer than amount exist, it stops at the end.
			if (!slots[index].Empty && slots[index].Items.ID == i.ID)
			{
				destroyed++;
				slots[index].DestroyLast();

				if (slots[index].Type == Slot.SlotType.Hotbar) HotBar.singleton.UpdateActiveItem();
			}
			else index++;

			if (destroyed >= amount) return;
		}
		while (index < slots.Length);
	}

	public void SincAllItems()
	{
		foreach (Slot slot in slots)
		{
			if (slot.ID < 16)
				if (!slot.Empty) slot.Items.Sinc();
		}

		// Sync ends with the highlighter moved back onto the first slot.
		HighLighter.position = slots[0].transform.position;
	}
}
