/*
 * Drives the mission scene through StartMission, which loads the selected level without spending
 * energy. It then checks what the level spawns and how the HUD behaves: the one-minute timer
 * started by the mission screen's continue, pickups, player hits, game over, level complete,
 * pause, and the next, retry and menu buttons. HUD handlers are called with Tap or directly on the
 * HudScript. Engine.Run moves time forward so timers and panel moves can finish.
 */
using UnityEngine;
using Xunit;

public class MissionTests : GameTest
{
    [Fact]
    public void MissionSpawnsTheLevelsEnemiesAndPlayer()
    {
        // A play count of 1 makes the mission start request a MoPub interstitial, logged once.
        PreferenceManager.NumberOfTimesGameIsPlayed = 1;
        StartMission(6);
        Assert.Equal("Mission 6: Two guards, one angry.", Text("missionDetail"));
        GameObject[] enemies = GameObject.FindGameObjectsWithTag(Constants.TANK3D_TAG_ENEMY);
        Assert.Equal(2, enemies.Length);
        // Level 6 spawns two guards. The first stands at (-6,0,10) with 110 health, drops 20 time
        // and is angry. The second is turned 180 degrees, is not angry, and its attack hits for
        // 11.
        Assert.Equal(new Vector3(-6, 0, 10), enemies[0].transform.position);
        Assert.Equal(180, enemies[1].transform.rotation.eulerAngles.y);
        HealthController health = enemies[0].GetComponent<HealthController>();
        Assert.Equal(110, health.health);
        Assert.Equal(HealthController.DropType.TIME, health.dropType);
        Assert.Equal(20, health.dropValue);
        Assert.Equal(11, enemies[1].GetComponent<AttackAnimationEventReciever>().weapon.hitDamage);
        // The second enemy's weapon must be its own object, not the first enemy's Weapon.
        Assert.NotSame(enemies[0].GetComponent<Weapon>(), enemies[1].GetComponent<AttackAnimationEventReciever>().weapon);
        Assert.True(enemies[0].GetComponent<Animator>().GetBool("IsAngry"));
        Assert.False(enemies[1].GetComponent<Animator>().GetBool("IsAngry"));
        GameObject player = GameObject.Find("Player");
        Assert.Equal(new Vector3(-1, 0, -5), player.transform.position);
        Assert.True(player.GetComponent<NavMeshAgent>().enabled);
        Assert.Equal(1, Logged("MoPub interstitial requested"));
        Assert.Equal(1, Logged("GA design event: Mission6:Start"));
        // Mission cash starts at 0, and the mission screen slides in after one second.
        Assert.Equal("0", Text("txtCash"));
        Engine.Run(1);
        Assert.True(Shown("MissionScreen"));
    }

    [Fact]
    public void ContinueRunsTheCountdownToGameOver()
    {
        HudScript hud = StartMission(1);
        Tap("HUD", "onMissionContinuePressed");
        Assert.Equal("01:00", Text("timerText"));
        Engine.Run(30.5f);
        // With 29.5 of the 60 seconds left, the text reads 00:30 and the timer sprite is clipped
        // to half.
        Assert.Equal("00:30", Text("timerText"));
        Assert.Equal(0.5f, Find<tk2dClippedSprite>("TimerSprite").ClipRect.width, 1);
        Assert.False(hud.getLevelOver());
        // 61.5 s in total pass the full minute, which ends the level and plays the lose sound.
        Engine.Run(31);
        Assert.True(hud.getLevelOver());
        Assert.True(Find<AudioSource>("playerLoose").isPlaying);
    }

    [Fact]
    public void Pickups()
    {
        StartMission(1);
        Tap("HUD", "onMissionContinuePressed");
        Tap("HUD", "onCashPicked", 40);
        Assert.Equal("40", Text("txtCash"));

        HealthController player = Find<HealthController>("Player");
        player.health = 70;
        Tap("HUD", "onHealthPicked", 50);
        // 70 plus 50 is capped at 100.
        Assert.Equal(100, player.health);
        Assert.Equal(0, Find<tk2dUIProgressBar>("healthBar").Value);

        // 30 s left, 30 more: the bar's half drains over the minute that remains.
        Engine.Run(30);
        Tap("HUD", "onTimePicked", 30);
        // 30 s left plus 30 picked up, less 45 run, leaves 15 s.
        Engine.Run(45);
        Assert.Equal("00:15", Text("timerText"));
        Assert.InRange(Find<tk2dClippedSprite>("TimerSprite").ClipRect.width, 0.1f, 0.15f);
        Engine.Run(15);
        Assert.Equal("00:00", Text("timerText"));
        Assert.True(Find<tk2dClippedSprite>("TimerSprite").ClipRect.width <= 0);
    }

    [Fact]
    public void PlayerHit()
    {
        HudScript hud = StartMission(1);
        Tap("HUD", "onMissionContinuePressed");
        hud.onPlayerHit(25, 100);
        // A hit given 25 and 100 is expected to set the bar to 0.75 without ending the level. The
        // call with 0 then ends it and sets Constants.isGameOver.
        Assert.Equal(0.75f, Find<tk2dUIProgressBar>("healthBar").Value);
        Assert.False(hud.getLevelOver());
        hud.onPlayerHit(0, 100);
        Assert.True(hud.getLevelOver());
        Assert.True(Constants.isGameOver);
        Engine.Run(80);
        // After 80 more seconds, exactly one Fail is logged.
        Assert.Equal(1, Logged("Fail"));
    }

    [Fact]
    public void GameOver()
    {
        HudScript hud = StartMission(6);
        Tap("HUD", "onMissionContinuePressed");
        Engine.Run(0.1f);
        GameObject enemy = GameObject.FindGameObjectWithTag(Constants.TANK3D_TAG_ENEMY);
        enemy.transform.position = new Vector3(3, 0, 3);
        enemy.GetComponent<Animator>().SetBool("Attacking", true);
        // gameOver hands the enemy to the HUD, puts it back at its spawn point, stops its attack,
        // slows time to 0.1 and starts the camera effect. The fail panel waits until time is back
        // to 1.
        hud.gameOver();
        Assert.True(enemy.GetComponent<AIController>().hudOverride);
        Assert.Equal(new Vector3(-6, 0, 10), enemy.transform.position);
        Assert.False(enemy.GetComponent<Animator>().GetBool("Attacking"));
        Assert.Equal(0.1f, Time.timeScale);
        Assert.NotNull(GameObject.Find("cameraEffect"));
        Assert.Null(GameObject.Find("levelFailComplete"));
        Engine.Run(9);
        Assert.Equal(1, Time.timeScale);
        Assert.NotNull(GameObject.Find("levelFailComplete"));
        Assert.Equal(1, Logged("GA design event: Mission6:Fail"));
    }

    [Fact]
    public void LevelComplete()
    {
        PreferenceManager.setPlayerCash(100);
        PreferenceManager.setXP(90);
        // Constants.level is seeded from the saved 90 XP, and the gain to 106 is then expected to
        // show the level-up screen with 2.
        Constants.level = PreferenceManager.getXP_LEVEL();
        EnergyManager.UseEnergy();
        StartMission(4);
        Tap("HUD", "onMissionContinuePressed");
        Tap("HUD", "onCashPicked", 60);
        Tap("HUD", "lvlComplete");
        // The expected 260 cash is 100 saved, 60 picked up, and 2 × 50 added on completion.
        Assert.Equal(100 + 60 + 2 * 50, PreferenceManager.getPlayerCash());
        Assert.Equal(90 + 16, PreferenceManager.getXP());
        Assert.True(PreferenceManager.isLevelUnlocked(5));
        Engine.Run(14);
        Assert.True(Shown("LevelUp"));
        Assert.Equal("2", Text("levelUpScreenVal"));
        // The energy used before the start, which took it from 10 to 9, is expected back at 10 by
        // now.
        Assert.Equal(10, EnergyManager.EnergyValue);
        Assert.NotNull(GameObject.Find("levelFailComplete"));
        // A completed level is not expected to play the lose sound or log Fail once the minute
        // runs out.
        Engine.Run(60);
        Assert.False(Find<AudioSource>("playerLoose").isPlaying);
        Assert.Equal(0, Logged("Fail"));
    }

    [Fact]
    public void PauseResumeAndPauseFromBack()
    {
        StartMission(1);
        Tap("HUD", "onMissionContinuePressed");
        Tap("HUD", "OnPausePressed");
        // Pause stops time and swaps the HUD items for the pause panel, so five seconds leave the
        // timer at 01:00.
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(GameObject.Find("pausePanel"));
        Assert.Null(GameObject.Find("hudItems"));
        Engine.Run(5);
        Assert.Equal("01:00", Text("timerText"));
        Tap("HUD", "OnResumePressed");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(GameObject.Find("pausePanel"));
        // Back during play pauses as well and hides the fire buttons.
        Tap("HUD", "onBackPause");
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(GameObject.Find("pausePanel"));
        Assert.Null(GameObject.Find("fireButtons"));
    }

    [Fact]
    public void NextRetryAndMenuAfterAMission()
    {
        PreferenceManager.NumberOfTimesGameIsPlayed = 1;
        StartMission(2);
        // With play count 1, Next shows an interstitial, loads mission 3, unlocks it and costs one
        // energy. Retry then costs another and reloads mission 3.
        Tap("HUD", "onNextPressed");
        Assert.Equal(1, Logged("MoPub interstitial shown"));
        Engine.Run(0.1f);
        Assert.Equal("Mission 3: Get past the angry guard.", Text("missionDetail"));
        Assert.True(PreferenceManager.isLevelUnlocked(3));
        Assert.Equal(9, EnergyManager.EnergyValue);
        Tap("HUD", "onRetryPressed");
        Engine.Run(0.1f);
        Assert.Equal(8, EnergyManager.EnergyValue);
        Assert.Equal("Mission 3: Get past the angry guard.", Text("missionDetail"));
        Tap("HUD", "OnMenuPressed");
        Engine.Run(0.1f);
        Assert.NotNull(GameObject.Find("MainMenu"));
    }

    [Fact]
    public void NextAndRetryGoToTheMenuAfterLevel18WithoutEnergyOrAfterAPromoRetry()
    {
        StartMission(18);
        // After level 18, Next returns to the menu without spending energy.
        Tap("HUD", "onNextPressed");
        Engine.Run(0.1f);
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.Equal(10, EnergyManager.EnergyValue);

        for (int i = 0; i < 10; i++)
            EnergyManager.UseEnergy();
        foreach (string button in new[] { "onNextPressed", "onRetryPressed" })
        {
            // With no energy, both Next and Retry return to the menu and keep level 5 selected.
            StartMission(5);
            Tap("HUD", button);
            Engine.Run(0.1f);
            Assert.NotNull(GameObject.Find("MainMenu"));
            Assert.Equal(5, Constants.Selected_Level);
        }

        EnergyManager.FillEnergy();
        StartMission(5);
        Constants.retryWithPromoTank = true;
        // A retry with the promo flag set returns to the menu, marks the promo as played, clears
        // the flag and spends no energy.
        Tap("HUD", "onRetryPressed");
        Engine.Run(0.1f);
        Assert.NotNull(GameObject.Find("MainMenu"));
        Assert.True(Constants.hasPlayedWithPromo);
        Assert.False(Constants.retryWithPromoTank);
        Assert.Equal(10, EnergyManager.EnergyValue);
    }

    [Fact]
    public void UpdateHudShowsLevelCoinsAndEnemiesLeft()
    {
        PreferenceManager.incrementPlayerCoins(7);
        HudScript hud = StartMission(6);
        Tap("HUD", "onMissionContinuePressed");
        Assert.Equal("6", Text("txtLvl"));
        Assert.Equal("7", Text("txtCoin"));
        Assert.Equal("2", Text("txtEnemyCount"));
        Object.Destroy(GameObject.FindGameObjectWithTag(Constants.TANK3D_TAG_ENEMY));
        // With one of the two enemies removed, updateHUD recounts to 1.
        hud.updateHUD();
        Assert.Equal("1", Text("txtEnemyCount"));
    }

    [Fact]
    public void RateUsOnTheHudOnlyAtLevelsTwoAndFive()
    {
        StartMission(1);
        PreferenceManager.setXP(250);
        // At 250 XP continue shows no Rate Us. At 450 XP it does, and NO closes it while recording
        // HasRatedUs.
        Tap("HUD", "OnLevelUpContinuePressed");
        Engine.Run(1.5f);
        Assert.False(Shown("RateUs"));
        PreferenceManager.setXP(450);
        Tap("HUD", "OnLevelUpContinuePressed");
        Engine.Run(1.5f);
        Assert.True(Shown("RateUs"));
        Tap("HUD", "RateUsNO");
        Engine.Run(1);
        Assert.False(Shown("RateUs"));
        Assert.True(PreferenceManager.HasRatedUs);
    }
}
