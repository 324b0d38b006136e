/*
 * Each value lives under its own PlayerPrefs key and reads as the key's default when unset, so on
 * an empty store flags are false, counts are zero, and no level, item or launch is recorded. Flags
 * are saved as 1 or 0 and read as true only for 1. Per-level and per-item keys append the number,
 * so level 3 is kept under LevelUnlocked3. Coin and cash changes read the total, add to it and
 * write it back.
 */
using UnityEngine;

// The player's saved progress, kept in PlayerPrefs.
public static class PreferenceManager
{
    const int XPPerLevel = 100;

    public static bool AdsRemoved
    {
        get { return PlayerPrefs.GetInt("AdsRemoved") == 1; }
        set { PlayerPrefs.SetInt("AdsRemoved", value ? 1 : 0); }
    }

    public static int NumberOfTimesGameIsPlayed
    {
        get { return PlayerPrefs.GetInt("TimesPlayed"); }
        set { PlayerPrefs.SetInt("TimesPlayed", value); }
    }

    public static bool HasRatedUs
    {
        get { return PlayerPrefs.GetInt("HasRatedUs") == 1; }
        set { PlayerPrefs.SetInt("HasRatedUs", value ? 1 : 0); }
    }

    public static void setLevelUnlocked(int level)
    {
        PlayerPrefs.SetInt("LevelUnlocked" + level, 1);
    }

    public static bool isLevelUnlocked(int level)
    {
        return PlayerPrefs.GetInt("LevelUnlocked" + level) == 1;
    }

    public static void setitemBought(int item)
    {
        PlayerPrefs.SetInt("ItemBought" + item, 1);
    }

    public static bool isItemBought(int item)
    {
        return PlayerPrefs.GetInt("ItemBought" + item) == 1;
    }

    /// <summary>
    /// Returns 0 when nothing was equipped, which matches no store item, since items are numbered
    /// from 1.
    /// </summary>
    public static int getItemEquipped()
    {
        return PlayerPrefs.GetInt("ItemEquipped");
    }

    public static void setItemEquipped(int item)
    {
        PlayerPrefs.SetInt("ItemEquipped", item);
    }

    public static int getPlayerCoins()
    {
        return PlayerPrefs.GetInt("Coins");
    }

    public static void incrementPlayerCoins(int amount)
    {
        PlayerPrefs.SetInt("Coins", getPlayerCoins() + amount);
    }

    public static void decrementPlayerCoins(int amount)
    {
        // No floor is applied: 30 coins minus 50 leaves -20.
        PlayerPrefs.SetInt("Coins", getPlayerCoins() - amount);
    }

    public static int getPlayerCash()
    {
        return PlayerPrefs.GetInt("Cash");
    }

    public static void setPlayerCash(int cash)
    {
        PlayerPrefs.SetInt("Cash", cash);
    }

    public static void incrementPlayerCash(int amount)
    {
        setPlayerCash(getPlayerCash() + amount);
    }

    public static int getXP()
    {
        return PlayerPrefs.GetInt("XP");
    }

    public static void setXP(int xp)
    {
        PlayerPrefs.SetInt("XP", xp);
    }

    // Level 1 starts at 0 XP, and each level takes 100 XP.
    public static int getXP_LEVEL()
    {
        return getXP() / XPPerLevel + 1;
    }

    /// <summary>
    /// Fills current with the XP earned within this level and target with the XP a level takes: 250
    /// XP gives current 50, target 100, and returns level 3.
    /// </summary>
    public static int getXP_LEVEL(ref int current, ref int target)
    {
        current = getXP() % XPPerLevel;
        target = XPPerLevel;
        return getXP_LEVEL();
    }

    public static bool isFirstLaunch()
    {
        return !PlayerPrefs.HasKey("Launched");
    }

    public static void setFirstLaunch()
    {
        PlayerPrefs.SetInt("Launched", 1);
    }
}
