using System.Collections.Generic;

public static class Constants
{
    public const string TANK3D_TAG_PLAYER = "Player";
    public const string TANK3D_TAG_ENEMY = "Enemy";

    public enum Android_Scene
    {
        MENU,
        GAMEPLAY
    }

    public static int Selected_Level = 1;
    public static int level;
    public static Android_Scene Current_Scene;
    public static string IAPEventFlowString;
    public static bool retryWithPromoTank, hasPlayedWithPromo, isGameOver;

    // Product id to its price, as the store lists it.
    public static Dictionary<string, string> InApp_PriceList = new Dictionary<string, string>();

    // Clears the last mission's flags.
    public static void reset()
    {
        isGameOver = false;
        retryWithPromoTank = false;
    }
}
