/*
 * Tests the in-app purchase flow against the fake GoogleIAB billing lists and a local
 * VerifyServer. Each test seeds SKU prices or owned purchases, opens the menu to start billing,
 * and then waits with RunUntil for the player's coins, cash or ad-removal flag to change. Success
 * is also checked through the count of logged billing calls.
 */
using System.Linq;
using Prime31;
using Xunit;

public class PurchaseTests : GameTest
{
    /// <summary>
    /// Uses the SKU as the purchase JSON and builds the signature from it, so each fake purchase
    /// differs from the others by SKU.
    /// </summary>
    static GooglePurchase Owned(string sku) { return new GooglePurchase { productId = sku, originalJson = sku, signature = "signature of " + sku }; }

    [Fact]
    public void BillingStartQueriesPricesAndVerifiesOwnedPurchases()
    {
        using var server = new VerifyServer();
        GoogleIAB.skuDetails.Add(new GoogleSkuInfo { productId = InAppHandler.InAppID_Coins1, price = "$0.99" });
        GoogleIAB.ownedPurchases.Add(Owned(InAppHandler.InAppID_AdRemoval));
        OpenMenu();
        Assert.Equal(1, Logged("GoogleIAB.init"));
        Assert.Equal("$0.99", Constants.InApp_PriceList[InAppHandler.InAppID_Coins1]);
        // Waits until the owned ad-removal purchase, found by the startup query, has been verified
        // and applied.
        RunUntil(() => PreferenceManager.AdsRemoved);
    }

    [Fact]
    public void RefusedPurchaseIsACancel()
    {
        OpenMenu();
        bool canceled = false;
        InAppHandler.InAppCanceled += () => canceled = true;
        InAppHandler.Purchase_Cash3();
        Assert.Equal(1, Logged("GoogleIAB.purchaseProduct " + InAppHandler.InAppID_Cash3));
        // Nothing was seeded for this SKU, and the test expects the purchase request to end in the
        // cancel event.
        Assert.True(canceled);
    }

    [Fact]
    public void ItemAlreadyOwnedQueriesAgainAndCredits()
    {
        using var server = new VerifyServer();
        OpenMenu();
        GoogleIAB.ownedPurchases.Add(Owned(InAppHandler.InAppID_Coins3));
        InAppHandler.Purchase_Coins3();
        RunUntil(() => PreferenceManager.getPlayerCoins() == 80);
        // The owned list is empty once the credited purchase has been consumed.
        Assert.Empty(GoogleIAB.ownedPurchases);
    }

    [Fact]
    public void EachPackCreditedOnceAndConsumed()
    {
        using var server = new VerifyServer();
        OpenMenu();
        // Builds the fourteen SKUs "sb0001" to "sb0014", for example i = 1 gives "sb0001".
        string[] packs = Enumerable.Range(1, 14).Select(i => "sb" + i.ToString("0000")).ToArray();
        foreach (string sku in packs)
            Complete(sku);
        // Expected totals are the sums of seven coin packs (1960) and seven cash packs (490000).
        int coins = 15 + 30 + 80 + 165 + 250 + 520 + 900, cash = 3750 + 7500 + 20000 + 41250 + 62500 + 130000 + 225000;
        RunUntil(() => PreferenceManager.getPlayerCoins() == coins && PreferenceManager.getPlayerCash() == cash);
        // Runs the engine further and then checks the coins again, so a pack credited twice would
        // change the total.
        UnityEngine.Engine.Run(1);
        Assert.Equal(coins, PreferenceManager.getPlayerCoins());
        Assert.Equal(14, Logged("consumePurchaseSucceededEvent"));
    }

    [Fact]
    public void FailedVerificationOrNetworkErrorCreditsNothing()
    {
        // Not declared with using, so it can be disposed partway through the test: the first
        // purchase gets a Failed reply and the second finds no server.
        var server = new VerifyServer(ServerConstants.ResponceStatusCodes.Failed);
        OpenMenu();
        Complete(InAppHandler.InAppID_Coins1);
        RunUntil(() => Logged("Verification Failed") == 1);
        server.Dispose();
        Complete(InAppHandler.InAppID_Cash1);
        RunUntil(() => Logged("Verification Failed") == 2);
        Assert.Equal(0, PreferenceManager.getPlayerCoins());
        Assert.Equal(0, PreferenceManager.getPlayerCash());
        Assert.Equal(0, Logged("consumePurchaseSucceededEvent"));
    }

    [Fact]
    public void RestorePurchasesQueriesAgainAndCredits()
    {
        using var server = new VerifyServer();
        GoogleIAB.skuDetails.Add(new GoogleSkuInfo { productId = InAppHandler.InAppID_Cash2, price = "$1.99" });
        OpenMenu();
        GoogleIAB.ownedPurchases.Add(Owned(InAppHandler.InAppID_Cash2));
        InAppHandler.RestorePurchases();
        RunUntil(() => PreferenceManager.getPlayerCash() == 7500);
        // The displayed cash text must match the new balance.
        Assert.Equal("7500", Text("cashCurrency"));
    }
}
