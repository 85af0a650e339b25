/*
 * A consumable held item. A right click outside a pause either heals at once or starts a
 * regeneration effect, and then removes one unit from the inventory slot the item is attached to.
 */
using UnityEngine;
using Object = Item.Object;
public class HealthBox : MonoBehaviour
{
    public Object sc;
    public GameObject invObject;
    Inventory invSc;
    public int heal;
    enum HealType {Heal, Regeneration}
    [SerializeField]
    HealType Type;
    [SerializeField]
    private short RegenTime;
    [SerializeField]
    private short RegenValue;
    [SerializeField]
    private float RegenStep;

    void Start()
    {
        invSc = invObject.GetComponent<Inventory>();
        sc = GetComponent<Item.Object>();
    }

    // Update is called once per frame
    void Update()
    {
        // A time scale of zero, set by a pause or by the player's death, blocks use.
        if(Input.GetMouseButtonDown(1) && Time.timeScale > 0){
            if(Type == HealType.Heal)
                PlayerHealth.singleton.Heal(heal);
                else Effects.singleton.Regeneration(RegenTime, RegenStep, RegenValue);
            
        // On the last unit, the held object is hidden before DestroyItem empties the slot.
        if(invSc.slots[sc.item.attachedIndex].amount == 1){
            gameObject.SetActive(false);
        }
            invSc.DestroyItem(sc.item.attachedIndex);
        }
    }
}
