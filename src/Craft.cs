/*
 * Holds the recipe lists for a four-slot crafting table and a blast furnace, and turns slot
 * contents into results. CheckCraftable reads the item IDs in the input slots and finds the first
 * recipe whose ingredient pattern matches slot by slot. It also refreshes the shared craftable
 * flag on every call. ShowCraft then fills the output slot with a preview for the table or starts
 * a timed burn for the furnace, DoCraft consumes inputs, and UpdateCraft runs HideCraft before
 * ShowCraft. Stack sizes are read from the text of each item's amount label.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Craft : MonoBehaviour
{

    private const int InputSlotsAmount = 4;

    [Header("Crafting table")]
    public Slot[] CTInputSlots;
    public Slot CTOutputSlot;

    [Header("Blust furnace")]
    public Slot[] BFInputSlots;
    public Slot BFOutputSlot;

    [SerializeField]
    private bool craftable = false;
    public Recipe[] CraftingTableRecipes;
    public RecipeForBlustFurnase[] BlustFurnaceRecipes;


    public static Craft singleton { get; private set; }
    private void Awake()
    {
        singleton = this;
    }

    private ItemBase itemBase;

    private void Start()
    {
        itemBase = ItemBase.singleton;



        // This value also tells the craft book how many pages it may turn to, so it must equal the
        // number of recipes filled in below.
        int amount = 11;
        CraftingTableRecipes = new Recipe[amount];
        // Each ingredient array lists one item ID per input slot in slot order, and -1 means the
        // slot must be empty. The second argument is the result ID and the third is how many
        // result items one batch yields.
        CraftingTableRecipes[0] = new Recipe(new int[] { 0, 1, -1, -1 }, 2, 2);
        CraftingTableRecipes[1] = new Recipe(new int[] { 2, 1, -1, -1 }, 0, 1);
        CraftingTableRecipes[2] = new Recipe(new int[] { 0, -1, -1, 2 }, 1, 1);
        CraftingTableRecipes[3] = new Recipe(new int[] { 22, 1, -1, -1 }, 3, 3);
       
        CraftingTableRecipes[4] = new Recipe(new int[] { 18, 17, -1, 2 }, 9, 1);
        CraftingTableRecipes[5] = new Recipe(new int[] { 12, 22,22,25 }, 8, 1);
        CraftingTableRecipes[6] = new Recipe(new int[] { 1, 1, -1, 1 }, 24, 2);

        CraftingTableRecipes[7] = new Recipe(new int[] { 9, 18, -1, 17 }, 12, 1);
        CraftingTableRecipes[8] = new Recipe(new int[] { 17, 18, 19, 18, }, 4, 1);
        CraftingTableRecipes[9] = new Recipe(new int[] { 4, 17, 18, -1, }, 5, 1);
        CraftingTableRecipes[10] = new Recipe(new int[] { 2, 20, 19, -1 }, 14, 1);

        CraftBook.singleton.CraftsAmount = amount;
        // Ten entries: five sprite objects for the left page and five for the right, one per entry
        // in Recipe.Items.
        CraftBook.singleton.AllItems = new GameObject[10];
        // Started on this component, it moves the book from page -1 to 0, which shows recipe 0 on
        // the left and recipe 1 on the right.
        StartCoroutine(CraftBook.singleton.NextPage());


        BlustFurnaceRecipes = new RecipeForBlustFurnase[3];
        BlustFurnaceRecipes[0] = new RecipeForBlustFurnase(new int[] { 0, 1 }, 2);
        
        // These two mirrored recipes let ID 19 sit in either furnace input slot while the other
        // slot is empty.
        BlustFurnaceRecipes[1] = new RecipeForBlustFurnase(new int[] { 19, -1 }, 25);
        BlustFurnaceRecipes[2] = new RecipeForBlustFurnase(new int[] { -1, 19 }, 25);
    }

    public bool CheckCraftable(CraftingTable.Type type, out int CraftableRecipeIndex)
    {
        if (type == CraftingTable.Type.CraftingTable)
        {
            // An empty slot, or one whose item is being dragged, counts as -1, so a dragged item
            // never matches a recipe ingredient.
            int[] Indexes = new int[] { CTInputSlots[0].Empty ? -1 : CTInputSlots[0].Items.Moving ? -1 : CTInputSlots[0].Items.ID, CTInputSlots[1].Empty ? -1 : CTInputSlots[1].Items.Moving ? -1 : CTInputSlots[1].Items.ID, CTInputSlots[2].Empty ? -1 : CTInputSlots[2].Items.Moving ? -1 : CTInputSlots[2].Items.ID, CTInputSlots[3].Empty ? -1 : CTInputSlots[3].Items.Moving ? -1 : CTInputSlots[3].Items.ID, };
            // The first matching recipe wins, and the index found points into the recipe list of
            // the given station type.
            for (byte i = 0; i < CraftingTableRecipes.Length; i++)
            {
                if (Compare(CraftingTableRecipes[i].Ingredients, Indexes))
                {
                    CraftableRecipeIndex = i;
                    craftable = true;
                    return true;
                }
            }
            CraftableRecipeIndex = -1;
            craftable = false;
            return false;
        }
        else if (type == CraftingTable.Type.BlustFurnace)
        {
            int[] Indexes = new int[] { BFInputSlots[0].Empty ? -1 : BFInputSlots[0].Items.Moving ? -1 : BFInputSlots[0].Items.ID, BFInputSlots[1].Empty ? -1 : BFInputSlots[1].Items.Moving ? -1 : BFInputSlots[1].Items.ID };
            for (byte i = 0; i < BlustFurnaceRecipes.Length; i++)
            {
                if (Compare(BlustFurnaceRecipes[i].Ingredients, Indexes))
                {
                    CraftableRecipeIndex = i;
                    craftable = true;
                    return true;
                }
            }
            CraftableRecipeIndex = -1;
            craftable = false;
            return false;
        }
        CraftableRecipeIndex = -1;
        craftable = false;
        return false;
    }

    private bool Compare(int[] a, int[] b)
    {
        if (a.Length == b.Length)
        {
            for (byte i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
        }
        return true;
    }


    public void DoCraft(CraftingTable.Type type, bool craftall)
    {
        if (type == CraftingTable.Type.CraftingTable)
        {
            craftable = CheckCraftable(type, out int CraftableRecipeIndex);
            if (craftable)
            {
                // 256 marks empty or dragged slots so that Mathf.Min picks the smallest real
                // stack. For example, stacks of 5 and 3 plus two empty slots give 3 batches.
                int[] input = new int[] { CTInputSlots[0].Empty ? 256 : CTInputSlots[0].Items.Moving ? 256 : Convert.ToInt16(CTInputSlots[0].Items.amountText.text), CTInputSlots[1].Empty ? 256 : CTInputSlots[1].Items.Moving ? 256 : Convert.ToInt16(CTInputSlots[1].Items.amountText.text), CTInputSlots[2].Empty ? 256 : CTInputSlots[2].Items.Moving ? 256 : Convert.ToInt16(CTInputSlots[2].Items.amountText.text), CTInputSlots[3].Empty ? 256 : CTInputSlots[3].Items.Moving ? 256 : Convert.ToInt16(CTInputSlots[3].Items.amountText.text) };
                int amount = Mathf.Min(input);
                int max = itemBase.GetItem(CraftingTableRecipes[CraftableRecipeIndex].Result).maxAmount;
                if (amount > max) amount = max;
                // If the batches would overflow one output stack, they are cut to the batch count
                // divided by the yield, rounded. With 30 inputs, a yield of 3 and a maximum of 64,
                // the total of 90 exceeds 64, so 10 batches are taken.
                if (amount * CraftingTableRecipes[CraftableRecipeIndex].Amount > max)
                    amount = Mathf.RoundToInt((float)amount / CraftingTableRecipes[CraftableRecipeIndex].Amount);


                // With craftall, each non-empty input loses the batch count and is cleared at
                // zero. Otherwise each loses a single item, and its label is set before
                // DestroyLast removes that item.
                foreach (Slot slot in CTInputSlots)
                {
                    if (!slot.Empty)
                    {
                        if (craftall)
                        {
                            slot.amount -= amount;
                            slot.Items.amountText.text = slot.amount.ToString();
                            if (slot.amount <= 0)
                                slot.HardClear();
                        }
                        else
                        {

                            slot.Items.amountText.text = (slot.amount - 1).ToString();
                            slot.DestroyLast();
                        }
                    }
                }
            }
            // After consuming, a fresh preview is shown only if the remaining inputs still match
            // and the output slot is empty.
            if (CheckCraftable(type, out CraftableRecipeIndex) && CTOutputSlot.Empty)
                ShowCraft(type);
        }
        else if (type == CraftingTable.Type.BlustFurnace)
        {
            craftable = CheckCraftable(type, out int CraftableRecipeIndex);
            if (craftable)
            {
                // Only slots 0 and 1 hold ingredients. No yield scaling applies here, since
                // furnace recipes carry no amount.
                int[] input = new int[] { BFInputSlots[0].Empty ? 256 : BFInputSlots[0].Items.Moving ? 256 : Convert.ToInt16(BFInputSlots[0].Items.amountText.text), BFInputSlots[1].Empty ? 256 : BFInputSlots[1].Items.Moving ? 256 : Convert.ToInt16(BFInputSlots[1].Items.amountText.text) };
                int amount = Mathf.Min(input[0], input[1]);
                int max = itemBase.GetItem(BlustFurnaceRecipes[CraftableRecipeIndex].Result).maxAmount;
                if (amount > max) amount = max;


                // The loop covers every furnace input slot, so with craftall false one fuel item
                // in slot 2 is used along with one of each ingredient.
                foreach (Slot slot in BFInputSlots)
                {
                    if (!slot.Empty)
                    {
                        if (craftall)
                        {
                            slot.amount -= amount;
                            slot.Items.amountText.text = slot.amount.ToString();
                            if (slot.amount <= 0)
                                slot.HardClear();
                        }
                        else
                        {

                            slot.Items.amountText.text = (slot.amount - 1).ToString();
                            slot.DestroyLast();
                        }
                    }
                }
            }
            if (CheckCraftable(type, out CraftableRecipeIndex) && BFOutputSlot.Empty)
                ShowCraft(type);
        }
    }

    public void CancelCraft(CraftingTable.Type type)
    {
        HideCraft(type);
        CTOutputSlot.HardClear();
    }

    /// <summary>
    /// Burns one furnace batch. It restarts the fire animation by toggling its flag, then waits
    /// five unscaled seconds, because the furnace panel sets Time.timeScale to 0. If fuel and a
    /// matching recipe remain, it adds one result, uses one of each input and repeats while it can.
    /// </summary>
    IEnumerator wait()
    {
        CraftingManager.singleton.BlastFurnacePanel.GetComponent<Animator>().SetBool("fire", false);
        CraftingManager.singleton.BlastFurnacePanel.GetComponent<Animator>().SetBool("fire", true);
        yield return new WaitForSecondsRealtime(5f);
        // Slot 2 must hold an item of type Fuel when the wait ends, or the burn stops without
        // output.
        if (BFInputSlots[2].Empty || BFInputSlots[2].Items.Type != Item.ItemType.Fuel)
        {
            yield break;
        }
        if (!CheckCraftable(CraftingTable.Type.BlustFurnace, out int CraftableRecipeIndex)) yield break;
        Item item = itemBase.GetItem(BlustFurnaceRecipes[CraftableRecipeIndex].Result);
        BFOutputSlot.AddItem(item, 1);
        DoCraft(CraftingTable.Type.BlustFurnace, false);
        CraftingManager.singleton.BlastFurnacePanel.GetComponent<Animator>().SetBool("fire", false);
        if (CheckCraftable(CraftingTable.Type.BlustFurnace, out CraftableRecipeIndex) && BFInputSlots[2].Empty == false)
        {
            // The nested run continues the loop until the recipe stops matching or the fuel slot
            // is empty.
            yield return wait();
        }
        
    }

    public void ShowCraft(CraftingTable.Type type)
    {
        if (type == CraftingTable.Type.CraftingTable)
        {
            craftable = CheckCraftable(type, out int CraftableRecipeIndex);
            print(craftable);
            if (craftable)
            {
                // The output is cleared first so that the preview replaces an earlier one instead
                // of adding to it.
                CTOutputSlot.HardClear();
                Item item = itemBase.GetItem(CraftingTableRecipes[CraftableRecipeIndex].Result);
                int[] input = new int[] { CTInputSlots[0].Empty ? 256 : CTInputSlots[0].Items.Moving ? 256 : Convert.ToInt16(CTInputSlots[0].Items.amountText.text), CTInputSlots[1].Empty ? 256 : CTInputSlots[1].Items.Moving ? 256 : Convert.ToInt16(CTInputSlots[1].Items.amountText.text), CTInputSlots[2].Empty ? 256 : CTInputSlots[2].Items.Moving ? 256 : Convert.ToInt16(CTInputSlots[2].Items.amountText.text), CTInputSlots[3].Empty ? 256 : CTInputSlots[3].Items.Moving ? 256 : Convert.ToInt16(CTInputSlots[3].Items.amountText.text) };
                int amount = Mathf.Min(input);
                if (amount > item.maxAmount) amount = item.maxAmount;
                // Overflow scales the batches down as DoCraft does, so the preview is what the
                // consumed batches yield.
                if (amount * CraftingTableRecipes[CraftableRecipeIndex].Amount > item.maxAmount)
                {
                    amount = Mathf.RoundToInt((float)amount / CraftingTableRecipes[CraftableRecipeIndex].Amount) * CraftingTableRecipes[CraftableRecipeIndex].Amount;
                }
                else
                {
                    amount *= CraftingTableRecipes[CraftableRecipeIndex].Amount;
                }

                CTOutputSlot.AddItem(item, amount);
            }
        }
        else if ( type== CraftingTable.Type.BlustFurnace)
        {
            craftable = CheckCraftable(type, out int CraftableRecipeIndex);
            // The furnace needs fuel in slot 2 as well as a matching recipe before the burn
            // starts.
            if (BFInputSlots[2].Empty == false && BFInputSlots[2].Items.Type == Item.ItemType.Fuel && craftable)
            {
                // The coroutine is started by name because StopCoroutine only stops it when given
                // the same string; a running one is stopped first, so only one fire burns.
                StopCoroutine("wait");
                StartCoroutine("wait");
            }
        }

    }

    public bool HideCraft(CraftingTable.Type type)
    {
        // CheckCraftable runs first in this condition for either type, so the furnace branch below
        // reads a craftable flag that was just refreshed for the furnace.
        if (!CheckCraftable(type, out int CraftableRecipeIndex) && type == CraftingTable.Type.CraftingTable)
        {
            if (type == CraftingTable.Type.CraftingTable)
                CTOutputSlot.HardClear();
            // Returns true only when a crafting-table preview was cleared.
            return true;
        }
        else if (type == CraftingTable.Type.BlustFurnace)
        {
            // The fire stops when the recipe no longer matches, or when fuel is missing or being
            // dragged even if the recipe still matches.
            if (!craftable || BFInputSlots[2].Empty || BFInputSlots[2].Items.Moving)
            {
                CraftingManager.singleton.BlastFurnacePanel.GetComponent<Animator>().SetBool("fire", false);
                StopCoroutine("wait");
                
            }
        }
        return false;
    }

    /// <summary>
    /// Clears a stale preview or fire, then rebuilds it from the current inputs.
    /// </summary>
    public void UpdateCraft(CraftingTable.Type type)
    {
        HideCraft(type);
        ShowCraft(type);
    }

    public void ReturnInputItems()
    {
        foreach (Slot slot in CTInputSlots)
        {
            if (!slot.Empty)
            {
                // Items that do not fit in the inventory are dropped, and the slot is cleared
                // either way.
                if (!Inventory.singleton.AddItem(slot.Items, slot.amount))
                    slot.Items.Drop(true);
                slot.HardClear();
            }
        }
    }
}

/// <summary>
/// Crafting-table recipe. Items appends the result to the four ingredient IDs, giving the five
/// entries shown on a craft book page.
/// </summary>
public class Recipe
{

    public int[] Ingredients
    {
        get;
        private set;
    }
    public int Result
    {
        get;
        private set;
    }
    public int Amount
    {
        get;
        private set;
    }

    public int[] Items
    {
        get;
        private set;
    }


    public Recipe(int[] ingredients, int result, int amount)
    {
        Ingredients = ingredients;
        Result = result;
        Amount = amount;

        // The ingredients array must have at least four entries.
        Items = new int[] { ingredients[0], ingredients[1], ingredients[2], ingredients[3], result };
    }
}


/// <summary>
/// Blast furnace recipe with two ingredient IDs and a result. Each burn yields one item.
/// </summary>
public class RecipeForBlustFurnase
{
    public int[] Ingredients
    {
        get;
        private set;
    }
    public int Result
    {
        get;
        private set;
    }

    public int[] Items
    {
        get;
        private set;
    }

    public RecipeForBlustFurnase(int[] ingredients, int result)
    {
        Ingredients = ingredients;
        Result = result;
        Items = new int[] { ingredients[0], ingredients[1], result };
    }
}
