/*
 * Tests opening the vendor with click 1 and trading with "trade N", where N is the row index.
 * Balance, a private short, and the money text colour are read through Play.Field. The starting
 * balance is 100: the health kit row costs 20 and leaves 80, the pistol row costs 60 and leaves
 * 40, and selling one item 1 adds 15.
 */
using UnityEngine;
using Xunit;

/// <summary>Job 11: vendors, trade and money.</summary>
public class TradeTests
{
    static short Balance => Play.Field<short>(MoneyManager.singleton, "Balance");
    static Color MoneyColor => Play.Field<TMPro.TextMeshProUGUI>(MoneyManager.singleton, "text").color;

    [Fact]
    public void FacingTheVendorOpensTheTradesAndBuyingTakesMoneyForTheItem()
    {
        // The vendor pauses the game and lists six rows. Scrolling by -1 moves the private Mask to
        // y 54.
        var play = new Play().Run("click 1");
        Assert.True(VendorManager.singleton.opened);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(6, VendorManager.singleton.allTransaction.Count);
        Assert.Contains("health kit for 20", play.Host.Screen());
        play.Run("scroll -1");
        Assert.Equal(54, Play.Field<RectTransform>(VendorManager.singleton, "Mask").localPosition.y);
        play.Run("trade 3");
        Assert.Equal(80, Balance);
        Assert.Equal(SceneBuilder.HealKit, Play.Slots[0].Items.ID);
        Assert.Contains("HUD/Money: 80", play.Host.Screen());
        // E closes the vendor, resumes time and clears both the list and the Transaction objects.
        play.Run("key E", "wait 0.1");
        Assert.False(VendorManager.singleton.opened);
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(VendorManager.singleton.allTransaction);
        Assert.Empty(Object.FindObjectsOfType<Transaction>());
    }

    [Fact]
    public void TooLittleMoneyOrAFullInventoryChangesNothing()
    {
        // The first trade of row 0 buys the pistol for 60. The second finds only 40 left and
        // changes nothing.
        var play = new Play().Run("click 1", "trade 0", "trade 0");
        Assert.Equal(40, Balance);
        Assert.Equal(SceneBuilder.Pistol, Play.Slots[0].Items.ID);
        Assert.True(Play.Slots[1].Empty);
        // Slots 1 to 15 get 64 each of item 2 and slot 0 one more, so the inventory has no room
        // for the kit and row 3 takes no money.
        for (int i = 1; i < 16; i++) play.Put(i, 2, 64);
        play.Put(0, 2, 1);
        play.Run("trade 3");
        Assert.Equal(40, Balance);
    }

    [Fact]
    public void ItemTradesTakeTheCostItemsOnlyWhenThePlayerHasThem()
    {
        // Row 1 needs two of item 0 and gives item 3. With one item 0 nothing changes, and once
        // slot 21 adds the second, both are taken.
        var play = new Play().Put(20, 0, 1).Put(0, 1, 2).Run("click 1", "trade 1");
        Assert.Equal(1, Play.Slots[20].amount);
        Assert.True(Play.Slots[1].Empty);
        play.Put(21, 0, 1).Run("trade 1");
        Assert.True(Play.Slots[20].Empty);
        Assert.True(Play.Slots[21].Empty);
        Assert.Equal(3, Play.Slots[1].Items.ID);
        // Row 2 sells one item 1 from slot 0, so 2 becomes 1 and the balance becomes 115.
        play.Run("trade 2");
        Assert.Equal(115, Balance);
        Assert.Equal(1, Play.Slots[0].amount);
    }

    [Fact]
    public void ARowGivingAnItemAndMoneyTakesItsCostItemsOnce()
    {
        var play = new Play().Put(0, 0, 4);
        // Giving row 1 five money as well must still take two of item 0 only once, so 4 becomes 2
        // and 100 becomes 105.
        Object.FindObjectOfType<Vendor>().moneyProducts[1] = 5;
        play.Run("click 1", "trade 1");
        Assert.Equal(2, Play.Slots[0].amount);
        Assert.Equal(3, Play.Slots[1].Items.ID);
        Assert.Equal(105, Balance);
    }

    [Fact]
    public void TheBalanceFlashesRedOnSpendingGreenOnIncomeAndTurnsBackWhilePaused()
    {
        // Spending turns the text red, and it turns white again within 1.1 s even though the open
        // vendor has stopped time.
        var play = new Play().Put(0, 1, 1).Run("click 1", "trade 3");
        Assert.Equal(Color.red, MoneyColor);
        play.Run("wait 1.1");
        Assert.Equal(Color.white, MoneyColor);
        play.Run("trade 2");
        Assert.Equal(Color.green, MoneyColor);
        // 100 - 20 + 15 leaves 95, so pulling 200 fails and leaves the balance as it was.
        Assert.False(MoneyManager.singleton.Pull(200));
        Assert.Equal(95, Balance);
    }
}
