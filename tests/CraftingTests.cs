/*
 * Tests the crafting table, the furnace and the recipe book through the Play driver. Each test
 * builds a fresh Play, fills numbered slots and sends scripted commands ("turn", "click", "drag",
 * "key", "wait"). It then asserts on slot contents, open panels and Time.timeScale. The drags show
 * the slot layout: table ingredients are slots 43-46 and its output is 47; furnace inputs are 48
 * and 49, and its fuel is 50.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 8-10: crafting table, blast furnace, recipe book.</summary>
public class CraftingTests
{
    /// <summary>
    /// Drags from slot 47 empty this slot, so 47 is its index.
    /// </summary>
    static Slot Output => Craft.singleton.CTOutputSlot;

    /// <summary>
    /// Puts the stacks into slots 0, 1, ... in order, then turns 90 degrees and right-clicks
    /// ("click 1"), which opens the table.
    /// </summary>
    static Play AtTheTable(params (int id, int amount)[] items)
    {
        var play = new Play();
        for (int i = 0; i < items.Length; i++) play.Put(i, items[i].id, items[i].amount);
        return play.Run("turn 90 0", "click 1");
    }

    [Fact]
    public void TheTableShowsTheRecipeResultAndTakingItUsesUpTheInputsAndClosingReturnsTheRest()
    {
        var play = AtTheTable((0, 3), (1, 5));
        Assert.True(CraftingManager.singleton.opened);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(CraftingTable.Type.CraftingTable, CraftingManager.singleton.CurrentTool.type);
        Assert.Equal(new Vector3(-130, 0, 0), Inventory.singleton.InventoryPanel.transform.localPosition);
        // With 3 of item 0 in slot 43 and 5 of item 1 in slot 44, the output shows 6 of item 2.
        // Taking it empties 43 and leaves 2 in 44, so 3 of each input were spent.
        play.Run("drag 0 43", "drag 1 44");
        Assert.Equal(2, Output.Items.ID);
        Assert.Equal(6, Output.amount);
        play.Run("drag 47 2");
        Assert.Equal(2, Play.Slots[2].Items.ID);
        Assert.Equal(6, Play.Slots[2].amount);
        Assert.True(Play.Slots[43].Empty);
        Assert.Equal(2, Play.Slots[44].amount);
        Assert.True(Output.Empty);
        // Closing returns the 2 left in slot 44 to slot 0, which the first drag emptied, and
        // restarts time.
        play.Run("key E");
        Assert.False(CraftingManager.singleton.opened);
        Assert.Equal(1, Time.timeScale);
        Assert.True(Play.Slots[44].Empty);
        Assert.Equal(1, Play.Slots[0].Items.ID);
        Assert.Equal(2, Play.Slots[0].amount);
        Assert.Equal(Vector3.zero, Inventory.singleton.InventoryPanel.transform.localPosition);
    }

    [Fact]
    public void TheOutputRefillsWhileAnotherBatchIsPossible()
    {
        var play = AtTheTable((1, 5), (1, 5), (1, 5)).Run("drag 0 43", "drag 1 44", "drag 2 46");
        Assert.Equal(24, Output.Items.ID);
        Assert.Equal(10, Output.amount);
        play.Run("drag 47 5");
        Assert.True(Play.Slots[43].Empty);
        Assert.True(Output.Empty);
    }

    [Fact]
    public void AnEmptySlotIsPartOfTheRecipeAndNoMatchShowsNothing()
    {
        // Item 0 in 43 with item 1 in 45 matches nothing, while the same pair in 43 and 44 gives
        // item 2, so the gap is part of the pattern.
        var play = AtTheTable((0, 1), (1, 1)).Run("drag 0 43", "drag 1 45");
        Assert.True(Output.Empty);
        play.Run("drag 45 44");
        Assert.Equal(2, Output.Items.ID);
    }

    [Fact]
    public void TheFirstMatchingRecipeWins()
    {
        // CheckCraftable reports the matching recipe's index through its out parameter, here 2.
        var play = AtTheTable((0, 1), (2, 1)).Run("drag 0 43", "drag 1 46");
        Assert.Equal(1, Output.Items.ID);
        Assert.True(Craft.singleton.CheckCraftable(CraftingTable.Type.CraftingTable, out int index));
        Assert.Equal(2, index);
    }

    [Fact]
    public void APreviewPastTheStackLimitShowsWhatTheThirdOfTheBatchesThatTakingItUsesYields()
    {
        // 30 each of items 22 and 1 allow 30 batches, but the preview shows 30 of item 3. Taking
        // it spends 10 of each, so a batch yields 3, and only a third of the 90 possible comes
        // out.
        var play = AtTheTable((22, 30), (1, 30)).Run("drag 0 43", "drag 1 44");
        Assert.Equal(3, Output.Items.ID);
        Assert.Equal(30, Output.amount);
        play.Run("drag 47 5");
        Assert.Equal(30, Play.Slots[5].amount);
        Assert.Equal(20, Play.Slots[43].amount);
        Assert.Equal(20, Play.Slots[44].amount);
    }

    [Fact]
    public void ADraggedIngredientCountsAsAbsent()
    {
        var play = AtTheTable((0, 1), (1, 1)).Run("drag 0 43", "drag 1 44");
        // A drag that has begun and not ended is enough for the recipe to stop matching.
        Play.Slots[43].Items.OnBeginDrag(new UnityEngine.EventSystems.PointerEventData());
        Assert.True(Output.Empty);
        Assert.False(Craft.singleton.CheckCraftable(CraftingTable.Type.CraftingTable, out _));
    }

    [Fact]
    public void WithTheTableAndTheFurnaceBothInReachTheOneFacedOpens()
    {
        var play = new Play();
        Play.Player.position = new Vector3(0, 0, -2);
        // Only the furnace panel opens, so the station faced decides, not just reach.
        play.Face(new Vector3(-4, 0, -4)).Run("click 1");
        Assert.True(CraftingManager.singleton.BlastFurnacePanel.activeSelf);
        Assert.False(CraftingManager.singleton.CraftingTablePanel.activeSelf);
    }

    static Play AtTheFurnace(params (int id, int amount)[] items)
    {
        var play = new Play();
        for (int i = 0; i < items.Length; i++) play.Put(i, items[i].id, items[i].amount);
        return play.Approach(new Vector3(-4, 0, -4), 2).Run("click 1");
    }

    [Fact]
    public void TheFurnaceSmeltsOneResultEveryFiveSecondsWhileInputsAndFuelLast()
    {
        // The furnace runs even though Time.timeScale is 0. Each result takes one input and one
        // fuel: nothing by 4.8 s, one item 25 by 5.2 s.
        var play = AtTheFurnace((19, 2), (SceneBuilder.Fuel, 5)).Run("drag 0 49", "drag 1 50");
        Assert.True(CraftingManager.singleton.BlastFurnacePanel.activeSelf);
        Assert.Equal(0, Time.timeScale);
        play.Run("wait 4.8");
        Assert.True(Craft.singleton.BFOutputSlot.Empty);
        play.Run("wait 0.4");
        Assert.Equal(25, Craft.singleton.BFOutputSlot.Items.ID);
        Assert.Equal(1, Play.Slots[49].amount);
        Assert.Equal(4, Play.Slots[50].amount);
        play.Run("wait 5");
        Assert.Equal(2, Craft.singleton.BFOutputSlot.amount);
        Assert.True(Play.Slots[49].Empty);
        // With the input used up, a further 5 s adds no output and burns no fuel.
        play.Run("wait 5");
        Assert.Equal(2, Craft.singleton.BFOutputSlot.amount);
        Assert.Equal(3, Play.Slots[50].amount);
    }

    [Fact]
    public void TheFurnaceSmeltsItsOwnInputsWhileTheTableIsOpen()
    {
        var play = AtTheFurnace((0, 2), (1, 2), (SceneBuilder.Fuel, 2), (SceneBuilder.Pistol, 1)).Run("drag 0 48", "drag 1 49", "drag 2 50", "key E");
        // Closing the furnace and using the table does not stop it: after 5.2 s it has made item 2
        // from one each of items 0 and 1.
        play.Approach(new Vector3(4, 0, 0), 2).Run("click 1", "drag 3 43", "wait 5.2");
        Assert.True(CraftingManager.singleton.CraftingTablePanel.activeSelf);
        Assert.Equal(SceneBuilder.Pistol, Play.Slots[43].Items.ID);
        Assert.Equal(1, Play.Slots[48].amount);
        Assert.Equal(2, Craft.singleton.BFOutputSlot.Items.ID);
    }

    [Fact]
    public void FuelAddedWhileItSmeltsStartsNoSecondFire()
    {
        // One more fuel goes in at 2 s. At 5.2 s all 3 fuel remain and nothing is smelted, and a
        // single result is out by 7.2 s.
        var play = AtTheFurnace((0, 5), (1, 5), (SceneBuilder.Fuel, 2), (SceneBuilder.Fuel, 1)).Run("drag 2 50", "drag 0 48", "drag 1 49", "wait 2", "drag 3 50", "wait 3.2");
        Assert.Equal(3, Play.Slots[50].amount);
        Assert.True(Craft.singleton.BFOutputSlot.Empty);
        play.Run("wait 2");
        Assert.Equal(1, Craft.singleton.BFOutputSlot.amount);
    }

    [Fact]
    public void WithoutFuelOrWithTheFuelTakenAwayNothingIsSmelted()
    {
        // Item 1 in slot 50 is not fuel, so nothing smelts. Real fuel put in for 2 s and taken out
        // comes back whole to slot 2, and the inputs stay at 2.
        var play = AtTheFurnace((19, 2), (1, 5), (SceneBuilder.Fuel, 3)).Run("drag 0 48", "drag 1 50", "wait 6");
        Assert.True(Craft.singleton.BFOutputSlot.Empty);
        play.Run("drag 50 1", "drag 2 50", "wait 2", "drag 50 2", "wait 4");
        Assert.Equal(3, Play.Slots[2].amount);
        Assert.True(Craft.singleton.BFOutputSlot.Empty);
        Assert.Equal(2, Play.Slots[48].amount);
    }

    static string Pages(Play play)
    {
        string world = play.Host.World();
        // If the text lacks "recipe book", IndexOf gives -1 and Substring throws, failing the
        // test.
        return world.Substring(world.IndexOf("recipe book"));
    }

    [Fact]
    public void ArrowKeysTurnTheRecipeBookPages()
    {
        var play = new Play().Run("wait 0.3");
        // Each page lists four ingredient slots then the result, "-" for empty. For example, [0 1
        // - - 2] and [0 - - 2 1] match the first and fourth tests.
        Assert.Contains("left page [0 1 - - 2], right page [2 1 - - 0]", Pages(play));
        play.Run("key LeftArrow", "wait 0.3");
        Assert.Contains("left page [0 1 - - 2]", Pages(play));
        play.Run("key RightArrow", "wait 0.3");
        Assert.Contains("left page [2 1 - - 0], right page [0 - - 2 1]", Pages(play));
        for (int i = 0; i < 10; i++) play.Run("key RightArrow", "wait 0.3");
        Assert.Contains("left page [2 20 19 - 14], right page [- - - - -]", Pages(play));
        play.Run("key LeftArrow", "wait 0.3");
        Assert.Contains("left page [4 17 18 - 5], right page [2 20 19 - 14]", Pages(play));
        GameObject book = SceneBuilder.LeftPage[0].parent.gameObject;
        // This turn gets no wait, and the book is switched off and on before the next one, so the
        // last assertion checks the pages after an interrupted turn plus another.
        play.Run("key LeftArrow");
        book.SetActive(false);
        book.SetActive(true);
        play.Run("wait 0.3", "key LeftArrow", "wait 0.3");
        Assert.Contains("left page [9 18 - 17 12], right page [17 18 19 18 4]", Pages(play));
    }
}
