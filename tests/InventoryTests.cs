/*
 * Tests the inventory, pick-ups, hotbar hand selection, health items and loot containers through
 * the Play driver. Each test starts a fresh Play and moves the player or fills slots. It then
 * sends scripted commands and asserts on slots, panels, Time.timeScale, player hp and the
 * ContainerSpawner's entries. Slots 0-15 act as the inventory and 20-23 as the hotbar, with
 * Alpha1-Alpha3 picking slots 20-22.
 */
using UnityEngine;
using Xunit;

/// <summary>Jobs 4-7: inventory, pick-ups, hotbar, health items, loot containers.</summary>
public class InventoryTests
{
    [Fact]
    public void EOpensTheInventoryWithTimeStoppedAndWalkingOntoAnItemPutsItIntoTheHotbarFirst()
    {
        // The 5 of item 0 land in slot 20, in the hotbar, even though inventory slot 0 is empty.
        var play = new Play().Approach(new Vector3(-2, 0, 2), 0.3f).Run("wait 0.5");
        Assert.Equal(0, Play.Slots[20].Items.ID);
        Assert.Equal(5, Play.Slots[20].amount);
        play.Run("key E");
        Assert.True(Inventory.singleton.opened);
        Assert.Equal(0, Time.timeScale);
        Assert.True(Inventory.singleton.InventoryPanel.activeSelf);
        Assert.Contains("panels: HUD, Inventory", play.Host.Screen());
        play.Run("key E");
        Assert.False(Inventory.singleton.InventoryPanel.activeSelf);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void APickedUpGunKeepsItsRoundsAndADroppedOneToo()
    {
        var play = new Play();
        Play.Player.position = new Vector3(3.2f, 0, 1.2f);
        play.Run("wait 0.5", "key Alpha1");
        // The pistol's 5 rounds show on both the slot's item and the hand weapon, and are still 5
        // after being dropped and picked up again.
        Assert.Equal(5, Play.Slots[20].Items.GetComponent<ItemWeapon>().BultsLeft);
        Assert.Equal(5, HotBar.singleton.HandObjects[0].GetComponent<ShootWeapon>().bultsLeft);
        play.Run("key E", "drag 20 out", "key E", "wait 1");
        PickableObj dropped = System.Array.Find(Object.FindObjectsOfType<PickableObj>(), p => p.ItemID == SceneBuilder.Pistol);
        play.Approach(dropped.transform.position, 0.2f).Run("wait 0.5", "key Alpha1");
        Assert.Equal(5, HotBar.singleton.HandObjects[0].GetComponent<ShootWeapon>().bultsLeft);
    }

    [Fact]
    public void StacksFillUpToTheirLimitThenTheNextSlot()
    {
        new Play();
        Play.Slots[20].AddItem(Play.ItemOf(0), 60);
        // The limit is 64, so 4 more fit on slot 20's 60 but 10 do not. The whole 10 then go to
        // slot 0 and are not split.
        Assert.True(Inventory.singleton.CanAddToHotbar(Play.ItemOf(0), 4, out Slot same));
        Assert.Same(Play.Slots[20], same);
        Assert.True(Inventory.singleton.AddItem(Play.ItemOf(0), 10));
        Assert.Equal(60, Play.Slots[20].amount);
        Assert.Equal(10, Play.Slots[0].amount);
        Assert.Equal("10", Play.Slots[0].Items.amountText.text);
        // A slot refuses a different item, and refuses 55 of its own because 10 + 55 passes 64.
        Assert.False(Play.Slots[0].AddItem(Play.ItemOf(1), 1));
        Assert.False(Play.Slots[0].AddItem(Play.ItemOf(0), 55));
    }

    [Fact]
    public void DraggingMovesStacksAndSwapsItems()
    {
        var play = new Play().Put(0, 0, 60).Put(1, 0, 10).Put(2, 1, 5).Run("key E", "drag 1 0");
        // Dragging 10 onto 60 of the same item tops the target up to 64 and leaves 6.
        Assert.Equal(64, Play.Slots[0].amount);
        Assert.Equal(6, Play.Slots[1].amount);
        play.Run("drag 2 5");
        Assert.True(Play.Slots[2].Empty);
        Assert.Equal(1, Play.Slots[5].Items.ID);
        // Different items swap, and the moved item's attachedIndex follows it to slot 5.
        play.Run("drag 5 1");
        Assert.Equal(1, Play.Slots[1].Items.ID);
        Assert.Equal(5, Play.Slots[1].amount);
        Assert.Equal(0, Play.Slots[5].Items.ID);
        Assert.Equal(6, Play.Slots[5].amount);
        Assert.Equal(5, Play.Slots[5].Items.attachedIndex);
    }

    [Fact]
    public void AStackDraggedOutFallsInFrontAndIsPushedWhenTheInventoryCloses()
    {
        var play = new Play().Put(3, 1, 4).Run("key E", "drag 3 out");
        Assert.True(Play.Slots[3].Empty);
        // The dropped stack is marked JustDropped until the inventory closes and a second passes,
        // by which time it has moved over 0.2 along +z.
        PickableObj dropped = System.Array.Find(Object.FindObjectsOfType<PickableObj>(), p => p.JustDropped);
        Assert.Equal(1, dropped.ItemID);
        Assert.Equal(4, dropped.Amount);
        Vector3 before = dropped.transform.position;
        play.Run("key E", "wait 1");
        Assert.False(dropped.JustDropped);
        Assert.True(dropped.transform.position.z > before.z + 0.2f);
        play.Approach(dropped.transform.position, 0.2f).Run("wait 0.5");
        Assert.Equal(4, Play.Slots[20].amount);
    }

    [Fact]
    public void AnItemThatDoesNotFitStaysLying()
    {
        var play = new Play();
        for (int i = 0; i < 16; i++) play.Put(i, 2, 64);
        for (int i = 20; i < 24; i++) play.Put(i, 2, 64);
        // With slots 0-15 and 20-23 full of item 2, the picked-up stack stays lying as one stack
        // of 5.
        play.Approach(new Vector3(-2, 0, 2), 0.3f).Run("wait 0.5");
        Assert.Contains(Object.FindObjectsOfType<PickableObj>(), p => p.ItemID == 0 && p.Amount == 5);
    }

    [Fact]
    public void EDoesNothingWhilePausedAndTheInventoryDoesNotOpenAtZeroHp()
    {
        var play = new Play().Run("key Escape", "key E");
        Assert.False(Inventory.singleton.opened);
        play.Run("key Escape");
        // 100 damage is enough for E to stop showing the panel.
        PlayerHealth.singleton.GetDamage(100, PlayerHealth.DamageType.Damage);
        play.Run("key E");
        Assert.False(Inventory.singleton.InventoryPanel.activeSelf);
    }

    [Fact]
    public void NumberKeysChooseTheObjectInHand()
    {
        var play = new Play().Put(21, SceneBuilder.Pistol, 1).Put(22, SceneBuilder.Knife, 1).Run("key Alpha2");
        // HandObjects is not indexed by slot: the pistol is at 0 and the knife at 2. Alpha1 on the
        // empty slot 20 clears the active item and hides every hand.
        GameObject pistol = HotBar.singleton.HandObjects[0].gameObject, knife = HotBar.singleton.HandObjects[2].gameObject;
        Assert.True(pistol.activeSelf);
        Assert.Same(Play.Slots[21].Items, HotBar.singleton.activeItem);
        play.Run("key Alpha3");
        Assert.False(pistol.activeSelf);
        Assert.True(knife.activeSelf);
        play.Run("key Alpha1");
        Assert.Null(HotBar.singleton.activeItem);
        Assert.DoesNotContain(HotBar.singleton.HandObjects, h => h.gameObject.activeSelf);
    }

    [Fact]
    public void AHealthKitHealsAndTheHandEmptiesAfterTheLastOne()
    {
        var play = new Play().Put(20, SceneBuilder.HealKit, 2).Run("turn 180 0", "key Alpha1");
        PlayerHealth.singleton.GetDamage(60, PlayerHealth.DamageType.Damage);
        // Each kit raises hp by 25, to 65 and then 90, and uses one from the stack. After the
        // last, hand 4 is hidden.
        play.Run("click 1");
        Assert.Equal(65, PlayerHealth.singleton.hp);
        Assert.Equal(1, Play.Slots[20].amount);
        play.Run("click 1");
        Assert.Equal(90, PlayerHealth.singleton.hp);
        Assert.True(Play.Slots[20].Empty);
        Assert.False(HotBar.singleton.HandObjects[4].gameObject.activeSelf);
    }

    [Fact]
    public void ARegenerationKitHealsInTicks()
    {
        var play = new Play().Put(20, SceneBuilder.RegenKit, 1).Run("turn 180 0", "key Alpha1");
        PlayerHealth.singleton.GetDamage(60, PlayerHealth.DamageType.Damage);
        play.Run("click 1");
        Assert.True(SceneBuilder.Canvas.transform.Find("HUD").Find("Regenerating").gameObject.activeSelf);
        play.Run("wait 3");
        Assert.InRange(PlayerHealth.singleton.hp, 46, 49);
    }

    [Fact]
    public void AContainerAppearsOpensBesideTheInventoryAndBreaksWhenEmptied()
    {
        var play = new Play().Run("wait 6.1");
        GameObject box = ContainerSpawner.singleton.containers[0];
        Assert.NotNull(box);
        Container container = box.GetComponent<Container>();
        // The first container appears by 6.1 s, between 1.5 and 7.1 from the player.
        float distance = (box.transform.position - Play.Player.position).magnitude;
        Assert.InRange(distance, 1.5f, 7.1f);
        play.Approach(box.transform.position, 2).Run("click 1");
        Assert.True(ContainerManager.singleton.opened);
        Assert.Equal(0, Time.timeScale);
        int filled = 0;
        // Container slot i shows as child i of ContainerSlots. Each non-empty one is dragged into
        // inventory slots from 0 upward and then reads 0.
        for (int i = 0; i < 16; i++)
        {
            if (container.amounts[i] == 0) continue;
            Slot slot = Inventory.singleton.ContainerSlots.GetChild(i).GetComponent<Slot>();
            Assert.Equal(container.amounts[i], slot.amount);
            play.Run($"drag {slot.index} {filled++}");
            Assert.Equal(0, container.amounts[i]);
        }
        Assert.True(filled > 0);
        play.Run("key E");
        Assert.False(ContainerManager.singleton.opened);
        Assert.Equal(1, Time.timeScale);
        // box was non-null, so this can only hold through Unity's Object equality, which counts a
        // destroyed object as null. Closing an emptied container destroys it and clears its entry.
        Assert.True(box == null);
        Assert.Null(ContainerSpawner.singleton.containers[0]);
    }

    [Fact]
    public void WithEveryContainerSlotTakenTheSpawnerWaitsOnAndFillsAFreedOne()
    {
        var play = new Play().Run("wait 30.1");
        Assert.DoesNotContain(ContainerSpawner.singleton.containers, c => c == null);
        Container container = ContainerSpawner.singleton.containers[0].GetComponent<Container>();
        for (int i = 0; i < 16; i++) container.Remove(i);
        Play.Player.position = new Vector3(0, 6.4f, -30);
        play.Run("click 1");
        // Emptying a container and right-clicking from (0, 6.4, -30) frees entry 0, which is
        // refilled within 6.1 s.
        Assert.Null(ContainerSpawner.singleton.containers[0]);
        play.Run("wait 6.1");
        Assert.NotNull(ContainerSpawner.singleton.containers[0]);
    }

    [Fact]
    public void ContainersKeepSpawningAtTheSurfacesEdge()
    {
        var play = new Play();
        Play.Player.position = new Vector3(0, 6.4f, -99.5f);
        play.Run("wait 24.1");
        // At z -99.5 the spawner still fills every entry by 24.1 s with no errors recorded.
        Assert.Empty(play.Host.Errors);
        Assert.DoesNotContain(ContainerSpawner.singleton.containers, c => c == null);
    }

    [Fact]
    public void AnEmptyContainerFarAwayBreaksOnARightClick()
    {
        var play = new Play().Run("wait 6.1");
        Container container = ContainerSpawner.singleton.containers[0].GetComponent<Container>();
        Play.Player.position = new Vector3(0, 6.4f, -30);
        play.Run("click 1");
        // From this far away a right click leaves a container with items standing. Once all 16
        // slots are removed, the same click destroys it.
        Assert.True(container != null);
        for (int i = 0; i < 16; i++) container.Remove(i);
        play.Run("click 1");
        Assert.True(container == null);
        Assert.Null(ContainerSpawner.singleton.containers[0]);
    }
}
