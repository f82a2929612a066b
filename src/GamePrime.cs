using System.Collections;
using UnityEngine;

public class GamePrime : MonoBehaviour {
	public static GamePrime instance;
	public int playerLives = 3;
	public GameObject playerPrefab;
	public GameObject tutorial;
	int winnerID = -1;
	public bool gameWon = false;
	public HudPrime hudPrime;
	public int counter;
	public float timer;
	float turnDelay = .5f; 
	float respawnTurnDelay = 1.0f; 
	[HideInInspector]
	public GameObject[] spawns;
	public int numberOfTurns;
	public int rounds;
	public int turnCounter;
	public MapCheckIn mapCheckIn;
	public bool mapReady = true;
	public bool allEventsClosed = true;
	int[,] turnMatrix;
	bool useTurnsForRespawn = true;
	[HideInInspector]
	public int previousScreen;
	int spawnPower = 35000;
	int spawnRadius = 10;
	public float turnDuration = 7f;
	public GameObject inputBlock;
	[HideInInspector]
	public PowerUpPrime powerUpPrime;
	[HideInInspector]
	public CameraShake cameraShake;
	public CameraAnimate cameraAnimate;
	public Camera hudCamera;
	public Utility utility;
	public GameObject[] randomAudio;
	public GameObject randomAudioPrefab;
	public MusicBox musicBox;
	public int roundsInMatch = 15;
	public GameObject effectsPrefab;
	public MousePrime mousePrime;
	public TouchPrime touchPrime;
	public GameObject aiBrain;
	public AIControllerPrime aiControllerPrime;
	int playersCheckedIn = 0;
	public GameObject normalCamera;
	public LightmapInfo[] lightmapInfo;
	public bool checkOnce = false;
	public bool gamePaused = false;
	bool nextMapLoading = false;
	public int roundsOfDeath;
	int checkingAgainstDeadPlayer;
	bool isGameOverCheck;
	public PowerUpBomber powerUpBomber;
	bool eventCheckActive = false;
	public int openedEvents = 0;
	bool skippedTurn;
	public int turns;
	public int[] activeTeams;

	public void Awake() {
		// Application.LoadLevel takes effect after this frame, so the rest of Awake still runs.
		if (!GameLobby.lobbyRun) {
			// Load the main game lobby
			Application.LoadLevel("__GameLobby");
		}
		
		instance = this;

		if (Settings.instructions) {
			tutorial.SetActive (true);
		}
		SetupGraphics();
		winnerID = -1;
		powerUpPrime = GetComponent<PowerUpPrime>();
		mousePrime = GetComponent<MousePrime>();
		touchPrime = GetComponent<TouchPrime>();
		aiControllerPrime = GetComponent<AIControllerPrime>();
		utility = GetComponent<Utility>();
		hudPrime = GetComponent<HudPrime>();
		SetUpAudio();
	}

	public void Start () {
		Pause(false);
		gameWon = false;

		// use main
		if (mousePrime.mainCamera != Camera.main) {
			mousePrime.mainCamera = Camera.main;		
		}
		if (touchPrime.mainCamera != Camera.main) {
			touchPrime.mainCamera = Camera.main;		
		}

		InitMap();
		InitSpawns();
		SpawnPlayers();
		InitTurnMatrix();
		InitAI();

		// Reset live stats
		GameLobby.ResetPlayerStats();
		
		// If ads are enabled
		if(GameLobby.showAds)
		{
			// Show an interstitial ad
			AdController.instance.SetupInterstitial();
		}
	}

	public void GameReady() {
		BroadcastMessage("StartGame", SendMessageOptions.DontRequireReceiver);
		Pause(false);
		counter = -1;
		FlyingText.instance.Fight();
		FlyingText.instance.animator.SetTrigger("Started");
		// Tell screen its game time (For tutorial it will just disappear for now)
		if (Tutorial.instance != null) {
			Tutorial.instance.StartGame();
		}
		
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (GameLobby.players[i].active) {
				// F I R E !
				GameLobby.players[i].controller.StartGame();
			}
		}
		

		if (!GameLobby.realTime) {
			CycleTurn();
		} else {
			StartCoroutine("FireNext");
		}
	}

	public void PlayerCheckIn() {

		playersCheckedIn++;
		
		
		
		if (playersCheckedIn == PlayerCount()) {
			// The counter is reset so that a later round of check-ins can trigger GameReady again.
			Invoke("GameReady", .5f);
			
			
			playersCheckedIn = 0;
		}
		
	}

	public void InitMap() {
		Invoke("WakeUpPlayers", 1f);
	}

	public void SetupGraphics() {
		// Create Effects object
		Instantiate(effectsPrefab, Vector3.zero, Quaternion.identity);
		// This needs an object named "Main Camera" with a CameraShake component, and a parent with
		// CameraAnimate.
		normalCamera = GameObject.Find("Main Camera");
		cameraShake = (CameraShake)normalCamera.GetComponent(typeof(CameraShake));
		cameraAnimate = (CameraAnimate)normalCamera.transform.parent.GetComponent(typeof(CameraAnimate));
	}

	public void SetUpAudio() {
		for (int i = 0; i < randomAudio.Length; i++) {
			randomAudio[i] = (GameObject)Instantiate(randomAudioPrefab, Vector3.zero, Quaternion.identity);
			// The sources sit 10 units below the main camera.
			randomAudio[i].transform.position = (Camera.main.transform.position - (10 * Vector3.up));
			randomAudio[i].name = "Player " + i + " Audio";
		}
	}

	public int ValidLightMap() {
		for (int i = 0; i < lightmapInfo.Length; i++) {
			if (GameLobby.loadMapName == lightmapInfo[i].name) {
				return i;
			}
		}
		
		return -1; 
	}

	public void InitLightmaps(int lmID) {
		// -1 comes from ValidLightMap when no entry matches the map name, and the current
		// lightmaps are kept.
		if (lmID == -1) {
			return;
		}
		
		LightmapData[] lightmapData = new LightmapData[lightmapInfo[lmID].lightmapTextures.Length];
		
		for(int i=0; i<lightmapInfo[lmID].lightmapTextures.Length; i++)
		{
			lightmapData[i] = new LightmapData();
		}
		
		for(int i=0; i<lightmapInfo[lmID].lightmapTextures.Length; i++)
		{
			lightmapData[i].lightmapFar = lightmapInfo[lmID].lightmapTextures[i];
		}
		
		LightmapSettings.lightmaps = lightmapData;
		LightmapSettings.lightmaps = lightmapData;
	}

	public void GotoNextMap() {
		
		// First, we need to change the current level number (the index of the loadlevel value)
		int currentLevel = 0; 
		
		// Find where we're at in the valid levels list
		for (int i = 0; i < GameLobby.ValidLevels().Length; i++) {
			if (GameLobby.loadMapName == GameData.gd.maps[GameLobby.ValidLevels()[i]].sceneName) {
				currentLevel = i;
			}
		} 
		
		// Then increment that number by 1
		currentLevel++;
		
		// If this number is > valid levels
		if (currentLevel >= GameLobby.ValidLevels().Length) {
			
			// Then, the first level is reset to the start
			currentLevel = 0; 	
		}
		
		// Now set the level to our next level
		GameLobby.loadMapName = GameData.gd.maps[GameLobby.ValidLevels()[currentLevel]].sceneName;
		
		ResetMatch();
	}

	public void SpawnMap(GameObject map) {
		// Spawn Map
		GameObject mapObj = (GameObject) Instantiate(map, Vector3.zero, Quaternion.identity);
		mapObj.transform.parent = this.transform;
		InitLightmaps(ValidLightMap());
		Invoke("WakeUpPlayers", 1f);
	}

	public void InitAI() {
		aiControllerPrime.InitHoles();
	}

	public void InitSpawns() {
		spawns = GameObject.FindGameObjectsWithTag("SmartSpawn");
	}

	public void WakeUpPlayers() {
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (GameLobby.players[i].active && !GameLobby.players[i].dead) {
				GameLobby.players[i].controller.WakeUpPlayer();
			}
		}
	}

	public void ActivatePlayer(int pID) {
		GameLobby.players[pID] = new Player();
		GameLobby.players[pID].name = "RED";
		GameLobby.players[pID].team = pID;
		GameLobby.players[pID].skin = pID;
		GameLobby.players[pID].lives = GameLobby.maxLives;
		GameLobby.players[pID].active = true;
		GameLobby.players[pID].ai = true;
	}

	public void SpawnPlayers() {
		for (int i = 0; i < GameLobby.players.Length; i++) {
			// An empty slot becomes an AI player whose team and skin equal its slot index.
			if (GameLobby.players[i] == null) {
				ActivatePlayer(i);
			}
			// When AI is off, AI players are deactivated before spawning, so they never enter
			// PlayerCount or the turn order.
			if (!GameLobby.useAI && GameLobby.players[i].ai) {
				GameLobby.players[i].active = false;
			}
			
			if (GameLobby.players[i].active) {
				SpawnPlayer(i);
			}
		}
	}

	public void SpawnPlayer(int playerID) {
		int spawnIndex = LocateSpawnPoint(playerID);
		
		Transform spawn = spawns[spawnIndex].transform;
		GameObject newPlayer = (GameObject) Instantiate(playerPrefab, spawn.position, spawn.rotation);
		newPlayer.name = "Player" + playerID;
		GameLobby.players[playerID].transform = newPlayer.transform;
		//Get reference to player script and cache it 
		GameLobby.players[playerID].controller = (PlayerController) newPlayer.transform.Find("PlayerPhysics").GetComponent(typeof(PlayerController));
		GameLobby.players[playerID].controller.playerID = playerID;
		GameLobby.players[playerID].dead = false;
		GameLobby.players[playerID].deadTurns = 0;
		// -1 so that the first Die() brings deadRounds to 0.
		GameLobby.players[playerID].deadRounds = -1;
		GameLobby.players[playerID].missedTurns = 0;
		GameLobby.players[playerID].readyForRespawn = false;
		// If the current player is AI
		if (GameLobby.players[playerID].ai) {
			// Create AI brain and associate with player
			
			// Spawn an AI brain
			GameObject newAIBrain = (GameObject) Instantiate(aiBrain, spawn.position, spawn.rotation);
			
			// Grab its functions
			AIController newAIController = (AIController) newAIBrain.GetComponent(typeof(AIController));
			
			// Assign it our player
			newAIController.playerController = GameLobby.players[playerID].controller;
			
			// Grab the brain and assign it to our player
			newPlayer.transform.Find("PlayerTouch").gameObject.SetActive(false);
			GameLobby.players[playerID].controller.ai = true;
			GameLobby.players[playerID].controller.aiDifficulty = GameLobby.players[playerID].aiDifficulty;
			GameLobby.players[playerID].controller.aiController = newAIController;
			
			// Associate it with the AI prime
			newAIController.aiControllerPrime = aiControllerPrime;
			
			// Parent our AI to the player
			newAIBrain.transform.parent = newPlayer.transform;
			
			if (!GameLobby.useAI) {
				newAIController.playerController.Die();
			}
		}
	}

	public int LocateSpawnPoint(int playerID) {
		for (int i = 0; i < spawns.Length; i++) {
			if (spawns[i].GetComponent<SmartSpawn>().id == playerID) {
				spawns[i].GetComponent<SmartSpawn>().occupied = true;
				return i;
			}
		}
		// With no SmartSpawn whose id matches, spawn 0 is used, and nothing is marked occupied.
		return 0;
	}

	public void Update () {

		// && binds tighter than ||, so the Start0 button enters this block whatever the menu state
		// is.
		if (Input.GetKeyDown(KeyCode.Escape) && hudPrime.menuDisplayed || Input.GetButtonDown("Start0")) {
			
			// The pauseGameCall bool controls the pause and not the menuDisplayed 
			if (hudPrime.menuDisplayed) {
				
				if (hudPrime.pauseGameCall) {
					return;
				} else
				{
					hudPrime.HideMenu();
					if (gameWon) {
						ResetMatch();
					}
					return;
				}
			}
		}
		// A game that is already won is reset instead of opening the pause menu.
		if (Input.GetKeyDown(KeyCode.Escape) && !hudPrime.menuDisplayed || Input.GetButtonDown("Start0")) {
			
			if (!hudPrime.menuDisplayed) {
				if (hudPrime.pauseGameCall) {
					return;
				}
				if (gameWon) {
					ResetMatch();
				} else {
					hudPrime.ShowMenu(true);
				}
			}
		}
	}

	public void Pause(bool setPause) {
		if (setPause) {
			gamePaused = true;
			// A zero timeScale also stops scaled timers such as Invoke and WaitForSeconds until
			// unpaused.
			Time.timeScale = 0f;
			inputBlock.SetActive(true);
		} else {
			gamePaused = false;
			Time.timeScale = 1f;
			inputBlock.SetActive(false);
		}
	}

	public void GameWon() {
		// This guards against scoring or celebrating twice when several checks reach the end in
		// the same match.
		if (gameWon) {
			return;
		}
		// A winnerID of -1 is a draw and adds no round score.
		if (winnerID > -1) {
			GameLobby.roundScores[winnerID]++;
		}
		
		
		FlyingText.instance.PlayerWins(winnerID);
		FlyingText.instance.animator.Play("FlyInFromBottom");
		if (GameLobby.partyOn) {
			Invoke("NextRound", 2f);
		}
		gameWon = true;
		gameObject.BroadcastMessage("EndGame", SendMessageOptions.DontRequireReceiver);
		inputBlock.SetActive(true);
		
		Celebrate(winnerID);
	}
	
	public void Celebrate(int playerID) {
		if (GameLobby.trackEvents) {
			GA.API.Design.NewEvent("Plane:Evil", powerUpPrime.evilCount);
			GA.API.Design.NewEvent("Plane:Normal", powerUpPrime.normalCount);
			GA.API.Design.NewEvent("Winner:" + playerID.ToString());
		}
		
		bool ultraWin = false;
		
		if (playerID != -1) {
			GameLobby.players[playerID].wins++;
			
			// Only exactly the second win triggers the camera move, cheer, fireworks and ultra-win
			// sound. Other wins get the normal sound.
			if (GameLobby.players[playerID].wins == 2) {
				CameraManager.instance.MoveCamera(GameLobby.players[playerID].controller.cameraWaypoint, 45f);
				GameLobby.players[playerID].controller.weeOne.weeAnimation.Play("Cheer", PlayMode.StopAll);
				StartCoroutine("Fireworks");	
				Invoke ("PlayUltraWin", .5f);
				ultraWin = true;
			} else {
				Invoke ("PlayWin", .5f);
			}
		} else {
			Invoke ("PlayDraw", .5f);
		}
		
		touchPrime.mainCamera = hudCamera;
		mousePrime.mainCamera = hudCamera;
		hudPrime.DisplayScores(playerID, ultraWin);
	}
	
	public void PlayWin() {
		utility.PlaySound("Win", .5f);
	}
	
	public void PlayUltraWin() {
		// randomAudio is indexed by player id, so SetUpAudio must create at least one source per
		// player slot.
		randomAudio[winnerID].audio.pitch = 3f;
		randomAudio[winnerID].audio.rolloffMode = AudioRolloffMode.Linear;
		randomAudio[winnerID].audio.minDistance = 100f;
		utility.PlaySoundAtSource("UltraWin", .8f, randomAudio[winnerID]);
	}
	
	public void PlayDraw() {
		utility.PlaySound("Draw", .5f);
	}
	
	public IEnumerator Fireworks() {
		Vector3 winnerLoc = GameLobby.players[winnerID].controller.weeOne.GetComponent<Transform>().position;
		// winnerID is reset to -1 only in Awake, so this fires one firework per second until the
		// scene reloads. The centre point is taken once, at start.
		while ( winnerID != -1 ) {
		
			Vector3 randomLoc = new Vector3(
				Random.Range(winnerLoc.x - 5f, winnerLoc.x + 5f),
				Random.Range(winnerLoc.y - 5f, winnerLoc.y + 5f),
				Random.Range(winnerLoc.z - 5f, winnerLoc.z + 5f)
			);
			
			
			
			utility.SpawnEffectAtLoc("Firework_" + winnerID, randomLoc, Quaternion.identity);
			utility.PlaySound("Firework", .7f);
			yield return new WaitForSeconds(1f);
		}
	}
	
	public void CancelTheParty() {
		normalCamera.SetActive(true);
		hudPrime.showScores = false;
		
		// Reset
		if (mousePrime.mainCamera != Camera.main) {
			mousePrime.mainCamera = Camera.main;		
		}
		
		if (touchPrime.mainCamera != Camera.main) {
			touchPrime.mainCamera = Camera.main;		
		}
	}

	public void RecordDeath(int playerKilled, int playerKiller) {
	}

	public void BackToMenu() {
		Application.LoadLevel("__GameLobby");
	}

	public void ResetMatch() {
		if (gameWon) {
			CancelTheParty();
		}
		turns = 0;
		StartCoroutine(cameraAnimate.FadeOut(.25f));
		StartCoroutine(musicBox.FadeOut(.25f));
		// The reload waits for the same 0.25 s as both fades.
		Invoke("ReloadLevel", .25f);
	}

	public void ReloadLevel() {
		Application.LoadLevel(GameLobby.loadMapName);
	}

	public void NextRound() {
		// timeScale is restored so the reload and fades are not frozen by a pause.
		Time.timeScale = 1f;
		
		if (!GameLobby.partyOn) {
			return;
		}
		
		GameLobby.debugPowerup = GameLobby.validPowerUps[Random.Range(0, GameLobby.validPowerUps.Length)];

		ResetMatch();
	}

	public void RespawnPlayer(int playerID) {
		// Players out of lives never respawn.
		if(GameLobby.players[playerID].gameOver)
			return;
		

		GameLobby.players[playerID].dead = false;
		GameLobby.players[playerID].readyForRespawn = false;
		// Find next available spawn point
		int spawnIndex = LocateSpawnPoint(playerID);
		Transform spawn = spawns[spawnIndex].transform;
		Transform dropZone = spawns[spawnIndex].GetComponent<SmartSpawn>().dropZone;
		// The blast at the drop zone pushes other players off the spawn. The respawning player's
		// own id is excluded.
		ExplosiveDamage(dropZone.position, playerID, 1);
		utility.SpawnEffectAtLoc("Dropzone", dropZone.position, Quaternion.identity);
		
		// Move the player's raft to the spawn location
		GameLobby.players[playerID].controller.Respawn(spawn.position, spawn.rotation);

		GameLobby.players[playerID].missedTurns = 0;
	}

	public void RespawnPlayers() {
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (GameLobby.players[i].dead && GameLobby.players[i].readyForRespawn) {
				RespawnPlayer(i);
			}
		}
	}

	public void CheckIfReadyForRespawn() {
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (GameLobby.players[i].dead) {
				if (useTurnsForRespawn) {
					// deadTurns goes up on every death, so each death makes the wait longer: 1
					// missed turn after the first death, 2 after the second.
					if (GameLobby.players[i].missedTurns >= GameLobby.players[i].deadTurns) {
						GameLobby.players[i].readyForRespawn = true;
					}
				} else {
					// deadRounds starts at -1 and becomes 0 on the first death, so the player can
					// respawn once at least one full round has passed since diedInRound.
					if ((rounds - GameLobby.players[i].diedInRound) > GameLobby.players[i].deadRounds) {
						GameLobby.players[i].readyForRespawn = true;
					}	
				}
			}
		}
	}

	public void ExplosiveDamage(Vector3 damagePos, int playerID, float powerMultiplier) {
		Collider[] colliders = Physics.OverlapSphere(damagePos, spawnRadius);
		foreach(Collider _collider in colliders) {
			if (_collider != this.collider) {
				if (_collider.collider.CompareTag("Player") || _collider.collider.CompareTag("AI")) {
					// The target's own y is used on both sides, so the push is horizontal only.
					Vector3 relPos = new Vector3(
						_collider.transform.position.x,
						_collider.transform.position.y,
						_collider.transform.position.z
					) - new Vector3(
						damagePos.x,
						_collider.transform.position.y,
						damagePos.z
					);
					
					PlayerController pController = (PlayerController)_collider.GetComponent(typeof(PlayerController));
					
					if (pController.playerID == playerID) {
						continue;
					}
					pController.TakeHit(playerID);
					_collider.rigidbody.AddForce(relPos.normalized * (spawnPower * powerMultiplier));
				} else if (_collider.collider.CompareTag("Puck")) {
					// Set our last player to hit the puck to 99 to make the puck go "neutral" style
					Puck puck = _collider.GetComponent<Puck>();
					puck.lastPlayerPush = 99;
					puck.Activate(damagePos);
				}
			}
		}
	}

	bool IsValidpID (int pID) {
		if (pID > -1 && pID < GameLobby.players.Length) {
			return true;
		} else {
			return false;
		}
	}

	public void Die(int playerID) {
		GameLobby.players[playerID].dead = true;
		GameLobby.players[playerID].diedInRound = rounds;
		GameLobby.players[playerID].diedInTurn = turns;
		GameLobby.players[playerID].deadTurns++;
		GameLobby.players[playerID].deadRounds++;
		GameLobby.players[playerID].deaths++;
		
		// Tell all players something died
		gameObject.BroadcastMessage("PlayerDied", SendMessageOptions.DontRequireReceiver);

		// Increment the kills for the killer object
		if (IsValidpID(GameLobby.players[playerID].controller.lastHit) && GameLobby.players[playerID].controller.lastHit != playerID) {
			GameLobby.players[GameLobby.players[playerID].controller.lastHit].kills++;
		}
		
		if (GameLobby.lives) {
			GameLobby.players[playerID].lives--;
			// The player is out only when lives go below zero. With 3 lives, the fourth death sets
			// gameOver.
			if (GameLobby.players[playerID].lives < 0) {
				GameLobby.players[playerID].gameOver = true;
				AllMyFriendsAreDead(playerID, true);
			}
		} else {
			AllMyFriendsAreDead(playerID, false);
		}
	}

	public void AllMyFriendsAreDead(int playerID, bool gameOverCheck) {
		if (gameWon) {
			return;
		}
		// These fields are read later by CheckForWinScenario. A second death before events close
		// overwrites them, and no second coroutine starts while one is waiting.
		checkingAgainstDeadPlayer = playerID;
		isGameOverCheck = gameOverCheck;
		
		// Once at most one player is left alive, any running bomber is aborted and cleared so it
		// cannot act after the result.
		if (PlayersLeftAlive(false) <= 1 && powerUpBomber) {
			powerUpBomber.Abort();
			powerUpBomber = null;
		}
		
		if (!eventCheckActive) {
			StartCoroutine(AllEventsClosed());
		}
	}

	public IEnumerator AllEventsClosed()
	{
		eventCheckActive = true;
		// This waits one frame at a time until the Opened/Closed count drops back to zero.
		while (!allEventsClosed) {
			yield return true;
		}
		
		eventCheckActive = false;
		CheckForWinScenario();
	}

	public void CheckForWinScenario() {
		
		bool endCheck = false;
		
		// If we're not playing FFA, we need to check if somebody won
		if (!GameLobby.ffa) {
			// Let's check if our team is dead first
			if (PlayersLeftOnTeam(GameLobby.players[checkingAgainstDeadPlayer].team, isGameOverCheck) <= 0) {
				//Then check if other team is alive
				if (PlayersLeftNotOnTeam(GameLobby.players[checkingAgainstDeadPlayer].team, isGameOverCheck) > 0) {
					//If they are, they win!
					winnerID = Opposition(GameLobby.players[checkingAgainstDeadPlayer].team);
					
				} else {
					//If not, its a draw. Both teams are dead.
					winnerID = -1;
				}
				endCheck = true;
			}
		} else {
			//Else, we're playing FFA and only need to check if 1 person is alive.
			if (PlayersLeftAlive(isGameOverCheck) == 1) {
				//If this is true, that person wins. Return the id and call a win.
				winnerID = ReturnLivePlayer(isGameOverCheck);
				endCheck = true;
			} else if (PlayersLeftAlive(isGameOverCheck) <= 0) {
				//No one won
				winnerID = -1;
				endCheck = true;
			}
		}
		
		if (endCheck) {
			GameWon();		
		}
	}
	
	public IEnumerator FireNext() {
		while (true) {
			//Check constantly to see if we've won - if we have, exit the function.
			if (gameWon) {
				break;
			}
			yield return new WaitForSeconds(turnDuration);
			gameObject.BroadcastMessage("Next");
		}
	}

	public void Touched() {
		for (int i = 0; i < GameLobby.players.Length; i++) {
			// If the player is active and it's their turn...
			if (!GameLobby.players[i].dead && GameLobby.players[i].active && GameLobby.players[i].controller.turn) {
				// Tap 'em !
				GameLobby.players[i].controller.Touched();
			}
		}
	}

	public void EndMatch() {
		winnerID = hudPrime.Winner();
		
		GameWon();
		
		// Opening an event after GameWon leaves allEventsClosed false, so coroutines waiting on it
		// keep waiting.
		Opened();
	}
	
	public void Opened () {	openedEvents++;allEventsClosed = false;}
	/// <summary>
	/// allEventsClosed becomes true only when the count is zero or below, so every Opened needs a
	/// matching Closed.
	/// </summary>
	public void Closed () {	openedEvents--; if(openedEvents<=0){allEventsClosed=true;}}

	public void QueueTurn() {
		StartCoroutine(ResolveTurn());
	}

	//This coroutine blocks until a number of events have finished executing
	public IEnumerator ResolveTurn() {
		//Each player can define what happens on TurnStart
		if (!skippedTurn && !gameWon) {
			gameObject.BroadcastMessage("Next");
		}
		
		//We wait until all events that could have been called from the above broadcast message have been closed
		while (!allEventsClosed) {
			yield return true; //When the conditions are met, we close this inner loop and let everyone check for winners
		}
		
		//If we're using map limitations, we need to head into our coroutine
		if (mapCheckIn && !skippedTurn) {
			StartCoroutine(WaitForMap());
		} else {
			//Resolve Round
			if (RoundComplete()) {
				CycleRound();
			}
			
			//Resolve skipped player
			if (NextValidPlayerTurn() != -1 && !skippedTurn) {}
			
			// Two actions:
			
			// If the next player is dead but is going to respawn this turn, make sure to respawn them
			if (IsPlayerRespawning()) {
				RespawnCycleTurn();
			}

			// Or if no dead player...
			else {
				CycleTurn();
			}
		}
	}

	public IEnumerator WaitForMap() {
		while (!mapReady) {
			yield return true;
		}
		
		//Resolve Round
		if (RoundComplete()) {
			CycleRound();
		}
		
		//Resolve skipped player
		if (NextValidPlayerTurn() != -1 && !skippedTurn) {}
		
		// Two actions:
		
		// If the next player is dead but is going to respawn this turn, make sure to respawn them
		if (IsPlayerRespawning()) {
			Invoke("RespawnCycleTurn", turnDelay);
		}
		// Or if no dead player...
		else {
			
			//This means there was someone dead but was not ready
			if (skippedTurn) {
				CycleTurn();
			} else {
				Invoke("CycleTurn", turnDelay);
			}
		}
	}

	public void RespawnCycleTurn() {
		if (gameWon) {
			return;
		}
		
		if (GameLobby.respawnRace) {
			RespawnReadyPlayer();
		}
		Invoke("CycleTurn", respawnTurnDelay);
	}

	public void CycleTurn() {
		if (gameWon) {
			return;
		}
		
		//Stop from trying to run a player turn when the game is actually won
		if (PlayersLeftAlive(false) <= 0) {
			return;
		}
		skippedTurn = false;
		if (RoundComplete()) {
			CycleRound();
		}

		// If we're not respawning and the next valid player is dead, skip their turn
		if (ValidPlayerTurn() == -1) {
			skippedTurn = true;
		}
		
		// ... Otherwise, give control to the next valid player
		else {
			GameLobby.players[ValidPlayerTurn()].controller.Turn(true);
		}
		
		// turnCounter counts rows used this round, and RoundComplete fires when it reaches
		// PlayerCount().
		turnCounter++;
		
		// Set our map flag to false
		if (mapCheckIn) {
			mapReady = false;
		}
		
		turns++;
		
		if (GameLobby.respawnRace && useTurnsForRespawn) {
			CheckIfReadyForRespawn();
		}
		
		//If we have skipped a turn, we need to cycle turns again _after_ a player has died and something
		//else has happened so wait for the round to resolve
		if (skippedTurn) {
			QueueTurn();
		}
	}

	public void CycleRound() {
		rounds++;
		// With 15 rounds, the match ends as round 16 starts. The rest of CycleRound still runs
		// after EndMatch.
		if (rounds > roundsInMatch && GameLobby.roundRobin) {
			EndMatch();
		}
		
		turnCounter = 0;

		// In round-based respawn mode, readiness is checked once per round, not per turn.
		if (!useTurnsForRespawn) {
			CheckIfReadyForRespawn();
		}
	}

	public bool RoundComplete() {
		if (turnCounter == PlayerCount()) {
			return true;
		}
		return false;
		
	}

	public void InitTurnMatrix() {
		// Rows count active players and columns are one team slot plus PlayersPerTeam() member
		// slots. Every cell starts at -1.
		turnMatrix = new int[PlayerCount(),(PlayersPerTeam() + 1)];
		for (int x = 0; x < turnMatrix.GetLength(0); x++) {
			for (int y = 0; y < turnMatrix.GetLength(1); y++) {
				turnMatrix[x, y] = -1;
			}
		}
		rounds = 0;
		turnCounter = 0;
		
		DetermineTurnOrder();
	}

	public void InitActiveTeams() {
		activeTeams = new int[TeamCount()];
		// Teams are listed in first-seen player order without duplicates. Slots left over stay -1.
		int insertNum = 0;
		for (int x = 0; x < activeTeams.Length; x++) {
			activeTeams[x] = -1;
		}
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (GameLobby.players[i].active) {
				if (insertNum < activeTeams.Length) {
					bool dup = false;
					for (int x = 0; x < activeTeams.Length; x++) {
						if (GameLobby.players[i].team == activeTeams[x]) {
							dup = true;
						}
					}
					if (!dup) {
						activeTeams[insertNum] = GameLobby.players[i].team;
						insertNum++;
					}
				}
			}
		}
	}

	/// <summary>
	/// Builds turnMatrix row by row: column 0 gets a team from the shuffled order and the other
	/// columns get that team's members. Each time the team order wraps, member order flips, so a
	/// team's players alternate. For example, with 4 players on 2 teams the rows are A, B, A, B,
	/// and A's two members are listed in opposite order on its second row.
	/// </summary>
	public void DetermineTurnOrder() {
		InitActiveTeams();
		int[] firstTurnOrder = new int[TeamCount()];
		for (int i = 0; i < firstTurnOrder.GetLength(0); i++) {
			firstTurnOrder[i] = activeTeams[i];
		}
		RandomizeArray(firstTurnOrder);
		// With fewer than 3 teams, the second shuffle happens only about half the time. With 3 or
		// more it always happens.
		if (TeamCount() < 3) {
			if (Random.Range(0f, 1f) > .5f) {
				RandomizeArray(firstTurnOrder);
			}
		} else {
			RandomizeArray(firstTurnOrder);
		}
		
		if (GameLobby.trackEvents) {
			GA.API.Design.NewEvent("FirstTurn:" + firstTurnOrder[0].ToString());	
		}
		
		int teamCounter = 0;
		int index = 0;
		bool reverse = RandomBoolean();
		
		// There is one row per active player, so teams repeat until every row is filled, and each
		// round gives PlayerCount() turns.
		while (teamCounter < turnMatrix.GetLength(0)) {
			
			if (index >= firstTurnOrder.Length) {
				index = 0;
				reverse = !reverse;
			}
			
			turnMatrix[teamCounter, 0] = firstTurnOrder[index];
			for (int p = 0; p < PlayersPerTeam(); p++) {
				// Returned as [0 or 1] Indicating each team can alternate between 2 players
				int[] teamMembers = GetTeamMembers(turnMatrix[teamCounter, 0]);
				if (reverse)
					System.Array.Reverse(teamMembers);
				turnMatrix[teamCounter, p + 1] = teamMembers[p];
			}
			teamCounter++;
			index++;
		}
	}

	public void RespawnReadyPlayer() {
		if (GameLobby.players[turnMatrix[turnCounter, 1]].dead && GameLobby.players[turnMatrix[turnCounter, 1]].readyForRespawn) {
			RespawnPlayer(turnMatrix[turnCounter, 1]);
		}
	}

	public bool IsPlayerRespawning() {
		if (GameLobby.players[turnMatrix[turnCounter, 1]].dead && GameLobby.players[turnMatrix[turnCounter, 1]].readyForRespawn) {
			return true;
		} else {
			return false;
		}
	}

	/// <summary>
	/// The side effect counts a missed turn for the row's first member whenever every member in
	/// the row is dead, so each extra call in that state adds another miss.
	/// </summary>
	public int ValidPlayerTurn() {
		for (int y = 1; y < turnMatrix.GetLength(1); y++) {
			if (!GameLobby.players[turnMatrix[turnCounter, y]].dead) {
				return turnMatrix[turnCounter, y];
			}
		}
		GameLobby.players[turnMatrix[turnCounter, 1]].missedTurns++;
		return -1;
	}

	public int NextValidPlayerTurn() {
		int _turnCounter = turnCounter;
		int nextValid = -99;
		
		// -99 means nothing found yet. Reaching the end of the matrix sets -1 and restarts at row
		// 0, and that row ends the loop whether or not it finds a player.
		while(nextValid == -99)
		{
			if(_turnCounter == PlayerCount())
			{
				nextValid = -1;
				_turnCounter = 0;
			}
			
			for (int y = 1; y < turnMatrix.GetLength(1); y++) {
				if (!GameLobby.players[turnMatrix[_turnCounter, y]].dead) {
					nextValid = turnMatrix[_turnCounter, y];
					break;
				} else if (GameLobby.players[turnMatrix[_turnCounter, y]].readyForRespawn) {
					nextValid = turnMatrix[_turnCounter, y];
					break;
				}
			}
			_turnCounter++;
		}
		
		return nextValid;
	}

	public void DebugTurnMatrix() {
		string debugString = "The Matrix";
		for (int y = 0; y < turnMatrix.GetLength(1); y++) {
			debugString = string.Empty;
			for (int x = 0; x < turnMatrix.GetLength(0); x++) {
				debugString += turnMatrix[x, y];
			}
			debugString = string.Empty;
		}
	}

	public int TeamCount() {
		int teamCount = 0;
		// Team ids index this 4-slot array, so active players' team ids must be 0 to 3.
		int[] teams = new int[4];
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (GameLobby.players[i].active)
				teams[GameLobby.players[i].team]++;
		}
		for (int i = 0; i < teams.Length; i++) {
			if (teams[i] != 0) {
				teamCount++;
			}
		}
		
		return teamCount;
	}

	public int PlayersPerTeam() {
		int playerPerTeam = 0;
		// Rounded up, so 4 players on 2 teams gives 2, and 3 players on 2 teams also gives 2.
		playerPerTeam = (int)Mathf.Ceil((PlayerCount() / (float)TeamCount()));
		
		return playerPerTeam;
	}

	public int PlayerCount() {
		int playerCount = 0;
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (GameLobby.players[i].active) {
				playerCount++;
			}
		}
		return playerCount;
	}

	// Pass in the team we want to look for playersLeftAlive = !isGameOver, for isGameOver, playersLeftGameOver = isGameOver
	public int PlayersLeftNotOnTeam(int team, bool gameOverCheck) {
		// Return number of enemy players left
		int playerCount = 0;
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (!gameOverCheck) {
				if (GameLobby.players[i].team != team && !GameLobby.players[i].dead && GameLobby.players[i].active) {
					playerCount++;
				}
			} else {
				if (GameLobby.players[i].team != team && !GameLobby.players[i].gameOver && GameLobby.players[i].active) {
					playerCount++;
				}
			}
		}
		return playerCount;
	}
	
	public int Opposition (int team) {
		// Team 0 maps to 1 and every other team maps to 0, so a team win always goes to team 0 or
		// team 1.
		if (team == 0) {
			return 1;
		} else {
			return 0;
		}
	}

	public int PlayersLeftOnTeam(int team, bool gameOverCheck) {
		int playerCount = 0;
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (!gameOverCheck) {
				if (GameLobby.players[i].team == team && !GameLobby.players[i].dead && GameLobby.players[i].active) {
					playerCount++;
				}
			} else {
				if (GameLobby.players[i].team == team && !GameLobby.players[i].gameOver && GameLobby.players[i].active) {
					playerCount++;
				}
			}
		}
		return playerCount;
	}

	public int PlayersLeftAlive(bool gameOverCheck) {
		int playerCount = 0;
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (!gameOverCheck) {
				if (!GameLobby.players[i].dead && GameLobby.players[i].active) {
					playerCount++;
				}
			} else {
				if (!GameLobby.players[i].gameOver && GameLobby.players[i].active) {
					playerCount++;
				}
			}
		}
		return playerCount;		
	}

	public int ReturnLivePlayer(bool gameOverCheck) {
		if (PlayersLeftAlive(gameOverCheck) > 1 || PlayersLeftAlive(gameOverCheck) <= 0) {
			return -1;
		} else {
			for (int i = 0; i < GameLobby.players.Length; i++) {
				if (!gameOverCheck) {
					if (!GameLobby.players[i].dead && GameLobby.players[i].active) {
						return i;
					}	
				} else {
					if (!GameLobby.players[i].gameOver && GameLobby.players[i].active) {
						return i;
					}
				}
			}
			return -1;
		}
	}

	public int ReturnLivePlayerOnTeam(int team, bool gameOverCheck) {
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (!gameOverCheck) {
				if (!GameLobby.players[i].dead && GameLobby.players[i].team == team && GameLobby.players[i].active) {
					return i;
				}	
			} else {
				if (!GameLobby.players[i].gameOver && GameLobby.players[i].team == team && GameLobby.players[i].active) {
					return i;
				}
			}
		}
		return -1;
	}

	public int[] GetTeamMembers(int teamID) {
		int[] teamID_Array = new int[PlayersPerTeam()];
		int counter = 0;

		for (int i = 0; i < GameLobby.players.Length; i++) {
			// This is the team we're looking for:
			if (GameLobby.players[i].active && GameLobby.players[i].team == teamID) {

				teamID_Array[counter] = i;
				counter++;
			}
		}
		// A smaller team repeats its members to fill the row.
		for (int i = counter; i < teamID_Array.Length; i++) {
			teamID_Array[i] = teamID_Array[i - counter];
		}

		return teamID_Array;
	}

	public int[] RandomizeArray(int[] arr) {
		for (int i = arr.Length - 1; i > -1; i--) {
			// Random.Range with ints excludes the upper bound, so rPos is in 0..i-1. When i is 0
			// it returns 0 and the swap does nothing. The array is shuffled in place and also
			// returned.
			int rPos = Random.Range(0, i);
			
			int swap = arr[i];
			arr[i] = arr[rPos];
			arr[rPos] = swap;
		}
		return arr;
	}

	public bool RandomBoolean() {
		if (Random.value >= 0.5f)
		    return true;
		return false;
	}

}
