using UnityEngine;

// The IAP panel, with its coin packs and cash packs.
public class InAppScreen : MonoBehaviour
{
    public GameObject coinPacks, cashPacks;

    void onGetCash()
    {
        coinPacks.SetActive(false);
        cashPacks.SetActive(true);
    }
}
