/*
 * Runs the main menu scene. On start it sets default unlocks and the equipped item, shows
 * currency, XP level and energy, and requests the main-menu Upsight placement. Button handlers
 * slide panels through MoveToPostion, using position 0 to bring a panel in and 1 to send it away.
 * Which screen is up is tracked in currentView plus the isIAPView and isEnergyView flags, and
 * OnBackButtonPressed unwinds them. ignoreInput is read only by the back button. Playing a level
 * spends energy, fades to black and loads the gameplay scene.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System.Collections;
using System;
using System.Collections.Generic;

public class MainMenu : MonoBehaviour {

    public static bool IsTutorialAllowed = false;
    /// <summary>
    /// Each event starts with an empty delegate, so raising it needs no null check.
    /// </summary>
    public static event Action OnPlayPressed = delegate { };
    public static event Action OnPlayFromStore = delegate { };
    public static event Action OnLevel1Pressed = delegate { };
    public static event Action OnUpgradePressedEvent = delegate { };
    public static event Action OnBackPressed = delegate { };

    public CameraFade fadeOverlay;
    public GameObject door;
    public GameObject player;
    public GameObject StorePrefab;
    public GameObject StoreScreen;
    public GameObject StoreButton;
    public GameObject PlayButton;
    public GameObject energyFillButton;
    public Animator anim;
    public AnimateTweenUsingPositionArray BackButton;
    public AnimateTweenUsingPositionArray Energy;
    public AnimateTweenUsingPositionArray LevelsMain;
    public AnimateTweenUsingPositionArray RateUs;
    public AnimateTweenUsingPositionArray LevelUp;
    public AnimateTweenUsingPositionArray IAPScreen;
    public TextMesh connectingScreenTxt;
    public TextMesh coinCurrency;
    public TextMesh cashCurrency;
    public TextMesh energyFillText;
    public TextMesh levelNumber;
    public Transform levelBar;
    public TextMesh levelUpScreenVal;
    public TextMesh levelUpScreenReward;
    public TextMesh energyTime;

    public LevelButtonsInitializer levels;
    public LevelType selectedLevelType = LevelType.SERIAL;
    public View currentView;
    /// <summary>
    /// isEnergyView is set by OnEnergyPressed and cleared by the back button or by
    /// OnEnergyRefillCanceled.
    /// </summary>
    private bool isEnergyView = false, isHealthView = false, isLeaderboardView = false;
    public bool isIAPView = false;
    public AudioSource energyRefillSound;
    public AudioSource energyConsumedSound, levelUpSound;
    public enum LevelType
    {
        SERIAL,
        RANDOM,
        SPECIAL
    }

    public enum View
    {
        START,
        STORE,
        LEVELS
    }

    /// <summary>
    /// Only OnBackButtonPressed reads ignoreInput, so this blocks the back button while a panel or
    /// popup is animating or open.
    /// </summary>
    public void SetIgnoreInput(bool flag)
    {
        ignoreInput = flag;
    }
    void setDefaultLevels()
    {
        PreferenceManager.setLevelUnlocked(1);
    }

    public EnergyBar mEnergyBar;
    public Animator playerAnim;

    bool ignoreInput, isOnConnectingScreen;
    private bool loadingEnergy;


    /// <summary>
    /// Polls energy every 10 seconds for as long as this object runs coroutines, so regained energy
    /// can show up to 10 seconds late; handlers that spend or refill energy also update the bar
    /// directly.
    /// </summary>
    IEnumerator UpdateEnergyBar()
    {
        while (true)
        {
            mEnergyBar.updateBar(EnergyManager.EnergyValue);
            yield return new WaitForSeconds(10);
        }
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(UpdateEnergyBar());

        // Clears the overlay to transparent black; loadLevelAfterDelay later fades it to opaque
        // black.
        fadeOverlay.SetScreenOverlayColor(new Color(0, 0, 0, 0));
        // Level 1 is unlocked and item 1 marked bought on every start, and item 1 is equipped when
        // the stored value is 0.
        setDefaultLevels();
        PreferenceManager.setitemBought(1);
        if (PreferenceManager.getItemEquipped() == 0)
            PreferenceManager.setItemEquipped(1);

        Constants.level = PreferenceManager.getXP_LEVEL();
        LeanTween.rotateX(StoreButton, 0, 2).setEase(LeanTweenType.easeOutBounce);
        mEnergyBar.updateBar(EnergyManager.EnergyValue);
        GAManager.LogDesignEvent("SplashStart:LoadingStart:LoadingEnd:MainMenuScreen");
        GAManager.LogDesignEvent("MainMenuScreen");
        Constants.reset();
        reloadCash();
        Constants.Current_Scene = Constants.Android_Scene.MENU;


        int current = 1;
        int target = 1;
        // Returns the level and fills current and target with progress toward the next; for
        // example current 30 and target 120 scale the bar to 0.25 on x, and the float cast keeps
        // the division from truncating to 0.
        int lvlNo = PreferenceManager.getXP_LEVEL(ref current, ref target);
        levelNumber.text = lvlNo.ToString();
        levelBar.localScale = new Vector3((float)current / target, 1, 1);
        InAppHandler.initialize();
        reloadCash();
        AdManager.ShowPHContent(AdManager.PH_MAINMENU);
    }
    /// <summary>
    /// Opens the store by turning StoreButton away and rotating StoreScreen to 0 on z;
    /// OnBackButtonPressed reverses both and resets currentView.
    /// </summary>
    void onStorePressed()
    {
        StorePrefab.GetComponent<NewStoreScript>().refreshItems();
        var item = PreferenceManager.getItemEquipped();
        // Item n maps to (n - 1) * 0.1 of the scroll range and item 0 to the start, so item 4
        // scrolls to 0.3.
        StoreScreen.GetComponentInChildren<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent((item==0?0:item-1) * 0.1f);
        LeanTween.rotateX(StoreButton, 90, 1);
        currentView = View.STORE;
        BackButton.MoveToPostion(0);
        PlayButton.SetActive(false);
        LeanTween.rotateZ(StoreScreen, 0, 1).setEase(LeanTweenType.easeOutBack);
        GAManager.LogDesignEvent("MainMenuScreen:Store");
    }
    /// <summary>
    /// Blocks the back button for 0.9 s; Invoke finds SelectionAnimationEnded by name, so renaming
    /// that method would leave input blocked.
    /// </summary>
    public void ItemSelected()
    {
        ignoreInput = true;
        Invoke("SelectionAnimationEnded", 0.9f);
    }

    void SelectionAnimationEnded()
    {
        ignoreInput = false;
    }



    /// <summary>
    /// The InAppHandler events are static, so subscribing here and unsubscribing in OnDisable keeps
    /// them from calling into a disabled menu.
    /// </summary>
    void OnEnable()
    {
        InAppHandler.AdStatusRecieved += AdStatus;
        InAppHandler.CashPurchased += updateCash;
    }
    void OnDisable()
    {
        InAppHandler.AdStatusRecieved -= AdStatus;
        InAppHandler.CashPurchased -= updateCash;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void reloadCash()
    {
        coinCurrency.text = "" + PreferenceManager.getPlayerCoins();
        cashCurrency.text = "" + PreferenceManager.getPlayerCash();
    }
    /// <summary>
    /// A true status sets AdsRemoved and hides the banner; false changes nothing.
    /// </summary>
    void AdStatus(bool status)
    {
        print("Ad Status = " + status);
        if (status == true)
        {
            PreferenceManager.AdsRemoved = true;
            AdManager.hideAdmob();
        }
    }
    void updateCash(int c)
    {
        print("Coins bought" + c);
        reloadCash();
    }
    void OnMoreGamePressed()
    {
        AdManager.ShowPHContent(AdManager.PH_MOREGAMES);
    }
    /// <summary>
    /// On first launch the level list is skipped and level 1 starts directly; the flag is set
    /// first, so later presses open the level list.
    /// </summary>
    public void OnPlayButtonPressed()
    {
        LeanTween.rotateY(door, -70, 1);
        if (PreferenceManager.isFirstLaunch())
        {
            PreferenceManager.setFirstLaunch();
            Constants.Selected_Level = 1;
            GAManager.LogDesignEvent("MainMenuScreen:PlayButtonMainMenu");
            loadGameplayScene();
        }
        else
        {
            GAManager.LogDesignEvent("MainMenuScreen:PlayButtonMainMenu:LevelScreen");
            currentView = View.LEVELS;
            PlayButton.SetActive(false);
            levels.refreshLevels();
            LevelsMain.MoveToPostion(0);
            BackButton.MoveToPostion(0, false, 0.5f);
        }
    }
    void enterPlayer()
    {
        player.GetComponentInChildren<EnterExitDoor>().overrideMovement = false;
        player.GetComponent<Controller3DExample1>().togglePosition();
    } 
    /// <summary>
    /// Energy is spent and the bar updated before the level panel slides out, and the scene load
    /// starts only in that slide's completion callback; without enough energy the energy panel
    /// opens instead.
    /// </summary>
    public void loadGameplayScene()
    {
        if (EnergyManager.HasEnoughEnergyToPlay())
        {
            EnergyManager.UseEnergy();
            mEnergyBar.updateBar(EnergyManager.EnergyValue);
            LevelsMain.MoveToPostion(1, false, 0, delegate { StartCoroutine(loadLevelAfterDelay()); });
        }
        else
        {
            OnEnergyPressed();
        }
    }

    /// <summary>
    /// Walks the player through the door, fades to black over 1 s and waits 2 s, then sets
    /// Current_Scene and loads the gameplay scene by name.
    /// </summary>
    IEnumerator loadLevelAfterDelay()
    {
        enterPlayer();
        GAManager.LogDesignEvent("MainMenuScreen:PlayButtonMainMenu:LevelScreen:Mission" + Constants.Selected_Level);
        fadeOverlay.StartFade(new Color(0, 0, 0, 1), 1);
        yield return new WaitForSeconds(2f);
        Constants.Current_Scene = Constants.Android_Scene.GAMEPLAY;
        Application.LoadLevel("office environment");
    }
    /// <summary>
    /// The back button stays blocked until the in-app panel finishes sliding in, then the
    /// completion callback unblocks it.
    /// </summary>
    void OnAdCoinsPressed()
    {
        SetIgnoreInput(true);
        Constants.IAPEventFlowString = "IAPScreen";
        GAManager.LogDesignEvent(Constants.IAPEventFlowString);
        isIAPView = true;
        IAPScreen.MoveToPostion(0, false, 0, delegate
        {
            SetIgnoreInput(false);
        });
        AdManager.ShowPHContent(AdManager.PH_INAPPOPEN);
    }
    /// <summary>
    /// Same as OnAdCoinsPressed, but once the panel is in it tells the panel to switch to cash
    /// through SendMessage("onGetCash").
    /// </summary>
    void OnAdCashPressed()
    {
        SetIgnoreInput(true);
        Constants.IAPEventFlowString = "IAPScreen";
        GAManager.LogDesignEvent(Constants.IAPEventFlowString);
        isIAPView = true;
        IAPScreen.MoveToPostion(0, false, 0, delegate
        {
            SetIgnoreInput(false);
            IAPScreen.SendMessage("onGetCash");
        });
        AdManager.ShowPHContent(AdManager.PH_INAPPOPEN);
    }

    /// <summary>
    /// An open in-app panel or energy panel is closed first and returns, so one press closes one
    /// layer; only with neither open does currentView choose between quitting, leaving the store or
    /// leaving the level list.
    /// </summary>
    public void OnBackButtonPressed()
    {
        print(currentView);
        if (ignoreInput)
            return;
        if (isIAPView)
        {
            isIAPView = false;
            IAPScreen.MoveToPostion(1, false, 0, delegate { });
            return;
        }
        if (isEnergyView)
        {
            isEnergyView = false;
            Energy.MoveToPostion(1);
            return;
        }
        if (currentView == View.START)
        {
            Application.Quit();
        }
        else if (currentView == View.STORE)
        {
            BackButton.MoveToPostion(1);
            currentView = View.START;
            PlayButton.SetActive(true);
            LeanTween.rotateX(StoreButton, 0, 1).setEase(LeanTweenType.easeOutBounce);
            LeanTween.rotateZ(StoreScreen, -180, 1).setEase(LeanTweenType.easeOutBack);
            // Leaving the store plays a one-second attack animation on the menu character.
            StartCoroutine(attackCoroutine());
        }
        else if (currentView == View.LEVELS)
        {
            LeanTween.rotateY(door, 0, 1);
            currentView = View.START;
            LevelsMain.MoveToPostion(1, false, 0, delegate { });
            PlayButton.SetActive(true);
            BackButton.MoveToPostion(1);
        }
    }



    void OnEnergyPressed()
    {
        isEnergyView = true;
        // The refill button is hidden once energy is full, and only then is the full-energy text set.
        energyFillButton.SetActive(EnergyManager.EnergyValue < EnergyManager.MaxEnergy);
        if (EnergyManager.EnergyValue == EnergyManager.MaxEnergy)
            energyFillText.text = "YOUR ENERGY IS CURRENTLY FULL";
        Energy.MoveToPostion(0);
    }
   

    /// <summary>
    /// Costs 10 coins and only works below full energy; with 10 or more coins but full energy
    /// nothing happens and the panel stays open.
    /// </summary>
    void OnEnergyRefillPressed()
    {
        if (PreferenceManager.getPlayerCoins() >= 10 && EnergyManager.EnergyPercentage < 1.0f)
        {
            EnergyManager.FillEnergy();
            PreferenceManager.decrementPlayerCoins(10);
            reloadCash();
            OnEnergyRefillCanceled();
            Methods.playSound(energyRefillSound);
            mEnergyBar.updateBar(EnergyManager.EnergyValue);
        }
        else
        {
            // Without 10 coins the in-app panel opens.
            if (PreferenceManager.getPlayerCoins() < 10)
            {
                StorePrefab.GetComponent<NewStoreScript>().ShowInAppPanel(true);
                OnEnergyRefillCanceled();
            }
        }
    }

    void OnEnergyRefillCanceled()
    {
        isEnergyView = false;
        Energy.MoveToPostion(1);
    }

    /// <summary>
    /// After the level-up panel slides away, the rate prompt shows only if not yet rated and the XP
    /// level is exactly 2 or 5, and it then blocks the back button until a rate choice is made.
    /// </summary>
    void OnLevelUpContinuePressed()
    {
        SetIgnoreInput(false);
        LevelUp.MoveToPostion(1, false, 0, delegate
        {
            if (!PreferenceManager.HasRatedUs)
            {
                if (PreferenceManager.getXP_LEVEL() == 2 || PreferenceManager.getXP_LEVEL() == 5)
                {
                    RateUs.MoveToPostion(0);
                    SetIgnoreInput(true);
                }
            }
        });
    }


    /// <summary>
    /// Blocks the back button until OnLevelUpContinuePressed unblocks it.
    /// </summary>
    void ShowLevelUpScreen(int level)
    {
        SetIgnoreInput(true);
        levelUpScreenVal.text = level.ToString();
        LevelUp.MoveToPostion(0);
        Methods.playSound(levelUpSound);
    }
    /// <summary>
    /// YES and NO both set HasRatedUs, so the prompt does not come back; LATER leaves it unset, so
    /// declining at level 2 lets it show again at level 5.
    /// </summary>
    void RateUsYES()
    {
        PreferenceManager.HasRatedUs = true;
        RateUs.MoveToPostion(1);
        SetIgnoreInput(false);
        Application.OpenURL("market://details?id=com.example.game");
    }
    void RateUsNO()
    {
        PreferenceManager.HasRatedUs = true;
        RateUs.MoveToPostion(1);
        SetIgnoreInput(false);
    }
    void RateUsLATER()
    {
        RateUs.MoveToPostion(1);
        SetIgnoreInput(false);
    }
    public bool isAttacking = false;
    bool isShowingConnectingForLeaderboard;
    /// <summary>
    /// Sets Attacking on the player animator for one second, then clears it and resets AttackVal to
    /// 0.
    /// </summary>
    IEnumerator attackCoroutine()
    {
        OnAttackStart();
        yield return new WaitForSeconds(1f);
        OnAttackEnd();
    }
    public void OnAttackStart()
    {
        isAttacking = true;
        UpdateAttackStateMachine();
    }

    public void OnAttackEnd()
    {
        isAttacking = false;
        UpdateAttackStateMachine();
        playerAnim.SetFloat("AttackVal", 0);
    }
    void UpdateAttackStateMachine()
    {
        Debug.Log("playerAnim.GetFloat('AttackVal'): " + playerAnim.GetFloat("AttackVal"));
        playerAnim.SetBool("Attacking", isAttacking);
    }
}
