using UnityEngine;

// The level screen: one button for each of the 18 levels.
public class LevelButtonsInitializer : MonoBehaviour
{
    public MainMenu mainMenu;
    public TextMesh[] levelButtons;

    public void refreshLevels()
    {
        for (int i = 0; i < levelButtons.Length; i++)
            levelButtons[i].text = PreferenceManager.isLevelUnlocked(i + 1) ? (i + 1).ToString() : "LOCKED";
    }

    // A tap on a level button; a locked level does nothing.
    void onLevelSelected(int level)
    {
        if (!PreferenceManager.isLevelUnlocked(level))
            return;
        Constants.Selected_Level = level;
        mainMenu.loadGameplayScene();
    }
}
