/*
 * Runs the HUD during a tank mission. The mission screen shows first, and onMissionContinuePressed
 * then reveals the HUD and starts two coroutines: a text countdown that ticks once a second and a
 * timer bar clipped every frame. Time pickups retune both through shared fields. Pickups and hits
 * update the cash text and health bar. A hit to zero health, PlayerScript.OnGameOver or an expired
 * countdown leads to gameOver, while lvlComplete saves cash, XP and the next unlock. Both endings
 * set levelOver, hide the HUD, optionally play a slowed camera tween and then open the result
 * panel, whose buttons load scenes and spend energy to keep playing.
 */
using UnityEngine;
using System;
using System.Collections;

public class HudScript : MonoBehaviour {
	public GameObject cameraEffect;
	public tk2dCamera hudCamera;
	public tk2dClippedSprite TimerSprite;
	public TextMesh timerText;
	public int timeToComplete=60;
	
	public static event Action OnRefillBtnPressed;
	
	public AudioSource playerWin,playerLoose,BGMusic;
	
	public tk2dUIProgressBar healthBar;
	
	public PlayerScript player;
	
	public TextMesh txtCash,txtCoin,txtLvl;
	public TextMesh txtEnemyCount,txtEscapeCount;
	public TextMesh missionDetail;
	public GameObject HealthBar,PowerBar;
	public tk2dSprite hBarSprite;
	
	/// <summary>
	/// Set by both the fail and the complete sequence; startTimer reads it so a clock that runs out
	/// after either ending raises no further gameOver.
	/// </summary>
	private bool levelOver=false;
	private float currentPower;
	public GameObject fireButtons;

	public GameObject levelFailComplete;
	public GameObject hudItems,gameItems,pausePanel;
	public void setLevelOver()
	{
		levelOver=true;
	}

	public bool getLevelOver()
	{
		return levelOver;
	}
	/// <summary>
	/// OnDisable removes this handler, so the static PlayerScript.OnGameOver event keeps no
	/// reference to a disabled or destroyed HUD.
	/// </summary>
	private void OnEnable(){
		PlayerScript.OnGameOver+=gameOver;
	}
	private void OnDisable(){
		PlayerScript.OnGameOver-=gameOver;
	}
	
	/// <summary>
	/// Only the cash text is filled here; the HUD stays hidden while the mission screen sits at
	/// position 0, until onMissionContinuePressed moves it to position 1.
	/// </summary>
	private void Start()
	{
		UpdateCash();
		AdManager.showChartBoost();
		hudItems.SetActive(false);
		MissionScreen.MoveToPostion(0,false,0);
	}

	/// <summary>
	/// Pickup cash lives only in collectedCash until lvlComplete writes it to preferences, so a
	/// failed level saves none of it.
	/// </summary>
	public void onCashPicked( int val)
	{
		collectedCash += val;
		UpdateCash();
	}
	
	public void onHealthPicked(int val)
	{
		HealthController playerHealth =GameObject.FindGameObjectWithTag(Constants.TANK3D_TAG_PLAYER).GetComponent<HealthController>();
		// A dead player is not healed, and health stops at TotalHealth.
		if(playerHealth.health!=0)
		{
			if(playerHealth.health<playerHealth.TotalHealth)
				playerHealth.health=Mathf.Min(playerHealth.health+val,playerHealth.TotalHealth);
		}
		updateHealthBar(playerHealth.health/playerHealth.TotalHealth);
	}
	
	/// <summary>
	/// Example: with 20 seconds left and the bar at 0.5, a 10-second pickup makes 30 seconds and a
	/// drain rate of 0.5/30 per second.
	/// </summary>
	public void onTimePicked(int val)
	{
		TimeToComplete_Timer += val;
		// The bar drains its current fill over the new remaining seconds, so it reaches zero with
		// the clock.
		rate=timerBarFill/TimeToComplete_Timer;
	}
	
	/// <summary>
	/// Gets the new health after a hit; reaching zero or below starts gameOver here, separately
	/// from the PlayerScript.OnGameOver subscription.
	/// </summary>
	public void onPlayerHit(float health,float MaxHealth)
	{
		updateHealthBar(health/MaxHealth);
		if(health<=0)
			gameOver();
	}

	int TimeToComplete_Timer;
	/// <summary>
	/// Shows the time before decrementing and loops while the count is zero or more, so 60 shows
	/// 01:00 down to 00:00, 61 readings about a second apart; 75 seconds splits into mins 1 and
	/// secs 15, shown as 01:15.
	/// </summary>
	IEnumerator startTimer()
	{
		TimeToComplete_Timer=timeToComplete;
		while(TimeToComplete_Timer>=0)
		{
			int mins=TimeToComplete_Timer/60;
			int secs=TimeToComplete_Timer%60;
			timerText.text = mins.ToString("00") + ":" + secs.ToString("00");
			TimeToComplete_Timer--;
			yield return new WaitForSeconds(1f);
		}
		// Once the level is over, the countdown ends no game.
		if(!levelOver)
			gameOver();
	}

	
	float rate;
	float timerBarFill;
	/// <summary>
	/// Drains the fill from 1 by rate per second of game time and clips the sprite's width to it;
	/// with timeToComplete 60 the rate is 1/60, so the bar empties in about 60 seconds.
	/// </summary>
	IEnumerator TimerProgress()
	{
		rate = 1f/timeToComplete;
		timerBarFill = 1;
		while(timerBarFill>0)
		{
			timerBarFill -= Time.deltaTime * rate;
			TimerSprite.ClipRect = new Rect(0,0,timerBarFill,1);
			yield return 0;
		}
	}
	
	public void updateHUD()
	{
		Methods.UpdateText(txtLvl,Constants.Selected_Level.ToString());
		Methods.UpdateText(txtCoin,PreferenceManager.getPlayerCoins().ToString());
		// The enemy count is taken from tagged objects at the moment of the call and is not
		// refreshed on its own.
		Methods.UpdateText(txtEnemyCount,GameObject.FindGameObjectsWithTag(Constants.TANK3D_TAG_ENEMY).Length.ToString());
	}
	
	public void OnPausePressed()
	{
		hudItems.SetActive(false);
		pausePanel.SetActive(true);
		Methods.pauseGame();
	}
	public void OnResumePressed()
	{	
		hudItems.SetActive(true);
		pausePanel.SetActive(false);
		fireButtons.SetActive(true);
		Methods.resumeGame();
	}
	/// <summary>
	/// A promo-tank retry is closed by clearing retryWithPromoTank and setting hasPlayedWithPromo;
	/// both branches load the Menu scene.
	/// </summary>
	public void OnMenuPressed()
	{
		AdManager.ShowMopub();
		Methods.resumeGame();
		if(Constants.retryWithPromoTank)
		{
			Constants.retryWithPromoTank=false;
			Constants.hasPlayedWithPromo=true;

			Application.LoadLevel("Menu");
		}
		else
		Application.LoadLevel("Menu"); 
	}
	
	/// <summary>
	/// At level 18 it follows the OnMenuPressed path. Otherwise a promo-tank retry returns to the
	/// menu; else, with enough energy, energy is spent, the level number is raised and unlocked and
	/// the level scene loads, and without it the menu loads.
	/// </summary>
	public void onNextPressed() 
	{
		Methods.resumeGame();
		if(Constants.Selected_Level==18)
		{
			OnMenuPressed();
		}
		else
		{
			AdManager.ShowMopub();
			if(Constants.retryWithPromoTank)
			{
				Constants.retryWithPromoTank=false;
				Constants.hasPlayedWithPromo=true;
				Application.LoadLevel("Menu");
			}
			else
			{
				if(EnergyManager.HasEnoughEnergyToPlay())
				{
					EnergyManager.UseEnergy();
					Constants.Selected_Level++;
					PreferenceManager.setLevelUnlocked(Constants.Selected_Level);
					Application.LoadLevel("office environment");
				}
				else
				Application.LoadLevel("Menu");
			
			}
		}
	}
	
	private void UpdateCash()
	{
		Methods.UpdateText(txtCash,collectedCash.ToString());
	}
		
	public void updateHealthBar(float hp)
	{
		// The bar shows the lost fraction: hp 0.75 gives Value 0.25, and full health gives 0.
		healthBar.Value=1-hp;	
	}
	
	public void gameOver()
	{
		
		playerLoose.Play();
		BGMusic.Stop();
		StartCoroutine(showGameoverAfterDelay());
		
	}
	
	IEnumerator showGameoverAfterDelay()
	{
		// Every enemy found by tag at this moment is reset, and each call fetches AIController
		// again, so every tagged enemy must carry that component.
		GameObject[] Enemies = GameObject.FindGameObjectsWithTag(Constants.TANK3D_TAG_ENEMY);
		foreach(GameObject Enemy in Enemies)
		{
			Enemy.GetComponent<AIController>().hudOverride=true;
			Enemy.GetComponent<AIController>().MoveToDefaultLocation();
			Enemy.GetComponent<AIController>().OnAttackEnd();
		}
		setLevelOver();
		Constants.isGameOver=true;
		hudItems.SetActive(false);
		if(cameraEffect != null)
		{
			// Slows the game to a tenth until resetTimeScale runs when the 0.5-second move tween
			// completes; WaitForSeconds counts scaled time, so the wait lasts longer in real time
			// while slowed.
			Time.timeScale = 0.1f;
			cameraEffect.SetActive(true);
			cameraEffect.transform.localPosition = new Vector3(0,2.38f, -0.59f);
			cameraEffect.transform.Rotate(new Vector3(1,0,0),90);
			LeanTween.moveLocalY(cameraEffect,10,0.5f).onComplete +=resetTimeScale;
			LeanTween.rotateY(cameraEffect,-500,0.5f);
			yield return new WaitForSeconds(4);
		}
		else
		yield return new WaitForSeconds(2);
		levelFailComplete.SetActive(true);
		// The analytics event name embeds the level number, so level 3 logs Mission3:Fail.
		GAManager.LogDesignEvent("Mission"+Constants.Selected_Level+":Fail");
	}
	
	/// <summary>
	/// Replays the same level: Selected_Level is left as it is, unlike onNextPressed, and energy is
	/// spent before the scene loads.
	/// </summary>
	void onRetryPressed()
	{
		Methods.resumeGame();
		AdManager.ShowMopub();
		if(Constants.retryWithPromoTank)
		{
			Constants.retryWithPromoTank=false;
			Constants.hasPlayedWithPromo=true;
			Application.LoadLevel("Menu");
		}
		else
		{
		
			if(EnergyManager.HasEnoughEnergyToPlay())
			{
				EnergyManager.UseEnergy();
				Application.LoadLevel("office environment");
			}
			else 
				Application.LoadLevel("Menu");
		}
	}
	
	
	
	

	
	public void setMissionDetailText(string txt)
	{
		Methods.UpdateText(missionDetail,txt);
	}
	
	/// <summary>
	/// Both coroutines start together here, so the text and the bar begin from the same full time;
	/// time picked up before this call is overwritten when they reset the timer, fill and rate.
	/// </summary>
	public void onMissionContinuePressed()
	{

		MissionScreen.MoveToPostion(1,false,0);
		hudItems.SetActive(true);
		updateHUD();
		StartCoroutine(TimerProgress());
		StartCoroutine(startTimer());
		
	}
	int collectedCash=0;
	
	/// <summary>
	/// Adds the value of every CashBonus object still in the scene to the pickup total and saves
	/// the sum on top of stored cash. It grants one XP per 10 cash with integer division (255 cash
	/// gives 25 XP, 9 gives 0) and unlocks the next level.
	/// </summary>
	public void lvlComplete() 
	{	
		playerWin.Play();
		int totalCash=PreferenceManager.getPlayerCash();
		
		GameObject[] currentLevelCashes = GameObject.FindGameObjectsWithTag("CashBonus");
		
		foreach(GameObject CashBonus in currentLevelCashes)
		{
			collectedCash+=CashBonus.GetComponent<Bonus>().value;
		}
		
		PreferenceManager.setPlayerCash(totalCash+collectedCash);
		PreferenceManager.setXP(PreferenceManager.getXP()+(collectedCash/10));
		PreferenceManager.setLevelUnlocked(Constants.Selected_Level+1);
		StartCoroutine(showLvlCompleteAfterDelay());
	}
	
	/// <summary>
	/// Unlike the fail path this sets Constants.isGameOver to false; the level-up screen appears
	/// only when the stored XP level exceeds Constants.level, which is then synced so the same
	/// level-up isn't shown twice.
	/// </summary>
	IEnumerator showLvlCompleteAfterDelay()
	{
		setLevelOver();
		Constants.isGameOver=false;
		hudItems.SetActive(false);
		if(cameraEffect != null)
		{
			Time.timeScale = 0.1f;
			cameraEffect.SetActive(true);
			LeanTween.rotateY(cameraEffect,-200,1f).onComplete +=resetTimeScale;
			yield return new WaitForSeconds(4);
		}
		else
			yield return new WaitForSeconds(2);
		
		
		if(Constants.level<PreferenceManager.getXP_LEVEL())
		{
			ShowLevelUpScreen(PreferenceManager.getXP_LEVEL());
			Constants.level=PreferenceManager.getXP_LEVEL();
		}
		levelFailComplete.SetActive(true);
	}

	void resetTimeScale()
	{
		Time.timeScale =1;
	}



	/// <summary>
	/// Works like OnPausePressed but also hides the fire buttons, which OnResumePressed shows
	/// again.
	/// </summary>
	public void onBackPause()
	{
		Methods.pauseGame();
		hudItems.SetActive(false);
		pausePanel.SetActive(true);
		fireButtons.SetActive(false);
	}



	public AudioSource plusBtnSound;
	
	
	/// <summary>
	/// Once the level-up panel has moved out, the rate prompt appears only at XP levels 2 and 5,
	/// and only while HasRatedUs is false.
	/// </summary>
	private void OnLevelUpContinuePressed(){
		LevelUp.MoveToPostion(1,false,0f, delegate() {
			if (!PreferenceManager.HasRatedUs) {
				if (PreferenceManager.getXP_LEVEL () == 2 || PreferenceManager.getXP_LEVEL () == 5) {
					RateUs.MoveToPostion (0, false, 0f);
				}
			}
		});
	}
	
	/// <summary>
	/// Showing a level-up also refills energy.
	/// </summary>
	private void ShowLevelUpScreen(int level){
		levelUpScreenVal.text = level+"";
		LevelUp.MoveToPostion (0, false, 0);
		EnergyManager.FillEnergy();
	}

	private void RateUsYES(){ // method called when answer yes in rate us popup
		PreferenceManager.HasRatedUs = true;
		RateUs.MoveToPostion(1,false,0f);
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.EvdeVik.Tank3DRevolution");
	}
	
	private void RateUsNO(){ // method called when answer no in rate us popup
		PreferenceManager.HasRatedUs = true;
		RateUs.MoveToPostion(1,false,0f);
	}
	
	/// <summary>
	/// HasRatedUs stays false here, so the prompt can return at the next matching XP level.
	/// </summary>
	private void RateUsLATER(){ // method called when answer later in rate us popup
		RateUs.MoveToPostion(1,false,0f);
	}

	public TextMesh levelUpScreenVal;
	public AnimateTweenUsingPositionArray RateUs;
	public AnimateTweenUsingPositionArray LevelUp;
	public AnimateTweenUsingPositionArray MissionScreen;
	public AudioSource levelUpSound;

	public EnemySpawnManager spawnManager;
}
