/*
 * Drives the main menu scene. Each test sets saved progress through PreferenceManager, opens the
 * menu, sends handler names with Tap, and runs Engine time so panel moves finish before it checks
 * text, panel positions, energy, coins and logged calls. The tests pin down the menu's flows:
 * first Play into mission 1 and later into the level screen, the store, energy refill, in-app
 * screens, the order the back button follows, level-up with Rate Us, and purchases verified
 * through VerifyServer.
 */
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MenuShowsSavedProgressAndEnergy()
    {
        PreferenceManager.incrementPlayerCoins(25);
        PreferenceManager.setPlayerCash(300);
        PreferenceManager.setXP(130);
        OpenMenu();
        // A fresh install is expected to have level 1 unlocked and item 1 bought and equipped.
        Assert.True(PreferenceManager.isLevelUnlocked(1));
        Assert.True(PreferenceManager.isItemBought(1));
        Assert.Equal(1, PreferenceManager.getItemEquipped());
        Assert.Equal("25", Text("coinCurrency"));
        Assert.Equal("300", Text("cashCurrency"));
        // 130 XP is expected to read as level 2 with the bar at 0.3 of its length.
        Assert.Equal("2", Text("levelNumber"));
        Assert.Equal(0.3f, GameObject.Find("levelBar").transform.localScale.x, 3);
        Assert.Equal("10/10", Text("energyText"));
        Assert.Equal(1, Logged("GoogleIAB.init"));
        Assert.Equal(1, Logged("Upsight content request: main_menu"));
        // The trailing newline makes the match exact, so a longer event name starting with
        // MainMenuScreen is not counted.
        Assert.Equal(1, Logged("GA design event: MainMenuScreen\n"));
        EnergyManager.UseEnergy();
        // Ten seconds give the energy text time to refresh from 10/10 to 9/10.
        Engine.Run(10);
        Assert.Equal("9/10", Text("energyText"));
    }

    [Fact]
    public void PlayFirstLaunchThenLevelScreen()
    {
        PreferenceManager.setLevelUnlocked(2);
        OpenMenu();
        // Without the first-launch mark, Play goes straight to mission 1 and spends one of the ten
        // energy. The following Play opens the level screen instead.
        Tap("MainMenu", "OnPlayButtonPressed");
        Engine.Run(3);
        Assert.Equal("Mission 1: Clear the lobby guard.", Text("missionDetail"));
        Assert.Equal(9, EnergyManager.EnergyValue);
        Tap("HUD", "OnMenuPressed");
        Engine.Run(0.1f);
        Tap("MainMenu", "OnPlayButtonPressed");
        Engine.Run(1);
        Assert.True(Shown("LevelsMain"));
        Assert.Equal("2", Text("Level2"));
        Assert.Equal("LOCKED", Text("Level3"));
        Assert.Null(GameObject.Find("HUD"));
    }

    [Fact]
    public void PickLevelAndStartIt()
    {
        // Marking the first launch as done makes the first Play open the level screen.
        PreferenceManager.setFirstLaunch();
        PreferenceManager.setLevelUnlocked(3);
        OpenMenu();
        Tap("MainMenu", "OnPlayButtonPressed");
        Engine.Run(1);
        // Level 4 lies past the three unlocked levels, so choosing it is expected to cost no
        // energy, while level 3 then takes one.
        Tap("Levels", "onLevelSelected", 4);
        Assert.Equal(10, EnergyManager.EnergyValue);
        Tap("Levels", "onLevelSelected", 3);
        Assert.Equal(9, EnergyManager.EnergyValue);
        // After 2.2 s the level screen is gone and the player is placed with the fade overlay
        // opaque, but the HUD appears only a second later.
        Engine.Run(2.2f);
        Assert.False(Shown("LevelsMain"));
        Assert.Equal(new Vector3(0, 0, 5), GameObject.Find("Player").transform.localPosition);
        Assert.Equal(1, Find<CameraFade>("fadeOverlay").overlayColor.a);
        Assert.Null(GameObject.Find("HUD"));
        Engine.Run(1);
        Assert.Equal("Mission 3: Get past the angry guard.", Text("missionDetail"));
    }

    [Fact]
    public void WithoutEnergyTheEnergyPanelOpens()
    {
        OpenMenu();
        // Ten uses empty the full ten energy, so Play opens the energy panel instead of a mission.
        for (int i = 0; i < 10; i++)
            EnergyManager.UseEnergy();
        Tap("MainMenu", "OnPlayButtonPressed");
        Engine.Run(3);
        Assert.True(Shown("Energy"));
        Assert.Null(GameObject.Find("HUD"));
    }

    [Fact]
    public void Store()
    {
        PreferenceManager.setitemBought(3);
        PreferenceManager.setItemEquipped(3);
        OpenMenu();
        Tap("MainMenu", "onStorePressed");
        Engine.Run(1.2f);
        // With item 3 equipped, the store scroll is expected at 0.2.
        Assert.Equal(0.2f, Find<tk2dUIScrollableArea>("StoreScroll").Value, 3);
        Assert.Equal("BOUGHT", Text("Item1"));
        Assert.Equal("BUY", Text("Item2"));
        Assert.Equal("EQUIPPED", Text("Item3"));
        Assert.Equal(0, GameObject.Find("StoreScreen").transform.rotation.eulerAngles.z);
        Assert.True(Shown("BackButton"));
        Tap("MainMenu", "OnBackButtonPressed");
        // Back sets the player's Attacking flag at once and clears it within 1.2 s while the store
        // turns away.
        Assert.True(Find<Animator>("Player").GetBool("Attacking"));
        Engine.Run(1.2f);
        Assert.False(Find<Animator>("Player").GetBool("Attacking"));
        Assert.Equal(-180, GameObject.Find("StoreScreen").transform.rotation.eulerAngles.z);
        Assert.NotNull(GameObject.Find("PlayButton"));
    }

    [Fact]
    public void BackClosesOverlaysThenViewsThenQuits()
    {
        PreferenceManager.setFirstLaunch();
        MainMenu menu = OpenMenu();
        // Two overlays are opened here. Each back closes the newest one first, then each view
        // returns to START, and only a back at START quits.
        Tap("MainMenu", "OnAdCoinsPressed");
        Tap("MainMenu", "OnEnergyPressed");
        Engine.Run(1);
        Tap("MainMenu", "OnBackButtonPressed");
        Engine.Run(1);
        Assert.False(Shown("IAPScreen"));
        Assert.True(Shown("Energy"));
        Tap("MainMenu", "OnBackButtonPressed");
        Engine.Run(1);
        Assert.False(Shown("Energy"));
        foreach (string view in new[] { "onStorePressed", "OnPlayButtonPressed" })
        {
            Tap("MainMenu", view);
            Tap("MainMenu", "OnBackButtonPressed");
            Assert.Equal(MainMenu.View.START, menu.currentView);
        }
        Assert.False(Engine.HasQuit);
        Tap("MainMenu", "OnBackButtonPressed");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void EnergyRefill()
    {
        PreferenceManager.incrementPlayerCoins(15);
        OpenMenu();
        Tap("MainMenu", "OnEnergyPressed");
        Engine.Run(1);
        Assert.True(Shown("Energy"));
        Assert.Null(GameObject.Find("energyFillButton"));
        Assert.Equal("YOUR ENERGY IS CURRENTLY FULL", Text("energyFillText"));
        EnergyManager.UseEnergy();
        Tap("MainMenu", "OnEnergyPressed");
        Assert.NotNull(GameObject.Find("energyFillButton"));
        // A refill of one missing energy costs 10 of the 15 coins, leaving 5, and closes the
        // panel.
        Tap("MainMenu", "OnEnergyRefillPressed");
        Engine.Run(1);
        Assert.Equal(10, EnergyManager.EnergyValue);
        Assert.Equal("5", Text("coinCurrency"));
        Assert.True(Find<AudioSource>("energyRefillSound").isPlaying);
        Assert.False(Shown("Energy"));
        Tap("MainMenu", "OnEnergyPressed");
        Tap("MainMenu", "OnEnergyRefillCanceled");
        Engine.Run(1);
        Assert.False(Shown("Energy"));
    }

    [Fact]
    public void EnergyRefillWithoutCoinsOpensInAppPanelAndFullEnergyCostsNothing()
    {
        PreferenceManager.setPlayerCash(500);
        OpenMenu();
        EnergyManager.UseEnergy();
        Tap("MainMenu", "OnEnergyPressed");
        // Cash cannot pay for a refill. With no coins, energy stays at 9 and the in-app panel
        // replaces the energy panel.
        Tap("MainMenu", "OnEnergyRefillPressed");
        Engine.Run(1);
        Assert.Equal(9, EnergyManager.EnergyValue);
        Assert.True(Shown("inAppPanel"));
        Assert.False(Shown("Energy"));

        PreferenceManager.incrementPlayerCoins(10);
        EnergyManager.FillEnergy();
        // With energy already full, a refill leaves the 10 coins untouched.
        Tap("MainMenu", "OnEnergyRefillPressed");
        Assert.Equal(10, PreferenceManager.getPlayerCoins());
    }

    [Fact]
    public void IAPScreenForCoinsOrCash()
    {
        OpenMenu();
        Tap("MainMenu", "OnAdCoinsPressed");
        Engine.Run(1);
        Assert.True(Shown("IAPScreen"));
        Assert.NotNull(GameObject.Find("coinPacks"));
        Assert.Equal(1, Logged("Upsight content request: iap_open"));
        // The cash button swaps the coin packs for cash packs within the same screen.
        Tap("MainMenu", "OnAdCashPressed");
        Engine.Run(1);
        Assert.NotNull(GameObject.Find("cashPacks"));
        Assert.Null(GameObject.Find("coinPacks"));
        Tap("MainMenu", "OnBackButtonPressed");
        Engine.Run(1);
        Assert.False(Shown("IAPScreen"));
    }

    [Fact]
    public void MoreGames()
    {
        OpenMenu();
        Tap("MainMenu", "OnMoreGamePressed");
        Assert.Equal(1, Logged("Upsight content request: more_games"));
    }

    [Fact]
    public void LevelUpOffersRateUsAtLevelTwo()
    {
        PreferenceManager.setXP(150);
        OpenMenu();
        Tap("MainMenu", "ShowLevelUpScreen", 2);
        Engine.Run(1);
        Assert.True(Shown("LevelUp"));
        Assert.Equal("2", Text("levelUpScreenVal"));
        Tap("MainMenu", "OnLevelUpContinuePressed");
        Engine.Run(1.5f);
        // At level 2, continue leads to Rate Us. After RateUsYES, the same continue no longer
        // shows it.
        Assert.True(Shown("RateUs"));
        Tap("MainMenu", "RateUsLATER");
        Engine.Run(1);
        Assert.False(Shown("RateUs"));
        Tap("MainMenu", "RateUsYES");
        Assert.Equal(1, Logged("OpenURL"));
        Tap("MainMenu", "OnLevelUpContinuePressed");
        Engine.Run(1.5f);
        Assert.False(Shown("RateUs"));
    }

    [Fact]
    public void PurchasesReachTheMenu()
    {
        // The server answers every verification with Success. Each RunUntil waits for one answer
        // to reach the menu: 30 coins, then 3750 cash, then ads removed, which is expected to hide
        // the banner loaded earlier.
        using var server = new VerifyServer();
        OpenMenu();
        AdManager.loadBanner();
        Complete(InAppHandler.InAppID_Coins2);
        RunUntil(() => Text("coinCurrency") == "30");
        Complete(InAppHandler.InAppID_Cash1);
        RunUntil(() => Text("cashCurrency") == "3750");
        Complete(InAppHandler.InAppID_AdRemoval);
        RunUntil(() => PreferenceManager.AdsRemoved);
        Assert.Equal(1, Logged("AdMob banner hidden"));
    }
}
