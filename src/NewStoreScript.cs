using UnityEngine;

// The store's items, each shown bought, equipped or for sale, and its in-app panel.
public class NewStoreScript : MonoBehaviour
{
    public TextMesh[] items;
    public AnimateTweenUsingPositionArray inAppPanel;

    public void refreshItems()
    {
        for (int i = 0; i < items.Length; i++)
        {
            int item = i + 1;
            if (PreferenceManager.getItemEquipped() == item)
                items[i].text = "EQUIPPED";
            else
                items[i].text = PreferenceManager.isItemBought(item) ? "BOUGHT" : "BUY";
        }
    }

    public void ShowInAppPanel(bool show)
    {
        inAppPanel.MoveToPostion(show ? 0 : 1);
    }
}
