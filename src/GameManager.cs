/*
 * Runs one play session as a state machine and handles the spawning inside it. Update dispatches
 * on currentGameState to a per-state input or gameplay routine. ChangeGameState turns off the
 * outgoing state's UI panel, turns on the new one, and for the active state resets the session
 * through GameStart. During active play a countdown timer drives a danger level that only rises,
 * and that level scales treasure-site pacing, loot tables and enemy counts. Public methods let
 * other components add score or time, report hits, remove sites, end the game, and read the
 * blended background colour.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameManager : MonoBehaviour {

	//===========================================================
	// Instance Variables
	//===========================================================			

	EGameState currentGameState;

	//-----------------------------------------

	private float _fTimeRemaining;
	/// <summary>
	/// Exposed as getter methods rather than properties; the value falls by frame time only in
	/// active play outside the tutorial, falls in PlayerWasHit and rises in AddTime.
	/// </summary>
	public float TimeRemaining()
	{
		return _fTimeRemaining;
	}

	//-----------------------------------------

	private int _iScore;
	/// <summary>
	/// Changes only through AddScore and is reset to zero in GameStart.
	/// </summary>
	public int Score()
	{
		return _iScore;
	}

	//-----------------------------------------

	int _iDangerQuotientInternal;

	//-----------------------------------------

	public PlayerController thePlayer;

	//===========================================================
	// Section: Ook Juice
	//===========================================================

	[Header("Ook Juice")]
	[Space(18)]

	public Color color_Sky;					
	public Color color_Ground;					

	/// <summary>
	/// Returned by GetBackgroundColor; set to the ground colour in Start and at every new game,
	/// then blended by the transition coroutines.
	/// </summary>
	Color color_CurrentBackground;


	// treasure sites spawning
	public GameObject Prefab_TreasureLoc;
	/// <summary>
	/// Accumulates scaled frame time since the last spawn and is compared against fNextSpawnTime;
	/// both are reset whenever anything spawns.
	/// </summary>
	float fTimeSinceLastSpawn;
	float fNextSpawnTime;

	/// <summary>
	/// Tracks treasure sites only, not dreadnoughts; its count caps spawning at five and forces an
	/// immediate spawn when it is empty.
	/// </summary>
	List<TreasureLocationComponent> spawnedTreasureLocations;	

	//===========================================================
	// Section: Song And Dance
	//===========================================================

	[Header("Song And Dance")]
	[Space(18)]

	public GameObject Prefab_GoldDebris;

	//-----------------------------------------

	public bool bStartGameAssembly;

	//-----------------------------------------

	public bool bTutorialMode;
	/// <summary>
	/// Cleared in GameStart; once true, UpdateTutorialMode starts counting down fTutorialTimer.
	/// </summary>
	public bool bHasChangedShapesInTutorial;


	//===========================================================
	// Section: Gameplay
	//===========================================================

	public float StartingGameTime = 180f;

	[Header("Gameplay")]
	[Space(18)]

	public float SecondsLostOnJetHit = 10f;
	public float SecondsLostOnTankHit = 2f;

	[Space(18)]
	[Header("Treasure Location Spawning")]

	public Vector2 MinMax_TimeBetweenSpawns = new Vector2(45f, 60f);
	/// <summary>
	/// The x and y components are used as min and max for Random.Range, in world units from the
	/// player.
	/// </summary>
	public Vector2 MinMax_SpawnDistance = new Vector2(400f, 1200f);

	//-----------------------------------------

	float fTutorialTimer;

	//-----------------------------------------

	// UI Elements
	UI_Main ui_Main;
	UI_GameOver ui_GameOver;
	UI_Menu ui_Menu;
	UI_HowToPlay ui_HowToPlay;
	UI_Leaderboards ui_Leaderboards;

	//-----------------------------------------

	int iNumDreadnaughtsSpawned;

	//-----------------------------------------

	public string strPlayerHighScoreName;

	//===========================================================
	// Monobehaviour Methods
	//===========================================================

	void Awake()
	{
		// Created here as well as in GameStart so RemoveTreasureLocation has a list before the
		// first game.
		spawnedTreasureLocations = new List<TreasureLocationComponent>();
		// Each lookup needs a scene object with exactly this name carrying the component; Find
		// returns null otherwise and GetComponent then throws.
		ui_Main = GameObject.Find("UI_Main").GetComponent<UI_Main>();
		ui_Menu = GameObject.Find("UI_Menu").GetComponent<UI_Menu>();
		ui_GameOver = GameObject.Find("UI_GameOver").GetComponent<UI_GameOver>();
		ui_HowToPlay = GameObject.Find("UI_HowToPlay").GetComponent<UI_HowToPlay>();
		ui_Leaderboards = GameObject.Find("UI_Leaderboards").GetComponent<UI_Leaderboards>();

        TM_LeaderboardManager.SetDreamloURLBase("YOUR_DREAMLO_PRIVATE_CODE");
    }

	//-----------------------------------------

	void Start() 
	{
		// Runs in Start, after Awake has cached the UI references that ChangeGameState switches on
		// and off.
		ChangeGameState(EGameState.attract_screen);

		color_CurrentBackground = color_Ground;
	}

	//===========================================================
	// Game State Stuff and Transitions 
	//===========================================================

	void GameStart()
	{
		// player stuff
		if(thePlayer != null)
		{
			// A player from an earlier game was deactivated by GameOver, so it is switched back
			// on; the first game finds it by name instead.
			thePlayer.gameObject.SetActive(true);
		}
		else
		{
			thePlayer = GameObject.Find("Player").GetComponent<PlayerController>();
		}
		// Both branches above must leave thePlayer set, since it is used unconditionally from here
		// on.
		thePlayer.PrepareForNewGame();
		// Replacing the list drops references to sites that GameOver destroyed.
		spawnedTreasureLocations = new List<TreasureLocationComponent>();

		_fTimeRemaining = StartingGameTime; 

		_iScore = 0;
		// Unlocks scoring, which GameOver locked.
		bScoreLocked = false;
		// GetGameDangerQuotient never lowers this value, so it must be reset here for each game to
		// start at level 1.
		_iDangerQuotientInternal = 1;

		iNumDreadnaughtsSpawned = 0;

		color_CurrentBackground = color_Ground;

		// spawn starting collectables
		Vector3 vSpawnPt = thePlayer.transform.position;
		// The += inside each argument moves vSpawnPt cumulatively: from the origin, the first pass
		// places the square at (40,0), the circle at (-40,0) and the triangle at (-40,120). Each
		// pass ends 40 left and 120 up from where it began, and the desired times grow by 0.2 per
		// pass.
		for(int i=0; i<3; i++)
		{
			SpawnSpecificCollectableAt("collectable_square", vSpawnPt += new Vector3(40f, 0f, 0f), 1f + i * 0.2f);
			SpawnSpecificCollectableAt("collectable_circle", vSpawnPt += new Vector3(-80f, 0f, 0f), 2f + i * 0.2f);
			SpawnSpecificCollectableAt("collectable_triangle", vSpawnPt += new Vector3(0f, 120f, 0f), 3f + i * 0.2f);
		}
		// Checked every active frame until the player reports it has assembled.
		bStartGameAssembly = true;
		
		// setup tutorial mode
		bTutorialMode = true;
		bHasChangedShapesInTutorial = false;
		// Counts down only after bHasChangedShapesInTutorial becomes true.
		fTutorialTimer = 10f;

		ui_Main.SetDisplayTime(_fTimeRemaining);
	}

	//-----------------------------------------

	void Update() 
	{
		// A state without a case here does no per-frame work.
		switch(currentGameState)
		{
			case EGameState.attract_screen:
				UpdateAttract();
			break;

			case EGameState.active:
				UpdateActive();
			break;

			case EGameState.game_over:
				UpdateGameOver();
			break;

			case EGameState.how_to_play:
				UpdateHowToPlay();
			break;

			case EGameState.leaderboards:
				UpdateLeaderboards();
			break;
		}
	}

	//-----------------------------------------

	void UpdateHowToPlay()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ChangeGameState(EGameState.attract_screen);
		}
		else if(ui_HowToPlay.fDelayBeforeNextScreen <= 0f && Input.anyKey)
		{
			// Entering active runs GameStart through ChangeGameState; the delay check stops a key
			// still held from the menu from skipping this screen at once.
			ChangeGameState(EGameState.active);
		}
	}

	//-----------------------------------------

	void UpdateLeaderboards()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ChangeGameState(EGameState.attract_screen);
		}
		else if(Input.GetKeyDown(KeyCode.LeftArrow))
		{
			// Left and right arrows page the leaderboard through its own click handlers.
			ui_Leaderboards.OnClick_Back();
		}
		else if(Input.GetKeyDown(KeyCode.RightArrow))
		{
			ui_Leaderboards.OnClick_Forward();
		}
	}

	//-----------------------------------------

	void UpdateGameOver()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape quits; nothing in this method leaves the game-over state.
			Application.Quit();
		}
	}

	//-----------------------------------------

	void UpdateAttract()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
		else if(Input.GetKeyDown(KeyCode.L))
		{
			ChangeGameState(EGameState.leaderboards);
		}
		else if(Input.anyKey)
		{
			// L and Escape are tested first with GetKeyDown, so any other held key goes to
			// how-to-play.
			ChangeGameState(EGameState.how_to_play);
		}
	}

	//-----------------------------------------

	void UpdateActive()
	{
		// The game clock and treasure spawning are frozen for the whole tutorial.
		if(bTutorialMode)
		{
			UpdateTutorialMode();
		}
		else
		{
			_fTimeRemaining -= Time.deltaTime;

			UpdateTreasureLocations();
		}

		// is the start game assembly still active?
		if(bStartGameAssembly)
		{
			// The flag mirrors the player's report each frame, so the debris burst below fires
			// only on the frame it turns false.
			bStartGameAssembly = thePlayer.NotStartGameAssembledYet();
			if(!bStartGameAssembly)
			{
				// spawn some debris for the ol' snazz effect
				for(int i=0; i<50; i++)
				{
					// Fifty debris objects start at the player's position and each is launched by
					// its own component.
					GameObject goldDebris = Instantiate<GameObject>(Prefab_GoldDebris);
					goldDebris.transform.position = thePlayer.transform.position;

					DebrisComponent heyThisIsGoingToBeCool = goldDebris.GetComponent<DebrisComponent>();
					heyThisIsGoingToBeCool.Launch();
				}
			}
		}
	}

	/// <summary>
	/// The tutorial ends on either of two conditions: the player moves more than 40 units from the
	/// origin, or 10 seconds pass after the first shape change.
	/// </summary>
	void UpdateTutorialMode()
	{
		Vector3 vPlayerPos = thePlayer.transform.position;
		// Z is zeroed so depth does not count; the squared length is compared with 1600 to avoid a
		// square root.
		vPlayerPos.z = 0f;
		if(vPlayerPos.sqrMagnitude > 40f * 40f)
		{
			EndTutorialMode();
		}

		if(bHasChangedShapesInTutorial)
		{
			fTutorialTimer -= Time.deltaTime;
			if(fTutorialTimer <= 0f)
			{
				EndTutorialMode();
			}
		}
	}

	//-----------------------------------------

	public bool ChangeGameState(EGameState newState) {

		// Re-requesting the current state does nothing, so a second request for active does not
		// rerun GameStart; the method returns true on every path.
		if(newState == currentGameState)
		{
			return true;
		}

        // TURN OFF UI FOR CURRENT STATE
		if (currentGameState == EGameState.game_over) {
			ui_GameOver.TurnOff ();
		}
        else if (currentGameState == EGameState.attract_screen)
        {
			ui_Menu.TurnOff ();
		}
        else if (currentGameState == EGameState.active)
        {
			ui_Main.TurnOff ();
		}
        else if (currentGameState == EGameState.how_to_play)
        {
			ui_HowToPlay.TurnOff ();
		}
        else if (currentGameState == EGameState.leaderboards)
        {
			ui_Leaderboards.TurnOff ();
		}

        // TURN ON UI FOR NEW STATE
        switch (newState) 
		{
			case EGameState.attract_screen:
				ui_Menu.TurnOn();
			break;

			case EGameState.active:		
				ui_Main.TurnOn();
				// GameStart runs before currentGameState is updated, so inside it the previous
				// state is still current.
				GameStart();		
			break;

			case EGameState.game_over:
				ui_GameOver.TurnOn();
			break;

			case EGameState.how_to_play:
				ui_HowToPlay.TurnOn();
			break;

			case EGameState.leaderboards:
				ui_Leaderboards.TurnOn();
			break;
		}

		currentGameState = newState;
		return true;
	}
		
	//-----------------------------------------

	public int GetGameDangerQuotient()
	{
		// Thresholds on remaining time: 120 or more gives 1, below 120 gives 2, below 90 gives 3
		// and below 30 gives 4. Because AddTime can raise the clock, the Max below keeps the level
		// from dropping: at 25 s it is 4, and after gaining 20 s to reach 45 s it still returns 4.
		// Every call can therefore raise the stored level.
		int iCurrentDQ = 1;
		if(_fTimeRemaining < 30f)
		{
			iCurrentDQ = 4;
		}
		else if(_fTimeRemaining < 90f)
		{
			iCurrentDQ = 3;
		}
		else if(_fTimeRemaining < 120f)
		{
			iCurrentDQ = 2;
		}
		// make sure it is always incrementally raised as high as it gets - NO LOWERING
		_iDangerQuotientInternal = Mathf.Max(_iDangerQuotientInternal, iCurrentDQ);

		return _iDangerQuotientInternal;
	}


	//===========================================================
	// Actual Game Related Functions 
	//===========================================================

	void UpdateTreasureLocations() 
	{
		bool bSpawn = false;
		bool bSpawnDreadnoughtInstead = false;

		// The first dreadnought is forced once the level reaches 4, bypassing the five-site cap;
		// this call also updates the stored level.
		if(iNumDreadnaughtsSpawned == 0 && GetGameDangerQuotient() >= 4)
		{
			bSpawn = true;
			bSpawnDreadnoughtInstead = true;
		}
		else if(spawnedTreasureLocations.Count >= 5)
		{
			// With five tracked sites nothing spawns and the spawn clock stops advancing.
			return;
		}

		if(spawnedTreasureLocations.Count < 1)
		{
			bSpawn = true;
		}
		else
		{
			// The clock runs 1x at 120 s or more, 3x below 120, 5x below 60 and 7x below 30. With
			// the default 45–60 s gap, a site appears every 6.4–8.6 real seconds once under 30 s.
			fTimeSinceLastSpawn += Time.deltaTime;

			// accelerate the rate of spawn as we get to the end
			if(_fTimeRemaining < 120f)
			{
				fTimeSinceLastSpawn += Time.deltaTime * 2f;
			}
			if(_fTimeRemaining < 60f)
			{
				fTimeSinceLastSpawn += Time.deltaTime * 2f;
			}
			if(_fTimeRemaining < 30f)
			{
				fTimeSinceLastSpawn += Time.deltaTime * 2f;
			}

			if(fTimeSinceLastSpawn > fNextSpawnTime)
			{
				bSpawn = true;
				// small chance of a dreadnought in the final seconds
				if(_fTimeRemaining < 30f  && UnityEngine.Random.value < 0.05f)
				{
					bSpawnDreadnoughtInstead = true;
				}
			}
		}

		if(bSpawn)
		{
			// A fresh threshold is drawn on every spawn, dreadnought or site.
			fNextSpawnTime = UnityEngine.Random.Range(MinMax_TimeBetweenSpawns.x, MinMax_TimeBetweenSpawns.y);
			fTimeSinceLastSpawn = 0f;

			Vector3 vPlayerPos = thePlayer.transform.position;
			vPlayerPos.z = -1f;
			// Random direction in the XY plane: a point on the unit sphere with z dropped, then
			// renormalized to length 1.
			Vector3 vRand = UnityEngine.Random.onUnitSphere;
			vRand.z = 0f;
			vRand.Normalize();

			if(bSpawnDreadnoughtInstead)
			{
				// A dreadnought is placed 100 units away and is not added to the list, so it never
				// counts toward the cap.
				vPlayerPos += vRand * 100f;
				GameObject goPrefab = Resources.Load<GameObject>("prefabs/enemy_ground_dreadnought");
				GameObject go = GameObject.Instantiate<GameObject>(goPrefab);
				go.transform.position = vPlayerPos;
				iNumDreadnaughtsSpawned++;
			}
			else
			{
				vPlayerPos += vRand * UnityEngine.Random.Range(MinMax_SpawnDistance.x, MinMax_SpawnDistance.y);
				GameObject go = Instantiate<GameObject>(Prefab_TreasureLoc);
				go.transform.position = vPlayerPos;

				TreasureLocationComponent comp = go.GetComponent<TreasureLocationComponent>();
				spawnedTreasureLocations.Add(comp);
			}
		}
	}


	/// <summary>
	/// Removing the site here keeps the cap and empty checks in UpdateTreasureLocations in line
	/// with the live sites.
	/// </summary>
	public void RemoveTreasureLocation(TreasureLocationComponent tlc) 
	{
		if(spawnedTreasureLocations.Contains(tlc))
		{
			spawnedTreasureLocations.Remove(tlc);
		}
	}

	public void SpawnCollectablesFromTreasureHex(Vector3 vPos)
	{
		// The integer Range excludes its maximum, so the roll is 1–20.
		int iRoll = UnityEngine.Random.Range(1, 21);
		// GetGameDangerQuotient only returns 1 through 4, so exactly one table runs.
		switch(GetGameDangerQuotient())
		{
			case 1:
				SpawnLootDQ1(vPos, iRoll);
			break;

			case 2:
				SpawnLootDQ2(vPos, iRoll);
			break;

			case 3:
				SpawnLootDQ3(vPos, iRoll);
			break;

			case 4:
				SpawnLootDQ4(vPos, iRoll);
			break;
		}
	}

	/// <summary>
	/// Level 1 odds: coins 15 in 20 (1–3 coins), triangle 2 in 20, and circle, square and threesome
	/// 1 in 20 each.
	/// </summary>
	void SpawnLootDQ1(Vector3 vPos, int iDieRoll)
	{
		// coin: lots of coins
		if(iDieRoll <= 15)
		{
			SpawnSpecificCollectableAt("collectable_coin", vPos, UnityEngine.Random.Range(1, 4), 1f, 1.5f);
		}
		// shapes: 1 of each
		else if(iDieRoll <= 17)
		{
			SpawnSpecificCollectableAt("collectable_triangle", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll == 18)
		{
			SpawnSpecificCollectableAt("collectable_circle", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll == 19)
		{
			SpawnSpecificCollectableAt("collectable_square", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll == 20)
		{
			SpawnSpecificCollectableAt("collectable_threesome", vPos, 1, 1f, 3.5f);
		}
	}

	/// <summary>
	/// Level 2: coins 14 in 20 with 5–11 coins; a roll of 20 gives one time collectable.
	/// </summary>
	void SpawnLootDQ2(Vector3 vPos, int iDieRoll)
	{
		// coin: lots of coins
		if(iDieRoll <= 14)
		{
			SpawnSpecificCollectableAt("collectable_coin", vPos, UnityEngine.Random.Range(5, 12) , 1f, 2.5f);
		}
		// shapes: 1 of each
		else if(iDieRoll <= 16)
		{
			SpawnSpecificCollectableAt("collectable_triangle", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll == 17)
		{
			SpawnSpecificCollectableAt("collectable_circle", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll == 18)
		{
			SpawnSpecificCollectableAt("collectable_square", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll == 19)
		{
			SpawnSpecificCollectableAt("collectable_threesome", vPos, 1, 3f, 3.5f);
		}
		else if(iDieRoll == 20)
		{
			SpawnSpecificCollectableAt("collectable_time", vPos, 1, 2f, 2.5f);
		}
	}

	/// <summary>
	/// Level 3: coins 12 in 20 with 15–24 coins; each shape 2 in 20; a roll of 20 gives 1–2 time
	/// collectables.
	/// </summary>
	void SpawnLootDQ3(Vector3 vPos, int iDieRoll)
	{
		// coin: lots of coins
		if(iDieRoll <= 12)
		{
			SpawnSpecificCollectableAt("collectable_coin", vPos, UnityEngine.Random.Range(15, 25), 1f, 3.5f);
		}
		// shapes: 1 of each
		else if(iDieRoll <= 14)
		{
			SpawnSpecificCollectableAt("collectable_triangle", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll <= 16)
		{
			SpawnSpecificCollectableAt("collectable_circle", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll <= 18)
		{
			SpawnSpecificCollectableAt("collectable_square", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll == 19)
		{
			SpawnSpecificCollectableAt("collectable_threesome", vPos, 1, 3f, 3.5f);
		}
		else if(iDieRoll == 20)
		{
			SpawnSpecificCollectableAt("collectable_time", vPos, UnityEngine.Random.Range(1, 3), 2f, 2.5f);
		}
	}

	/// <summary>
	/// Level 4: coins 12 in 20 with 35–49 coins; rolls 18–20 give 1–3 time collectables.
	/// </summary>
	void SpawnLootDQ4(Vector3 vPos, int iDieRoll)
	{
		// coin: lots of coins
		if(iDieRoll <= 12)
		{
			SpawnSpecificCollectableAt("collectable_coin", vPos, UnityEngine.Random.Range(35, 50), 1f, 4.5f);
		}
		// shapes: 1 of each
		else if(iDieRoll <= 13)
		{
			SpawnSpecificCollectableAt("collectable_triangle", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll <= 14)
		{
			SpawnSpecificCollectableAt("collectable_circle", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll <= 15)
		{
			SpawnSpecificCollectableAt("collectable_square", vPos, 1, 1f, 1.5f);
		}
		else if(iDieRoll <= 17)
		{
			SpawnSpecificCollectableAt("collectable_threesome", vPos, 1, 3f, 3.5f);
		}
		else if(iDieRoll <= 20)
		{
			SpawnSpecificCollectableAt("collectable_time", vPos, UnityEngine.Random.Range(1, 4), 2f, 2.5f);
		}
	}

	/// <summary>
	/// Spawns iQuantity copies at the same spot, each with its own random time drawn from the float
	/// range; zero or a negative quantity spawns nothing.
	/// </summary>
	public void SpawnSpecificCollectableAt(string strName, Vector3 vLocation, int iQuantity, float fTimeMin, float fTimeMax)
	{
		for(int i=0; i<iQuantity; i++)
		{
			SpawnSpecificCollectableAt(strName, vLocation, UnityEngine.Random.Range(fTimeMin, fTimeMax));
		}
	}

	public void SpawnSpecificCollectableAt(string strName, Vector3 vLocation, float fDesiredTime)
	{
		// Loads the prefab by name from a Resources "prefabs" folder; an unknown name yields null
		// and Instantiate throws.
		GameObject goPrefab = Resources.Load<GameObject>("prefabs/" + strName);
		GameObject go = GameObject.Instantiate(goPrefab);
		go.transform.position = vLocation;

		CollectableComponent collectable = go.GetComponent<CollectableComponent>();
		collectable.LaunchCollectable(Vector3.zero, 15f, fDesiredTime);
	}
		
	/// <summary>
	/// Same planar random-direction method as treasure placement; the distance is uniform in the
	/// range and the result keeps vNearHere's z.
	/// </summary>
	public Vector3 GetLocationNearLocation(Vector3 vNearHere, float fMinRange, float fMaxRange)
	{
		Vector3 vRand = UnityEngine.Random.onUnitSphere;
		vRand.z = 0f;
		vRand.Normalize();

		Vector3 vReturnMe = vNearHere + vRand * UnityEngine.Random.Range(fMinRange, fMaxRange);
		return vReturnMe;
	}

	public Vector3 GetLocationNearLocation(Vector3 vNearHere, Vector2 vRange)
	{
		return GetLocationNearLocation(vNearHere, vRange.x, vRange.y);
	}

	/// <summary>
	/// Worked counts: at level 1 there are no siege tanks or tanks, 4–5 spiders, 5 bats and no
	/// gunships. At level 4 there are 6 siege tanks, 5 or 7 tanks, 7 or 11 spiders, 23 or 26 bats,
	/// 4–15 gunships, 2 loomers and 1 base.
	/// </summary>
	public void SpawnBaddiesNearTreasure(Vector3 vLocation)
	{
		int iDQ = GetGameDangerQuotient();

		// ground baddies
		int iTanks = 0;
		if(iDQ > 2)
		{
			// Integer division: level 3 gives 3+1=4 and level 4 gives 4+2=6.
			iTanks = iDQ + (iDQ / 2);
		}
		for(int i=0; i<iTanks; i++)
		{
			Vector3 vBadSpawn = GetLocationNearLocation(vLocation, 15f, 25f);
			GameObject goPrefab = Resources.Load<GameObject>("prefabs/enemy_ground_siegetank");
			GameObject go = GameObject.Instantiate<GameObject>(goPrefab);
			go.transform.position = vBadSpawn;
		}
		int iBadTanks = 0;
		if(iDQ > 1)
		{
			// At level 2 the random term is multiplied by zero, giving exactly one tank.
			iBadTanks = iDQ - 1 + (UnityEngine.Random.Range(1, 3) * (iDQ - 2));
		}
		for(int i=0; i<iBadTanks; i++)
		{
			Vector3 vBadSpawn = GetLocationNearLocation(vLocation, 15f, 30f);
			GameObject goPrefab = Resources.Load<GameObject>("prefabs/enemy_ground_tank");
			GameObject go = GameObject.Instantiate<GameObject>(goPrefab);
			go.transform.position = vBadSpawn;
		}
		// Integer Range(1,3) yields 1 or 2.
		int iSpiders = 3 + (UnityEngine.Random.Range(1, 3) * iDQ);
		for(int i=0; i<iSpiders; i++)
		{
			Vector3 vBadSpawn = GetLocationNearLocation(vLocation, 5f, 12f);
			GameObject goPrefab = Resources.Load<GameObject>("prefabs/enemy_ground_spider");
			GameObject go = GameObject.Instantiate<GameObject>(goPrefab);
			go.transform.position = vBadSpawn;
		}

		// air baddies
		int iBatSpawned = 5 + (UnityEngine.Random.Range(6, 8) * (iDQ - 1));
		for(int i=0; i<iBatSpawned; i++)
		{
			Vector3 vBadSpawn = GetLocationNearLocation(vLocation, 5f, 30f);
			GameObject goPrefab = Resources.Load<GameObject>("prefabs/enemy_flying_bat");
			GameObject go = GameObject.Instantiate<GameObject>(goPrefab);
			go.transform.position = vBadSpawn;
		}

		// iDQ > 1: purple gunship
		if(iDQ > 1)
		{
			// The exclusive maximum gives 2–3 gunships at level 2, 3–8 at level 3 and 4–15 at
			// level 4.
			int iGunships = UnityEngine.Random.Range(iDQ, iDQ * iDQ);
			for(int i=0; i<iGunships; i++)
			{
				Vector3 vBadSpawn = GetLocationNearLocation(vLocation, 2f, 3f);
				GameObject goPrefab = Resources.Load<GameObject>("prefabs/enemy_purple_gunship");
				GameObject go = GameObject.Instantiate<GameObject>(goPrefab);
				go.transform.position = vBadSpawn;
			}
		}

		// iDQ >2: purple loomer squids
		if(iDQ > 2)
		{
			int iLoomer = iDQ - 2;
			for(int i=0; i<iLoomer; i++)
			{
				Vector3 vBadSpawn = GetLocationNearLocation(vLocation, 20f, 40f);
				GameObject goPrefab = Resources.Load<GameObject>("prefabs/enemy_purple_loomer");
				GameObject go = GameObject.Instantiate<GameObject>(goPrefab);
				go.transform.position = vBadSpawn;
			}
		}

		// iDQ> 3: purple base
		if(iDQ > 3)
		{
			Vector3 vBadSpawn = GetLocationNearLocation(vLocation, 2f, 3f);
			GameObject goPrefab = Resources.Load<GameObject>("prefabs/enemy_purple_base");
			GameObject go = GameObject.Instantiate<GameObject>(goPrefab);
			go.transform.position = vBadSpawn;
		}

	}

	//-----------------------------------------

	bool bScoreLocked;
	/// <summary>
	/// GameOver sets the lock and GameStart clears it, so score cannot change between the end of
	/// one game and the start of the next.
	/// </summary>
	public void AddScore(int iNewValue)
	{
		if(bScoreLocked)
		{
			return;
		}
		_iScore += iNewValue;
	}

	public void AddTime(float fMoarTime)
	{
		_fTimeRemaining += fMoarTime;
		// The text truncates to whole seconds while the stored time keeps its fraction; "s" is
		// dropped at one second or less, so adding 0.5 reads "+0 second".
		ui_Main.SetTimerAdjustText("+" + (int)fMoarTime + " second" + (fMoarTime > 1f ? "s" : string.Empty));
	}

	//--------------------------------------

	public void EndTutorialMode()
	{
		// Starts a ten-second countdown on the main UI as the tutorial ends.
		ui_Main.fPostTutorialLastTipTimer = 10f;
		bTutorialMode = false;
	}
	//--------------------------------------
	// background color transition

	public void TransitionToGround(float fTime)
	{
		StartCoroutine(BackgroundTransitionCoroutine(color_Sky, color_Ground, fTime));
	}

	public void TransitionToSky(float fTime)
	{
		StartCoroutine(BackgroundTransitionCoroutine(color_Ground, color_Sky, fTime));
	}

	/// <summary>
	/// t is elapsed over total: with a 2 s transition and 0.5 s elapsed, the colour is a quarter of
	/// the way. A zero or negative duration skips the loop and sets the end colour at once.
	/// </summary>
	IEnumerator BackgroundTransitionCoroutine(Color start, Color end, float fTransTime)
	{
		float fTime = 0f;
		while(fTime < fTransTime)
		{
			color_CurrentBackground = Color.Lerp(start, end, fTime / fTransTime);

			fTime += Time.deltaTime;
			yield return null;
		}

		color_CurrentBackground = end;
	}

	public Color GetBackgroundColor()
	{
		return color_CurrentBackground;
	}

	//-----------------------------------------

	public string GetTankWisdom()
	{
		// The cast truncates the configured penalty to whole seconds for display.
		return "Slow bruiser, lose " + (int)SecondsLostOnTankHit + "s when hit\nDestroys ground targets, knocks back air\nRight Stick aims turret";
	}

	public string GetJetWisdom()
	{
		return "Hella fast, lose " + (int)SecondsLostOnJetHit + "s when hit\nDestroys air targets\nRight Stick blocks shots, charges laser";
	}

	public void PlayerWasHit()
	{
		// The triangle form takes the jet penalty and any other form the tank penalty, 10 or 2
		// seconds by default.
		float fTimeLost = thePlayer.currentForm == EShipForm.triangle ? SecondsLostOnJetHit: SecondsLostOnTankHit;
		// Nothing here clamps the clock, so it can go below zero.
		_fTimeRemaining -= fTimeLost;
		ui_Main.SetTimerAdjustText("-" + (int)fTimeLost + " second" + (fTimeLost > 1f ? "s" : string.Empty));
	}

    public void GameOver()
    {
        // Guards against repeat calls killing enemies or switching state twice.
        if(currentGameState == EGameState.game_over)
        {
            return;
        }

		// Locked before enemies are killed, so any AddScore made during the clean-up below is
		// ignored.
		bScoreLocked = true;

        // kill enemies and projectiles and blow 'em up
        EnemyAI[] allEnemys = GameObject.FindObjectsOfType<EnemyAI>();
        for (int i = 0; i < allEnemys.Length; i++)
        {
            allEnemys[i].OnKilled();
        }

        TM_Projectile[] activeProjectiles = GameObject.FindObjectsOfType<TM_Projectile>();
        for (int i = 0; i < activeProjectiles.Length; i++)
        {
            // Projectiles are destroyed after a 0.5 s delay rather than at once.
            GameObject.Destroy(activeProjectiles[i].gameObject, 0.5f);
        }

        // clear out the treasure
        TreasureLocationComponent[] treasureLocations = GameObject.FindObjectsOfType<TreasureLocationComponent>();
        for (int i = 0; i < treasureLocations.Length; i++)
        {
            // The tracking list is left as is here; GameStart replaces it.
            GameObject.Destroy(treasureLocations[i].gameObject);
        }

        BreakableTreasureHex[] treasureHexes = GameObject.FindObjectsOfType<BreakableTreasureHex>();
        for (int i = 0; i < treasureHexes.Length; i++)
        {
            GameObject.Destroy(treasureHexes[i].gameObject);
        }

        // hide the player
        thePlayer.gameObject.SetActive(false);

        // Called last so the game-over UI appears only after the clean-up above.
        ChangeGameState(EGameState.game_over);
    }
}
