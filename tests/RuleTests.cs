/*
 * Checks the energy refill and XP level rules by reading and rewriting stored player preferences.
 */
using System;
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// Moves the stored "EnergyTime" tick count back by the given minutes, which acts like that
    /// much time passing.
    /// </summary>
    static void Backdate(int minutes)
    {
        long since = long.Parse(PlayerPrefs.GetString("EnergyTime"));
        PlayerPrefs.SetString("EnergyTime", (since - TimeSpan.FromMinutes(minutes).Ticks).ToString());
    }

    [Fact]
    public void EnergyIsFullOnANewInstallAndComesBackAPointEveryFiveMinutes()
    {
        Assert.Equal(10, EnergyManager.EnergyValue);
        for (int i = 0; i < 10; i++)
            EnergyManager.UseEnergy();
        Assert.Equal(0, EnergyManager.EnergyValue);
        Assert.False(EnergyManager.HasEnoughEnergyToPlay());
        Backdate(11);
        // After 11 minutes there are two full five-minute steps, so energy is 2.
        Assert.Equal(2, EnergyManager.EnergyValue);
        Backdate(4);
        // The total is now 15 minutes, which gives 3 points, or 0.3 of the maximum of 10.
        Assert.Equal(3, EnergyManager.EnergyValue);
        Assert.Equal(0.3f, EnergyManager.EnergyPercentage);
        Backdate(60);
        // 75 minutes would give 15 points, but energy stops at 10.
        Assert.Equal(10, EnergyManager.EnergyValue);
    }

    [Fact]
    public void XPLevelIsAHundredXPALevel()
    {
        int current = 0, target = 0;
        Assert.Equal(1, PreferenceManager.getXP_LEVEL(ref current, ref target));
        PreferenceManager.setXP(99);
        Assert.Equal(1, PreferenceManager.getXP_LEVEL());
        PreferenceManager.setXP(250);
        // 250 XP gives level 3, with 50 XP into the level and a target of 100.
        Assert.Equal(3, PreferenceManager.getXP_LEVEL(ref current, ref target));
        Assert.Equal(50, current);
        Assert.Equal(100, target);
    }
}
