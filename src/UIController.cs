/*
 * Runs a three-reel slot machine screen. Taps on 2D colliders are routed by GameObject name to
 * spin, bet, sound and menu actions, and Escape opens or closes dialogs. A spin takes the bet from
 * the stored credits and asks ResultChecker for a payline keyed by the persisted spin count. It
 * then sets each Wheel's target and starts it. Each Wheel calls onRotationFinished back; after the
 * third reel the payout is added to SlotsPreferences.Instance.Credits at once and only counted up
 * on screen by a coroutine. isRunning locks spinning and betting while reels turn or a payout
 * counts, dialogShown blocks taps while a dialog or mini-game is open, and mini-games report back
 * through static OnWin and OnCancel events.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

/// <summary>
/// Registered in Awake as the RotationFinishedListener of each wheel, so it gets one
/// onRotationFinished call per reel per spin.
/// </summary>
public class UiController : MonoBehaviour, Wheel.OnRotationFinishedListener {
	public float slideMagnitudeX, slideMagnitudeY;
	
	/// <summary>
	/// Each entry must carry a Wheel component; Awake copies them into wheels, which has room for
	/// three.
	/// </summary>
	public GameObject[] reelObjects = new GameObject[3];

	/// <summary>
	/// These strings are compared with the tapped collider's GameObject name in ProcessHit, so the
	/// scene objects must be named exactly like this.
	/// </summary>
	public const string bAudio = "audio";
	public const string bBetMax = "betmax";
	public const string bBetOne = "betone";
	public const string bMenu = "menu";
	public const string bSpin = "spin";

	public GameObject textCreditObject;
	public GameObject textPaidObject;
	public GameObject textBetObject;
	public GameObject soundButton;
	public GameObject admobObject;
	public ExitDialog exitDialogComponent;
	public MessageDialog messageDialog;
	public ScaleAnimation[] winAnimations;

	public AudioSource ambienceAudioSource;

	private TextMesh creditTextMesh;
	private TextMesh betTextMesh;
	private TextMesh paidTextMesh;
	/// <summary>
	/// Bet one keeps this in 1..maxBet, but bet max may set it to a balance below maxBet, including
	/// 0 or a fraction.
	/// </summary>
	private float betSum = 1; // Initial bet
	private float maxBet = 3;

	private Wheel[] wheels = new Wheel[3];

	/// <summary>
	/// Counts the reels that have reported this spin and is the write index into reelsResult;
	/// startGame resets it.
	/// </summary>
	private int reelCount = 0;
	private string[] reelsResult;

	private ResultChecker resultChecker;
	private AudioSource buttonSource, reelSpinSource, reelStopSource;
	private float winningsAdded = 0;
	/// <summary>
	/// Amount still to be counted on screen: positive during a payout, negative during a mini-game
	/// loss. ProcessHit reads it to decide whether a tap skips a payout.
	/// </summary>
	private float mWinning = 0;

	private bool isRunning = false;
	/// <summary>
	/// Balance shown during count animations; it steps toward the stored Credits, which already
	/// hold the final value.
	/// </summary>
	private float initialCredits;

	// dialog
	public GameObject menuDialogRequest;

	// Mini-games
	public minigame.MiniGameObjects miniGameObjComponent;
	public GameObject miniGameObject;

	private static string ENABLE_LOGGING_ANDROID = "enable_logging";
	public bool dialogShown = false;
	private dialogrequest.AppsDialogRequest menuDialogComponent;
	private SlotsServerRequest request;
	private int counter;
	private float[] miniGameWinings;
	private AudioSource winSource, winningsSource, loseSource ;
	private int adCounter = 0;
	/// <summary>
	/// Set by checkShowMiniGame so that a tap which skips a payout does not open a second
	/// mini-game.
	/// </summary>
	private bool minigameShown = false;
	
	private void Awake() {
		// Activating and then deactivating the menu dialog runs its components' Awake before it is
		// first opened.
		this.menuDialogRequest.SetActive(true);
		this.menuDialogRequest.SetActive(false);
		
		winSource = AddAudio ("sounds/win", false, true, 1.0f);
		loseSource = AddAudio ("sounds/lose", false, true, 1.0f);
		buttonSource = AddAudio ("sounds/button", false, true, 1.0f);
		reelSpinSource = AddAudio ("sounds/spin", false, true, 1.0f);
		reelStopSource = AddAudio ("sounds/reel_stop", false, true, 1.0f);
		
		this.menuDialogComponent = menuDialogRequest.GetComponent<dialogrequest.AppsDialogRequest>();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		this.request = gameObject.GetComponent<SlotsServerRequest> ();

		MySingleton<AndroidAdMobController>.Instance.LoadAds();
		
		miniGameObjComponent = miniGameObject.GetComponent<minigame.MiniGameObjects>();
		// Mini-games report through static events; OnWin carries the credit change at index 0.
		minigame.MiniGameObjects.OnWin += HandleOnWin;
		minigame.MiniGameObjects.OnCancel += HandleCancelMiniGame;
		this.isRunning = false;
		
		creditTextMesh = this.textCreditObject.GetComponent<TextMesh>();
		betTextMesh = this.textBetObject.GetComponent<TextMesh>();
		paidTextMesh = this.textPaidObject.GetComponent<TextMesh>();
		creditTextMesh.text = SlotsPreferences.Instance.Credits + string.Empty;
		
		for(int i = 0; i < reelObjects.Length; i++) {
			this.wheels[i] = this.reelObjects[i].GetComponent<Wheel>();
			this.wheels[i].RotationFinishedListener = this;
		}
		reelsResult = new string[3];
		
		resultChecker = new ResultChecker ();
		resultChecker.loadTable (6);
		SpriteRenderer soundSprite = soundButton.GetComponent<SpriteRenderer>();
		
		// Sound 0 means muted, and playSound plays only when it is 1.
		if(SlotsPreferences.Instance.Sound == 0) {
			soundSprite.sprite = Resources.Load<Sprite> ("ui/button_audio");
			ambienceAudioSource.Stop();
		} else {
			soundSprite.sprite = Resources.Load<Sprite> ("ui/button_audio_off");
			ambienceAudioSource.Play();
		}
	}
	
	/// <summary>
	/// Clears both locks and closes the mini-game without touching credits.
	/// </summary>
	private void HandleCancelMiniGame() {
		this.isRunning = false;
		this.dialogShown = false;
		miniGameObjComponent.CloseMiniGame();
	}

	private void HandleOnWin(float[] amount) {
		dialogShown = false;
		miniGameWinings = amount;
		// Operate mini game winings
		if (amount[0] > 0) {
			// Stored credits get the final value at once, while initialCredits keeps the old
			// balance for the coroutine to count from.
			initialCredits = SlotsPreferences.Instance.Credits;
			SlotsPreferences.Instance.Credits += amount[0];
			StartCoroutine("ScoreMiniGameCoroutine");
		} else if (amount[0] < 0) {
			initialCredits = SlotsPreferences.Instance.Credits;
			SlotsPreferences.Instance.Credits += amount[0];
			// A loss larger than the balance leaves stored credits at zero, but the coroutine
			// still counts the full amount down on screen before updateCredits shows the stored
			// value.
			if (SlotsPreferences.Instance.Credits < 0) {
				SlotsPreferences.Instance.Credits = 0;
			}
			StartCoroutine("DecScoreMiniGameCoroutine");
		} else {
			mWinning = 0;
			updateCredits();
			miniGameObjComponent.CloseMiniGame();
			isRunning = false;
		}
	}
	
	private void updateCamera() {
		//Target width
    	float gameplayAspectRatio = Camera.main.rect.width / Camera.main.rect.height;

    	//Scale factor
    	float windowAspectRatio = (float)Screen.width / Screen.height;
		Camera.main.orthographicSize = Camera.main.orthographicSize * (gameplayAspectRatio / windowAspectRatio);

	}

	public void setDialogShown(bool shown) {
		this.dialogShown = shown;	
	}
	IEnumerator DecScoreMiniGameCoroutine() {
		float soundDuration = 1.358f;
		yield return new WaitForSeconds(1.5f);
		if (loseSource == null) {
			loseSource = AddAudio ("sounds/lose", false, true, 1.0f);
		}
		playSound(loseSource);
		miniGameObjComponent.CloseMiniGame();

		mWinning = miniGameWinings[0];
		// Example: a loss of 200 gives 200 × 0.02 / 1.358 ≈ 2.9, truncated to 2, so the display
		// drops in 100 steps of 0.01 s.
		int decreaseAmount = (int)(Math.Abs(mWinning) * 0.02f/soundDuration);
		if (decreaseAmount < 1) {
			decreaseAmount = 1;
		}
		while (mWinning < 0) {
			mWinning += decreaseAmount;
			initialCredits -= decreaseAmount;
			creditTextMesh.text = initialCredits + string.Empty;
			yield return new WaitForSeconds(0.01f);
		}
		updateCredits();
		isRunning = false;
	}
	
	IEnumerator ScoreMiniGameCoroutine() {
		yield return new WaitForSeconds(1.5f);
		
		miniGameObjComponent.CloseMiniGame();
		playSound(winSource);
		
		// The mini-game amount is added to whatever mWinning already holds, and the total is shown
		// as paid.
		mWinning += miniGameWinings[0];
		paidTextMesh.text = mWinning + string.Empty;
		yield return new WaitForSeconds(0.9f);
		
		float noCalls = 12.5f;
		// The step is about a twelfth of the win, and the shown credits rise by the step.
		int increaseAmount = (int)(Math.Abs(mWinning)/noCalls);
		if (increaseAmount < 1) {
			increaseAmount = 1;
		}
		// A win of 100 gives a step of 8 and takes 13 steps, showing 104 above the old balance;
		// updateCredits then shows the stored balance, which already includes the win.
		while(mWinning > 0.1f) {
			mWinning -= increaseAmount;
			initialCredits += increaseAmount;
			winningsAdded += 1;
			creditTextMesh.text = initialCredits + string.Empty;
			yield return new WaitForSeconds(0.08f);
		}
		updateCredits();
		isRunning = false;
	}
	
	void Start () {
		if(SlotsPreferences.Instance.PlayerPrefsFirstTime) {
			SlotsPreferences.Instance.switchUser("Guest");
			SlotsPreferences.Instance.User = "Guest";
			SlotsPreferences.Instance.PlayerPrefsFirstTime = false;
		}
	
		if(SlotsPreferences.Instance.HasLogInGplus) {
			MySingleton<playgames.GameManager>.Instance.Authenticate();
		}

		winSource = AddAudio ("sounds/win", false, true, 1.0f);
		// This source loops, so ScoreCoroutine and StopCreditTransfer have to stop it themselves.
		winningsSource = AddAudio ("sounds/moving_win_to_credit", true, true, 1.0f);
		
		MySingleton<UnityAdsExample>.Instance.PointsCallback = this.HandleTapPointsEarned;
	}
	
	private void OnApplicationFocus(bool resumed) {
		// Losing focus saves external data, and regaining it reads that data back.
		if(!resumed) {
			SlotsPreferences.Instance.saveExternalData();
		} else {
			SlotsPreferences.Instance.tryReadExternalData();
		}
	}
	
	/// <summary>
	/// Adds reward points to stored credits and shows them in a message that closes after two
	/// seconds. If the menu dialog is open, its own counter animates the points too.
	/// </summary>
	public void HandleTapPointsEarned(int points) {
		if(menuDialogComponent.gameObject.activeInHierarchy) {
			menuDialogComponent.StartWinningsCounter(points);
		}
		
		SlotsPreferences.Instance.Credits = SlotsPreferences.Instance.Credits + points;
		updateCredits();
		showMessage("credits have been added to your account", string.Empty + points, MessageDialog.MessageType.OK);
		StartCoroutine("closeCreditsMessage");
	}
	
	public void showMessage(string message, string title, MessageDialog.MessageType type, bool blurBg = true) {
		messageDialog.Message = message;
		messageDialog.Title = title;
		messageDialog.Type = type;
		messageDialog.BlurBg = blurBg;
		messageDialog.gameObject.SetActive(true);
		// Every message hides itself after two seconds through closeCreditsMessage.
		this.StartCoroutine("closeCreditsMessage");
	}

	IEnumerator closeCreditsMessage() {
		yield return new WaitForSeconds(2);
		this.hideMessage();
	}
	
	public void hideMessage() {
		if(messageDialog.gameObject.activeInHierarchy) {
			messageDialog.gameObject.SetActive(false);
		}
	}
	
	public void HandleSpendTapPointsSucceeded(int points) {
	
	}

	void Update () {
		if (Input.GetMouseButtonDown(0)) {
			// On mobile a touch also raises mouse button 0. Physics2D.OverlapPoint returns one
			// collider at the point, or null if nothing is there.
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
			Vector2 tappedPoint = new Vector2(mousePosition.x, mousePosition.y);

			// Check which element's collider was hit.
			Collider2D collider = Physics2D.OverlapPoint (tappedPoint);
			if (collider != null) {
				ProcessHit(collider);					
			}
		}
		this.processBackPress();
	}
	
	private void processBackPress(){
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// With a dialog open, Escape cancels a running mini-game or else closes the menu and
			// exit dialogs; with none open, it shows the exit dialog and blocks taps.
			if(dialogShown) {
				if(miniGameObjComponent.gameObject.activeInHierarchy) {
					HandleCancelMiniGame();
				} else {
					removeHUD();
				}
			} else {
				++adCounter;
				this.exitDialogComponent.gameObject.SetActive(true);
				this.dialogShown = true;
			}
		}
	}

	public void onExitConfirm() {
	}

	private void ProcessHit(Collider2D collider) {
		if(this.dialogShown) {
			return;
		}
		
		// A tap during a payout count skips the animation and shows the final balance. The
		// mini-game check follows so that skipping cannot avoid it, and a mini-game it opens keeps
		// the spin locked.
		if(this.mWinning > 0 && this.isRunning) {
			StopCreditTransfer();
			if(!this.minigameShown) {
				checkShowMiniGame();
			}
		}
		switch(collider.gameObject.name) {
		case bSpin:
			// A spin needs a positive bet, enough credits and nothing running. The bet is taken
			// from stored credits after startGame has set isRunning.
			if(this.betSum > 0 && SlotsPreferences.Instance.Credits - this.betSum >= 0 && !this.isRunning) {
				playSound (buttonSource);
				this.startGame();
				SlotsPreferences.Instance.Credits -= this.betSum;
				this.creditTextMesh.text = SlotsPreferences.Instance.Credits + string.Empty;
			}
			break;
		case bBetOne:
			if(!this.isRunning) {
				playSound (buttonSource);
				// With maxBet 3 this cycles 1→2→3→1: below maxBet it adds one, otherwise it
				// subtracts maxBet − 1. A fractional 2.5 goes to 3.5 and then 1.5.
				this.betSum += this.betSum < this.maxBet? 1 : -this.maxBet + 1;
				this.betTextMesh.text = this.betSum + string.Empty;
			}
			break;
		case bBetMax:
			if(!this.isRunning) {
				playSound (buttonSource);
				// Bet max picks the smaller of maxBet and the balance and spins at once. With 0
				// credits the bet becomes 0 and no spin starts.
				this.betSum = SlotsPreferences.Instance.Credits >= this.maxBet? this.maxBet : SlotsPreferences.Instance.Credits;
				this.betTextMesh.text = this.betSum + string.Empty;
				
				if(this.betSum > 0 && SlotsPreferences.Instance.Credits - this.betSum >= 0) {
					playSound (buttonSource);
	            	this.startGame();
	            	SlotsPreferences.Instance.Credits -= this.betSum;
					this.creditTextMesh.text = SlotsPreferences.Instance.Credits + string.Empty;
	        	}
			}
			break;
		case bAudio:
			// The sound toggle is not gated by isRunning and works mid-spin.
			toggleSound(collider);
			playSound (buttonSource);
			break;
		case bMenu:
			if(!this.isRunning) {
				this.showMenuDialog();	
			}
			break;
		}
	}
	
	public float GiveCreditBonus() {
		if(checkFreeCoinsPeriod()) {
			// FreeCoinsIndex advances modulo 4, and a wrap to 0 is bumped to 1. Starting from 1,
			// gifts run 250, 500, 750, 250 and so on; an index of 0 at the first call gives 0.
			float FreeCoinResult = 250 * SlotsPreferences.Instance.FreeCoinsIndex;
			SlotsPreferences.Instance.FreeCoinsIndex = (short) ((SlotsPreferences.Instance.FreeCoinsIndex + 1) % 4);
			SlotsPreferences.Instance.Credits += FreeCoinResult;
			this.updateCredits();
			this.paidTextMesh.text = FreeCoinResult + string.Empty;
			// Stored in milliseconds from DateTime ticks, the same unit checkFreeCoinsPeriod
			// compares against.
			SlotsPreferences.Instance.LastTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
			if(SlotsPreferences.Instance.FreeCoinsIndex == 0) {
				SlotsPreferences.Instance.FreeCoinsIndex += 1;
			}
			return FreeCoinResult;
		} else {
			return 0;
		}

	}

	
	private void showMenuDialog() {
		menuDialogRequest.SetActive(true);
		dialogShown = true;
	}
	
	private void toggleSound(Collider2D Collider) {
		SpriteRenderer soundSprite = Collider.GetComponent<SpriteRenderer>();
		// Flips Sound between 0 and 1. Turning sound on mid-spin restarts the reel spin sound.
		SlotsPreferences.Instance.Sound = (SlotsPreferences.Instance.Sound + 1) % 2;
		
		if(SlotsPreferences.Instance.Sound == 0) {
			if(this.reelSpinSource.isPlaying) {
				this.reelSpinSource.Stop();
			}
			soundSprite.sprite = Resources.Load<Sprite> ("ui/button_audio");
			ambienceAudioSource.Stop();
		} else {
			if(this.isRunning) {
				this.reelSpinSource.Play();
			}
			ambienceAudioSource.Play();
			soundSprite.sprite = Resources.Load<Sprite> ("ui/button_audio_off");
		}
	}
	
	private void startGame() {
		reelCount = 0;
		isRunning = true;
		playReelSpin();

		ArrayList payline;
		// With no payline, each wheel gets ResultIndex -1. Otherwise entry i goes to wheel i,
		// unboxed as int, so the ArrayList must hold at least three boxed ints.
		resultChecker.getWinResult(SlotsPreferences.Instance.SpinCount,out payline);
		if(payline==null){

			for(int i = 0; i < this.wheels.Count(); i++) {
				this.wheels[i].ResultIndex = -1;
				this.wheels[i].doSpin();
			}

		}else{

			for(int i = 0; i < this.wheels.Count(); i++) {
				this.wheels[i].ResultIndex = (int)payline[i];
				this.wheels[i].doSpin();
			}
		}


		this.paidTextMesh.text = "0";

		// The count goes up after the result is drawn, so checkMiniGame later tests the new value;
		// past 100000000 it wraps to 0, which checkMiniGame never triggers on.
		SlotsPreferences.Instance.SpinCount = SlotsPreferences.Instance.SpinCount + 1;
		if(SlotsPreferences.Instance.SpinCount > 100000000)
			SlotsPreferences.Instance.SpinCount = 0;
	}
	
	private void playReelSpin() {
		// Stopping first makes the spin sound restart from the beginning on each spin.
		if(this.reelSpinSource.isPlaying) {
			this.reelSpinSource.Stop();
		}
		this.playSound(reelSpinSource);
	}
	
	private AudioSource AddAudio (AudioClip clip, bool loop, bool playAwake, float vol) {
		// Each call adds another AudioSource component to this GameObject.
		AudioSource newAudio = this.gameObject.AddComponent<AudioSource>();
		newAudio.clip = clip;
		newAudio.loop = loop;
		newAudio.playOnAwake = playAwake;
		newAudio.volume = vol;
		return newAudio;
	}
	
	private AudioSource AddAudio (string clipName, bool loop, bool playAwake, float vol) {
			AudioSource newAudio = this.gameObject.AddComponent<AudioSource>();
			newAudio.clip = Resources.Load<AudioClip> (clipName);
			newAudio.loop = loop;
			newAudio.playOnAwake = playAwake;
			newAudio.volume = vol;
			return newAudio;
	}
	
	IEnumerator ScoreCoroutine(){
		yield return new WaitForSeconds(0.9f);
		playSound(this.winningsSource);
		int decreaseAmount = 1;
		// The win is moved one credit per 0.08 s step. Credits were already added in
		// onRotationFinished, so this only animates the display from the balance before the win.
		this.initialCredits = SlotsPreferences.Instance.Credits - this.mWinning;
		// The subtraction happens in the loop test. A win of 5 shows paid 4, 3, 2, 1 and adds 4 on
		// screen, and updateCredits then shows the full stored balance.
		while ((this.mWinning -= decreaseAmount) > 0.1f) {
			initialCredits += decreaseAmount;
			creditTextMesh.text = initialCredits + string.Empty;
			paidTextMesh.text = mWinning + string.Empty;
			yield return new WaitForSeconds(0.08f);
		}
		winningsSource.Stop();
		updateCredits();
		this.mWinning = 0;
		paidTextMesh.text = this.mWinning + string.Empty;
		
		// A mini-game opened here sets dialogShown, which keeps ProcessHit blocked even after
		// isRunning clears below.
		checkShowMiniGame();
		
		isRunning = false;
	}
	
	public void StopCreditTransfer() {
		winningsSource.Stop();
		// StopCoroutine by name halts the coroutines started with StartCoroutine by the same name.
		// Stored credits already hold the final value, so updateCredits shows the end result.
		StopCoroutine("ScoreCoroutine");
		StopCoroutine("DecScoreMiniGameCoroutine");
		StopCoroutine("ScoreMiniGameCoroutine");
		StopCoroutine("WinLinesCoroutine");
		paidTextMesh.text = "0";
		mWinning = 0;
		updateCredits();
		isRunning = false;
	}
	
	public void checkShowMiniGame() {
		if(checkMiniGame()) {
			minigameShown = true;
			// NextMiniGame moves 0→1→2 with each mini-game shown and then stays at 2, so later
			// checks keep using that tier modulo the tier count.
			if (SlotsPreferences.Instance.NextMiniGame < 1) {
				SlotsPreferences.Instance.NextMiniGame = 1;
			} else if (SlotsPreferences.Instance.NextMiniGame < 2) {
				SlotsPreferences.Instance.NextMiniGame = 2;
			} else if (SlotsPreferences.Instance.NextMiniGame > 2) {
				SlotsPreferences.Instance.NextMiniGame = 2;
			}
			isRunning = true;
			this.showMiniGame();
		} else {
			minigameShown = false;
		}

	}

	public void showMiniGame() {
		dialogShown = true;
		int minigame = 0;
		// When the order is missing or used up, 1 to 5 are shuffled into a new order. Each
		// mini-game then comes up once in every five shown.
		if (SlotsPreferences.Instance.MiniGameOrder == null || SlotsPreferences.Instance.MiniGameOrder.Length <= SlotsPreferences.Instance.NextMiniGamePosition) {
			float[] orderArray  = {1,2,3,4,5};
			SlotsPreferences.Instance.NextMiniGamePosition = 0;
			MyUtils.shuffleArray(orderArray);
			SlotsPreferences.Instance.MiniGameOrder = orderArray.Select(x=>(int)x).ToArray();
		}
		minigame = SlotsPreferences.Instance.MiniGameOrder[SlotsPreferences.Instance.NextMiniGamePosition++];
		
		this.miniGameObjComponent.setMiniGame(minigame);
		this.miniGameObjComponent.Init();
		this.miniGameObjComponent.ShowMiniGame();
	}
	
	public bool checkMiniGame() {
		int spinCount = SlotsPreferences.Instance.SpinCount;
		// The spin count must be a positive multiple of the current tier. For example, if the
		// selected tier is 20, spins 20, 40 and 60 trigger.
		if(spinCount > 0 && spinCount % SlotsPreferences.Instance.miniGameTiers[SlotsPreferences.Instance.NextMiniGame % SlotsPreferences.Instance.miniGameTiers.Length] == 0) {
			return true;
		} else {
			return false;
		}
	}
	
	public void playSound(AudioSource soundSource) {
		if(SlotsPreferences.Instance.Sound == 1) {
			// Plays only while sound is on.
			soundSource.PlayDelayed(0.0f);
		}
	}
	
	public void showHUD(int dialogId, ICollection responseData) {
	
	}

	public void removeHUD(){
		// Hides the menu and exit dialogs and lets taps through again.
		dialogShown = false;
		menuDialogRequest.SetActive(false);
		exitDialogComponent.gameObject.SetActive(false);
	}
	
	public void updateCredits() {
		creditTextMesh.text = SlotsPreferences.Instance.Credits + string.Empty;
	}

	//free Coins
	public bool checkFreeCoinsPeriod() {
		// Free coins are due once more than RechargePeriod milliseconds have passed since
		// LastTime; exactly RechargePeriod still returns false.
		long timeLeft = SlotsPreferences.Instance.RechargePeriod - ((DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) - SlotsPreferences.Instance.LastTime);

		if(timeLeft < 0) {
			return true;
		} else {
			return false;
		}
	}

	public void onRotationFinished(string item) {
		// Symbols are stored in the order the reels stop, not by wheel index.
		this.reelsResult[reelCount ++] = item;
		// Reset on every reel stop, so the win branch below can only fire on the third.
		mWinning = 0;
		if(reelCount == 3) {
			// processResult gets one row of three symbols and the bet minus one, so bets 1, 2 and
			// 3 pass 0, 1 and 2.
			mWinning = resultChecker.processResult(new string[1][]{reelsResult}, betSum - 1.0f);
			paidTextMesh.text = mWinning + string.Empty;
			creditTextMesh.text = SlotsPreferences.Instance.Credits + string.Empty;
			reelSpinSource.Stop();
		}

		playSound(reelStopSource);
			
		if(mWinning > 0) {
			playSound(winSource);
		 	// Stored credits get the win at once; ScoreCoroutine only animates the display from
		 	// the balance before the win.
		 	SlotsPreferences.Instance.Credits += mWinning;
			StartCoroutine("ScoreCoroutine");
			// Wins of 1000 or more use the third animation, 50 to 999 the second, and anything
			// smaller the first.
			if(mWinning >= 1000) {
				this.winAnimations[2].scaleUp();
			} else if(mWinning >= 50) {
				this.winAnimations[1].scaleUp();
			} else {
				this.winAnimations[0].scaleUp();
			}
		} else {
			// A losing spin ends at the third reel; the mini-game check runs before isRunning
			// clears.
			if(reelCount == 3) {
				checkShowMiniGame();
				isRunning = false;
			}
		}
		
	}

}
