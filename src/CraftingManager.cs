/*
 * Opens and closes the crafting table and blast furnace panels. While one is open it pauses the
 * game through Time.timeScale and shows the inventory beside it. ChangeState flips the opened flag
 * and picks the open or close method for the chosen station.
 */
using UnityEngine;

public class CraftingManager : MonoBehaviour
{

    public GameObject CraftingTablePanel;
    public GameObject BlastFurnacePanel;
    [SerializeField]
    private bool ableToOpen = false;
    public CraftingTable CurrentTool;

    public bool opened { get; private set; }

    /// <summary>
    /// Maximum reach for opening a station; CraftingTable squares it for its distance check.
    /// </summary>
    public byte Distance { get { return 5; } }
    public static CraftingManager singleton { get; private set; }
    private void Awake()
    {
        singleton = this;

    }
    

    public void OpenCT()
    {
        CraftingTablePanel.SetActive(true);
        opened = true;

        Time.timeScale = 0;
        Inventory.singleton.Open(false);
        // The inventory panel is shifted 130 units left to sit beside the table, and it is moved
        // back to the origin on close.
        Inventory.singleton.InventoryPanel.GetComponent<RectTransform>().localPosition = new Vector3(-130, 0, 0);
        Inventory.singleton.SincAllItems();
        Inventory.singleton.CraftItems.gameObject.SetActive(true);
    }
    public void OpenBF()
    {

        BlastFurnacePanel.SetActive(true);
        opened = true;
        Time.timeScale = 0;
        Inventory.singleton.Open(false);

        Inventory.singleton.CraftItems.gameObject.SetActive(true);
    }

    public void CloseCT()
    {
        opened = false;

        Time.timeScale = 1;
        // The output preview is cleared before the inputs go back, so only the ingredients return
        // to the inventory.
        Craft.singleton.CancelCraft(CurrentTool.type);
        Craft.singleton.ReturnInputItems();
        Inventory.singleton.Close(true);
        CraftingTablePanel.SetActive(false);
        Inventory.singleton.InventoryPanel.GetComponent<RectTransform>().localPosition = Vector3.zero;
        Inventory.singleton.SincAllItems();
        Inventory.singleton.CraftItems.gameObject.SetActive(false);
    }
    public void CloseBF()
    {
        opened = false;

        Time.timeScale = 1;
        
            
        Inventory.singleton.Close(true);
        BlastFurnacePanel.SetActive(false);

        Inventory.singleton.CraftItems.gameObject.SetActive(false);
    }

    public void ChangeState (bool type)
    {
        // true selects the crafting table and false the furnace. The flag is flipped first so the
        // branch knows whether to open or close.
        opened = !opened;
        if (type)
        {
            if (opened)
                OpenCT();
            else
                CloseCT();
        }
        else
        {
            if (opened)
                OpenBF();
            else
                CloseBF();
        }
    }
}
