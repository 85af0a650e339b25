/*
 * Runs the vendor trade window. Open pauses time and, unless the settings menu is open, builds one
 * Transaction row per entry of CurrentVendor's arrays under the scrolling Mask. It then shows the
 * panels and frees the cursor. Close undoes these steps and destroys the rows. While opened,
 * Update scrolls the Mask with the mouse wheel between its starting height and MaxScroll. Vendor
 * sets CurrentVendor before it calls Open.
 */
using System.Collections.Generic;
using UnityEngine;

public class VendorManager : MonoBehaviour
{
    [SerializeField] private GameObject VendorPanel, BackGroundPanel, trans;
    [SerializeField] private short amount;
    [SerializeField] private Transform UpperTrans;
    
    private int rowIndex;

    public List<GameObject> allTransaction;
    public GameObject InventoryObj;

    [HideInInspector] public Inventory inv;

    public bool opened;

    public Vendor CurrentVendor;

    private Settings Settings;

    [SerializeField] private float step;

    [SerializeField] private RectTransform Mask;  

    public static VendorManager singleton { get; private set; }

    Vector3 originMask;

    [SerializeField] private GameObject MoneyObject;

    private void Awake()
    {
        singleton = this;
    }

    [SerializeField] private float MaxScroll;
    private void Start()
    {
        inv = InventoryObj.GetComponent<Inventory>();
        Settings = global::Settings.singleton;
        originMask = Mask.transform.localPosition;
    }

    private void Update()
    {
        if(!opened)
            return;

        float axis = Input.GetAxis("Mouse ScrollWheel") * 100f;

        // Wheel input is scaled by 100, and wheel-up lowers y. The result is clamped so y never
        // goes below the starting height.
        Mask.transform.localPosition = new Vector3(originMask.x, Mathf.Clamp((Mask.transform.localPosition.y - axis), originMask.y, MaxScroll) ,0);
    }

    public void CreateNextTransaction()
    {
        // Rows stack downward from UpperTrans by step per index: with step 30, row 2 sits 60 units
        // below row 0.
        Vector3 place = new Vector3(UpperTrans.position.x, UpperTrans.position.y - step * rowIndex);

        var tra = Instantiate(trans, place, Quaternion.identity, Mask.transform);
        allTransaction.Add(tra);
        var transaction = tra.GetComponent<Transaction>();
        // Every array on the vendor is read at the same index rowIndex, so all must be at least as
        // long as amounts.
        transaction.CreateTransaction(CurrentVendor.items[rowIndex], CurrentVendor.amounts[rowIndex], CurrentVendor.costs[rowIndex], MoneyObject, CurrentVendor.moneyProducts[rowIndex], CurrentVendor.itemCosts[rowIndex], CurrentVendor.itemCostsAmounts[rowIndex], CurrentVendor.descriptions[rowIndex]);  
        // Multiplies the row's x scale by the x scale of the Mask's parent.
        transaction.transform.localScale = new Vector3(transaction.transform.localScale.x * transaction.transform.parent.parent.localScale.x, transaction.transform.localScale.y, 1);
        rowIndex++;
    }

    public void CreateAllCurrentTransactions()
    {
        // rowIndex counts up inside CreateNextTransaction and is reset afterwards, so the next
        // Open starts again at row 0.
        int lenght = CurrentVendor.amounts.Length;
        for(int _ = 0; _ < lenght; _++)
        {
            CreateNextTransaction();
        }
        rowIndex = 0;

        // Four rows fit without scrolling, and each extra row adds 28 units: 6 trades give (6 - 4)
        // * 28 - 2 = 54.
        if(lenght > 4)
            MaxScroll = (lenght - 4) * 28 - 2;
        else
            MaxScroll = 0;
    }

    public void Clear()
    {
        foreach(var row in allTransaction)
        {
            if(row.gameObject != null)
                Destroy(row);
        }
        allTransaction.Clear();
    }

    public void Open()
    {
        opened = true;

        Time.timeScale = 0;
        // With the settings menu open, the window is still marked opened and time stays paused,
        // but no rows or panels appear.
        if(Settings.opened) return;

      
        CreateAllCurrentTransactions();
        Mask.localPosition = originMask;
        VendorPanel.SetActive(true);
        BackGroundPanel.SetActive(true);

        Cursor.lockState = CursorLockMode.None;       
        Cursor.visible = true;
    }
   
    public void Close()
    {
        opened = false;   

        // Close resumes time at scale 1 and relocks and hides the cursor.
        Time.timeScale = 1;
        CurrentVendor = null;

        Mask.localPosition = originMask;
        VendorPanel.SetActive(false);
        BackGroundPanel.SetActive(false);
        Clear();
        
        Cursor.lockState = CursorLockMode.Locked;       
        Cursor.visible = false;
    }

}
