/*
 * Builds and runs one row of a vendor's trade list. CreateTransaction stores the trade and places
 * display copies of the cost and the product, as items or money icons, under this row. A left
 * click then checks the player's Inventory and MoneyManager and performs the exchange. Pointer
 * enter and exit fire the row's hover animator triggers.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;

public class Transaction : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    [Header("Transaction settings")]
    [Header("Costs")]
    public TextMeshProUGUI CostText;
    public short cost;
    [Tooltip("Optional")]public Item ItemCost;
    public Transform CostPlace;

    [Header("Amounts")]
    public TextMeshProUGUI AmountText;
    public short amount;
    [Tooltip("Optional")]public short ItemCostAmount;

    [Header("Products")]
    public Item Product;
    [Tooltip("Optional")]public short MoneyProduct;
    public Transform ProductPlace;

    private GameObject MoneyObject;

    [SerializeField] private TextMeshProUGUI Description;

    [SerializeField] private Animator anim;

    private void Start()
    {
        anim = GetComponent<Animator>();
    }

    public void CreateTransaction(Item product, short amount, short cost, GameObject moneyObject, short moneyProduct = 0, Item itemCost = null, short itemCostsAmount = 0, string messageDescription = "trade")
    {
        this.Product = product;
        this.cost = cost;
        this.amount = amount;
        ItemCostAmount = itemCostsAmount;
        MoneyProduct = moneyProduct;
        ItemCost = itemCost;
        MoneyObject = moneyObject;

        if(ItemCost != null)
        { 
            // Display copies lose their Item component, so they show an amount but act only as
            // visuals.
            var obj = Instantiate(ItemCost, CostPlace.position, Quaternion.identity, transform);
            obj.amountText.text = ItemCostAmount.ToString(); 
            obj.amountText.gameObject.SetActive(true);
            Destroy(obj.GetComponent<Item>());
        }

        if(Product != null)
        { 
            var obj = Instantiate(Product, ProductPlace.position, Quaternion.identity, transform);
            obj.amountText.text = this.amount.ToString(); 
            obj.amountText.gameObject.SetActive(true);
            Destroy(obj.GetComponent<Item>());
        }

        if(this.cost > 0)
        { 
            var obj = Instantiate(MoneyObject, CostPlace.position, Quaternion.identity, transform);  
            // Money icons take their number from the TextMeshPro label on their first child.
            obj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = this.cost.ToString();
            Destroy(obj.GetComponent<Item>());
        }
          
        if(MoneyProduct > 0)
        {
            var obj = Instantiate(MoneyObject, ProductPlace.position, Quaternion.identity, transform);  
            obj.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = MoneyProduct.ToString();
            Destroy(obj.GetComponent<Item>());
        }
          
        Description.text = messageDescription;  

        // Fetched again here because VendorManager calls this right after Instantiate, before
        // Start has run.
        anim = GetComponent<Animator>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(eventData.button != PointerEventData.InputButton.Left) return;

        // Barter path: when ItemCost is set, cost is never pulled, and the method returns after
        // this block whether or not a trade happened.
        if(ItemCost != null)
        {
            // Nothing happens unless the inventory holds ItemCostAmount of ItemCost.
            if(Inventory.singleton.AreThere(ItemCost, ItemCostAmount))
            {
                // The cost items are taken only if the product fits. The money product is paid in
                // a separate step, which takes them only if the product step did not.
                bool paid = false;
                if(Product != null && Inventory.singleton.CanAddToInventory(Product, amount, out Slot slot))
                {
                    Inventory.singleton.Destroy(ItemCost, ItemCostAmount);
                    slot.AddItem(Product, amount);
                    paid = true;
                }
               
                if(MoneyProduct > 0)
                {
                    if(!paid) Inventory.singleton.Destroy(ItemCost, ItemCostAmount);
                    MoneyManager.singleton.Push(MoneyProduct);
                }

                // Refreshes the hotbar's active item after the inventory changed.
                HotBar.singleton.UpdateActiveItem();
            }
            return;
        }

        // Money path: space is checked first, so money is pulled only if the product fits. With
        // cost 10 and a balance of 8, Pull fails and nothing is added.
        if(Inventory.singleton.CanAddToInventory(Product, amount, out Slot s) && MoneyManager.singleton.Pull(cost))
            Inventory.singleton.AddItem(Product, amount);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        anim.SetTrigger("on");
    }
    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        anim.SetTrigger("up");
    }
}
