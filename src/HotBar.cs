using UnityEngine;

/// <summary>
/// The hotbar slot that the number keys choose, and the object held in hand for its item.
/// </summary>
public class HotBar : MonoBehaviour
{
    public static HotBar singleton { get; private set; }
    [Tooltip("The objects in hand, each linked to the item it shows")]
    public Item.Object[] HandObjects;
    public int activeSlot;
    public Item activeItem;

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        UpdateActiveItem();
    }

    void Update()
    {
        for (int i = 0; i < Inventory.singleton.HotbarSlots.childCount; i++)
        {
            if (Input.GetKeyDown(KeyCode.Alpha1 + i))
            {
                activeSlot = i;
                UpdateActiveItem();
            }
        }
        Item.Object hand = Held();
        if (hand == null || Time.timeScale == 0) return;
        if (hand.TryGetComponent(out ShootWeapon gun)) gun.SetHandling(PlayerController.singleton.sprinting);
        if (Input.GetMouseButtonDown(0) && hand.TryGetComponent(out Grenade grenade) && !Inventory.singleton.opened) Throw(hand, grenade);
    }

    Item.Object Held()
    {
        if (activeItem == null) return null;
        foreach (Item.Object hand in HandObjects)
            if (hand.item.ID == activeItem.ID) return hand;
        return null;
    }

    /// <summary>
    /// The grenade in hand flies off; a copy takes its place in hand for the next one, if any.
    /// </summary>
    void Throw(Item.Object hand, Grenade grenade)
    {
        int index = System.Array.IndexOf(HandObjects, hand);
        HandObjects[index] = Instantiate(hand, hand.transform.parent);
        HandObjects[index].name = hand.name;
        grenade.GetComponent<Rigidbody>().isKinematic = false;
        grenade.Throw();
        Inventory.singleton.DestroyItem(activeItem.attachedIndex);
        UpdateActiveItem();
    }

    /// <summary>
    /// Shows in hand the object of the chosen slot's item, hides the others, and loads a gun's rounds
    /// from its ItemWeapon.
    /// </summary>
    public void UpdateActiveItem()
    {
        Slot slot = Inventory.singleton.HotbarSlots.GetChild(activeSlot).GetComponent<Slot>();
        activeItem = slot.Empty ? null : slot.Items;
        Item.Object held = Held();
        foreach (Item.Object hand in HandObjects)
            if (hand != held) hand.gameObject.SetActive(false);
        if (held == null) return;
        held.gameObject.SetActive(true);
        held.item = activeItem;
        if (held.TryGetComponent(out ShootWeapon gun) && activeItem.TryGetComponent(out ItemWeapon weapon))
        {
            gun.bultsLeft = weapon.BultsLeft;
            gun.ready = weapon.ready;
            if (!weapon.ready) gun.SetReloadState(true);
        }
    }

    /// <summary>Writes the held gun's rounds and ready state into its item.</summary>
    public void SincWeapon()
    {
        Item.Object held = Held();
        if (held == null || !activeItem.TryGetComponent(out ItemWeapon weapon)) return;
        ShootWeapon gun = held.GetComponent<ShootWeapon>();
        weapon.BultsLeft = gun.bultsLeft;
        weapon.ready = gun.ready;
    }
}
