/*
 * Runs the pre-game lobby: it loads a saved play count, picks and shows an arena, manages four
 * player slots on shuttles, and loads the chosen scene. Player records and match settings live in
 * static fields, so they survive scene loads, and InitPlayerSlots uses them to rebuild each slot
 * when the lobby reopens. Joining and leaving go through RemovePlayer and SpawnPlayer, which claim
 * and release entries in GameData.gd.playerSkins and set the launch button's disabled state from
 * the number of active slots. PlayGame checks the map and the player count, fades out, and after
 * one second Invoke calls LaunchGame, which picks a concrete scene, applies party-mode rules,
 * sends analytics events and loads the level.
 */
using UnityEngine;
using System.Collections;

public class GameLobby : MonoBehaviour
{
	/// <summary>
	/// Start sets the static menuLoc to Lobby.
	/// </summary>
	public enum MenuLocations
	{
		None,
		Lobby,
		Store,
		Options,
		GameMenu,
		Game,
		Continue,
		Instructions
	};
	public Button launchButton;
	public LobbySpawn[] lobbySpawns;
	public LobbyShuttle[] lobbyShuttles;
	/// <summary>
	/// Set in Awake, so it refers to the most recently awakened lobby.
	/// </summary>
	public static GameLobby instance;
	/// <summary>
	/// Position matches the debugPowerup number; LaunchGame's comment names 6 as the plunger, which
	/// is "Plunger" here.
	/// </summary>
	public string[] debugPowerupNames = new string[] {
		"None",
		"Magnet",
		"Giant Cannonball",
		"Immovable",
		"Teleport",
		"Earthquake",
		"Plunger",
		"Rain of Fire",
		"Hair Dryer",
		"Shockwave"
	};
	/// <summary>
	/// Indexed by aiDifficulty, which AILevel keeps between 0 and maxLevelAI.
	/// </summary>
	private string[] difficulties = new string[] { "EASY CPU", "MEDIUM CPU", "HARD CPU" };
	public Animator shuttlesStage;
	public GUIText textBox;
	public MusicBox musicBox;
	public Utility utility;
	public GameObject guiCamera;
	public Material[] aiMaterials;
	public static MenuLocations menuLoc;
	public GameObject chartboostPrefab;
	public GameObject theCamera;
	public CameraAnimate cameraAnimate;
	public int gameMode;
	public static bool trackEvents = true;

	public static int playCount = 0;
	/// <summary>
	/// Both arrays hold four entries indexed by slot, and that same index selects the shuttle,
	/// spawn point, name and color.
	/// </summary>
	public static int[] roundScores = new int[4];
	public static Player[] players = new Player[4];
	public static string[] playerNames = new string[] { "RED", "GREEN", "YELLOW", "BLUE" };
	/// <summary>
	/// Same slot order as playerNames.
	/// </summary>
	public static Color[] playerColors = new Color[] {
		new Color(1, 0.094f, 0f, 1f),
		new Color(0.11f, 0.91f, 0f, 1f),
		new Color(1, 0.6f, 0f, 1f),
		new Color(0f, 0.275f, 1, 1f)
	};

	public static Color[] disabledPlayerColors = new Color[] {
		new Color(0.392f, 0.039f, 0f, 1f),
		new Color(0.028f, 0.235f, 0f, 1f),
		new Color(0.412f, 0.247f, 0f, 1f),
		new Color(0, 0.118f, 0.427f, 1f)
	};

	/// <summary>
	/// When true each slot is its own team; when false slots 0 and 2 form team 0 and slots 1 and 3
	/// form team 1.
	/// </summary>
	public static bool ffa = true;
	public static bool useAI = true;
	public static bool mouseControl = true;
	public static bool noPickUp = false;
	public static bool partyOn = false;
	public static bool turnBasedParty = true;
	public static bool fullTurnBasedParty = false;
	public static bool disableEnvironmental = false;
	public static bool respawnRace = false;
	public static bool realTime = false;
	public static bool roundRobin = false;
	public static bool lives = false;
	public static int maxLives = 3;
	public static string loadMapName = "The Dice";

	/// <summary>
	/// Highest difficulty index; AILevel wraps back to 0 past it.
	/// </summary>
	public static int maxLevelAI = 2;
	public static bool lobbyRun = false;
	public static bool showAds = true;
	public static bool everyplayEnabled = false;
	public static int tournamentMap = 0;
	public static string[] tournamentMapList;
	public static int debugPowerup = 0;
	/// <summary>
	/// Powerup numbers allowed in party mode; LaunchGame replaces any other debugPowerup with 6.
	/// </summary>
	public static int[] validPowerUps = new int[] {
		0,
		1,
		2,
		4,
		6,
		8,
		9
	};
	/// <summary>
	/// Index into GameData.gd.maps; LaunchGame treats 0 as a random pick.
	/// </summary>
	public int mapID = 1;
	public bool showDebugMenu;
	public MenuController menuController;
	public GUIStyle noStyle;
	public float guiAlpha;
	public Animation animationObject;
	/// <summary>
	/// Blocks a second PlayGame during the one-second delay before LaunchGame runs.
	/// </summary>
	private bool launching;
	public GameObject optionsMenu;
	public bool triggerRight;
	public bool triggerLeft;
	public Transform mapPreviewPosition;
	public Renderer previewImageRenderer;
	public GameObject tempPrefab;
	public GameObject playerPrefab;
	public LightmapInfo[] lightmapInfo;
	public Button btnBackToMenu;
	public Button btnForceLaunch;
	public TextMesh lblArenaName;
	private bool launchButtonPressed;

	/// <summary>
	/// SetupGraphics runs first so the camera references exist before Start runs InitShuttles and
	/// starts the music fade.
	/// </summary>
	public void Awake()
	{
		instance = this;
		mouseControl = true;
		SetupGraphics();
		SetupPlayCount();
		GameLobby.lobbyRun = true;
		menuController = GetComponent<MenuController>();
	}

	/// <summary>
	/// Creates the ad prefab only when no AdController instance exists, so repeat calls do not
	/// stack copies.
	/// </summary>
	public void SetupChartboost()
	{
		if (AdController.instance == null) {
			Instantiate(chartboostPrefab, Vector3.zero, Quaternion.identity);
		}
	}

	/// <summary>
	/// Defaults to 0 when nothing has been saved yet.
	/// </summary>
	private void SetupPlayCount()
	{
		if (PlayerPrefs.HasKey("playCount")) {
			playCount = PlayerPrefs.GetInt("playCount");
		} else {
			playCount = 0;
		}
	}

	private void SavePlayCount()
	{
		PlayerPrefs.SetInt("playCount", playCount);
	}

	/// <summary>
	/// The order matters: utility is fetched before slots spawn players that play sounds, slots are
	/// filled before InitGameMode reads teams, and RandomMap sets mapID before SetMap shows it.
	/// </summary>
	public void Start()
	{
		GameLobby.menuLoc = MenuLocations.Lobby;
		Time.timeScale = 1;
		launching = false;
		utility = GetComponent<Utility>();
		InitPlayerSlots();
		InitShuttles();
		RandomMap();
		SetMap();
		InitGameMode();
		ResetWinCount();
		StartCoroutine(musicBox.FadeIn(0.2f));
		GA.API.Design.NewEvent("Started");
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so during the first five plays only map
	/// indices 0 to 5 come up; after that any map can.
	/// </summary>
	private void RandomMap()
	{
		if (playCount < 5) {
			mapID = UnityEngine.Random.Range(0, 6);
		} else {
			mapID = UnityEngine.Random.Range(0, GameData.gd.maps.Length);
		}
	}

	/// <summary>
	/// Looks up both cameras by scene object name; CameraAnimate is read from the main camera's
	/// parent.
	/// </summary>
	public void SetupGraphics()
	{
		theCamera = GameObject.Find("Main Camera");
		guiCamera = GameObject.Find("GUI Camera");
		cameraAnimate = (CameraAnimate)theCamera.transform.parent.GetComponent(typeof(CameraAnimate));
		AudioListener.volume = 0.5f;
	}

	public void ToggleParty()
	{
		partyOn = !partyOn;
	}

	/// <summary>
	/// Leaving free-for-all is allowed only with all four slots active, while returning to it is
	/// always allowed; with three active and ffa true the call returns without changing anything.
	/// </summary>
	public void ToggleFFA(int bID)
	{
		if (ActivePlayers() != 4 && ffa) {
			return;
		} 
		menuController.buttons[bID].ActivationCallback();
		ffa = !ffa;
		if (ffa) {
			SetFFA();
			InitShuttles();
		} else  {
			SetTeams();
			InitShuttles();
		}
	}

	/// <summary>
	/// Checks run in order: already launching, map not owned (sends the store the map), then fewer
	/// than two active slots.
	/// </summary>
	public void PlayGame(int bID)
	{	
		if (launching) {
			return;
		}
		if (!GameData.gd.maps[mapID].available) {
			Debug.Log("User does not own this content. Send to Purchase screen");
			GameStore.gs.PlayOnUnavailable(mapID);
			return;
		}
		if (ActivePlayers() < 2) {
			utility.PlaySound("TurnOver", 1f);
			return;
		}
		// Counting stops at 5, which is also where RandomMap stops restricting the map range.
		if (playCount < 5) {
			playCount++;
			SavePlayCount();
		}
		launching = true;
		utility.PlaySound("Begin", 1f);
		guiCamera.SetActive(false);
		StartCoroutine(cameraAnimate.FadeOut(1.25f)); 
		// LaunchGame runs after one second, while the camera fade takes 1.25 seconds.
		Invoke("LaunchGame", 1f);
		StartCoroutine(musicBox.FadeOut(1f));
	}

	/// <summary>
	/// Makes two passes, first counting and then filling, and skips index 0. Example: five maps
	/// with only 2 and 4 available gives {2, 4}; if none are available the array is empty.
	/// </summary>
	public static int[] ValidLevels()
	{
		int lvlCount = 0;
		for (var i = 1; i < GameData.gd.maps.Length; i++) {
			if (GameData.gd.maps[i].available) {
				lvlCount++;
			}
		}
		int[] levels = new int[lvlCount];
		lvlCount = 0;
		for (var i = 1; i < GameData.gd.maps.Length; i++) {
			if (GameData.gd.maps[i].available) {
				levels[lvlCount] = i;
				lvlCount++;
			}
		}
		return levels;
	}

	public void LaunchGame()
	{	
		// Rechecked because mapID may have changed during the one-second delay.
		if (!GameData.gd.maps[mapID].available) {
			return;
		}
		loadMapName = GameData.gd.maps[mapID].sceneName;
		// The random index selects an entry of ValidLevels, so only available maps can be loaded.
		if (mapID == 0) {//random
			int randomMap = Random.Range(0, ValidLevels().Length);
			mapID = randomMap;
			loadMapName = GameData.gd.maps[ValidLevels()[randomMap]].sceneName;
		}
		//sniff the powerups to insure that we aren't launching with an illegal 
		//power-up in party mode.
		if (partyOn) {
			bool foundIt = false;
			for (int i = 0; i < validPowerUps.Length; i++) {
				if (debugPowerup == validPowerUps[i]) {
					foundIt = true;
				}
			}
			if (!foundIt) {
				debugPowerup = 6;//set to plunger.
			}
			//disable pickup in party mode.
			noPickUp = true;
		}
		//here we track events
		if (trackEvents) {
			// Logs the arena name only when the all-arenas purchase flag equals 1.
			if (GameStore.gs.allArenas.purchased == 1) {
				GA.API.Design.NewEvent("All_Levels:" + loadMapName);
			}
			for (int i = 0; i < players.Length; i++) {				
				if (!players[i].ai && players[i].active) {
					GA.API.Design.NewEvent("Players:Skin:" + players[i].skin.ToString());
				}
			}
			GA.API.Design.NewEvent("Settings:Realtime:" + realTime.ToString());
			GA.API.Design.NewEvent("Settings:Evil_Crates:" + disableEnvironmental.ToString());
			GA.API.Design.NewEvent("Players:Count:" + PlayerCount().ToString());
		}		
		// Cleared before loading so the flag does not stay set in the static-backed state.
		launching = false;
		Application.LoadLevel(loadMapName);//launch
	}

	public void InitGameMode()
	{
		if (ffa) {
			SetFFA();
		} else {
			SetTeams();
		} 
		InitShuttles();
	}

	/// <summary>
	/// Colors each platform by its player's team, so teams must already be assigned.
	/// </summary>
	public void InitShuttles()
	{
		for (var i = 0; i < lobbyShuttles.Length; i++) {
			SetPlatformSkin(i);
		} 
	}

	/// <summary>
	/// Each Rotate turns relative to the shuttle's current yaw, and SetTeams uses the opposite
	/// signs, so switching back and forth returns the shuttles to where they started.
	/// </summary>
	public void SetFFA()
	{//for four players
		for (var i = 0; i < lobbyShuttles.Length; i++) {
			players[i].team = i;
		}	
		StartCoroutine(Rotate(lobbyShuttles[0].loc, 45, 10));
		StartCoroutine(Rotate(lobbyShuttles[1].loc, 45, 10));
		StartCoroutine(Rotate(lobbyShuttles[2].loc, -45, 10));
		StartCoroutine(Rotate (lobbyShuttles[3].loc, -45, 10));
	}

	/// <summary>
	/// Unlike SetFFA, this assigns teams after starting the rotations.
	/// </summary>
	public void SetTeams()
	{	
		StartCoroutine(Rotate(lobbyShuttles[0].loc, -45, 10));
		StartCoroutine(Rotate(lobbyShuttles[1].loc, -45, 10));
		StartCoroutine(Rotate(lobbyShuttles[2].loc, 45, 10));
		StartCoroutine(Rotate (lobbyShuttles[3].loc, 45, 10));
		players[0].team = 0;
		players[2].team = 0;
		
		players[1].team = 1;
		players[3].team = 1;
	}

	/// <summary>
	/// The platform skin follows the team rather than the slot, so in team mode slots 0 and 2 look
	/// the same.
	/// </summary>
	public void SetPlatformSkin(int id)
	{
		lobbyShuttles[id].saucerModel.renderer.material = GameData.gd.platformSkins[players[id].team].baseSkin;
		lobbyShuttles[id].cannonModel.renderer.material = GameData.gd.platformSkins[players[id].team].secondSkin;
	}

	/// <summary>
	/// On the first lobby load each record is created empty and its pod dropped; on later loads
	/// active slots respawn as AI or human and inactive ones are dropped.
	/// </summary>
	public void InitPlayerSlots()
	{
		for (int i = 0; i < 4; i++) {
			lobbyShuttles[i].dropper.InitObjects();
			if (players[i] == null) {
				players[i] = new Player();
				players[i].name = playerNames[ i ];
				players[i].color = playerColors[ i ];
				players[i].team = i;
				players[i].skin = -1;
				players[i].lives = maxLives;
				players[i].active = false;
				players[i].controller = null;
				players[i].weeOne = null;
				DropPlayer( i );
			} else {
				if (players[i].active) {
					if (players[i].ai) {
						RejoinAI(i);
					} else {
						ReJoinPlayer(i);
					}
				} else {
					DropPlayer(i);
				}
			}
		}	
	}

	/// <summary>
	/// Unlike ResetPlayer, keeps wins and skin.
	/// </summary>
	public static void ResetPlayerStats()
	{
		for (int i = 0; i < players.Length; i++)
		{
			players[i].lives = maxLives;
			players[i].kills = 0;
			players[i].deaths = 0;
			players[i].deadRounds = 0;
   			players[i].diedInRound = -1;
			players[i].checkedIn = false;
		
		}
	}

	/// <summary>
	/// Also clears wins and sets skin to -1, the "no skin" value that SpawnPlayer replaces with a
	/// fresh one.
	/// </summary>
	public void ResetPlayer(int playerID)
	{
		players[playerID].lives = maxLives;
		players[playerID].kills = 0;
		players[playerID].deaths = 0;
		players[playerID].wins = 0;
		players[playerID].deadRounds = 0;
		players[playerID].diedInRound = -1;
		players[playerID].checkedIn = false;
		players[playerID].skin = -1;//reset, too
	}

	public static void ResetWinCount()
	{
		for (int i = 0; i < players.Length; i++)
		{
			players[i].wins = 0;
		}
	}

	/// <summary>
	/// Locked maps get a "[LOCKED]" prefix and their locked image when one is assigned, otherwise
	/// the normal image.
	/// </summary>
	public void SetMap()
	{
		if (!GameData.gd.maps[mapID].available) {
			lblArenaName.text = "[LOCKED] " + GameData.gd.maps[mapID].publicName;
			if (GameData.gd.maps[mapID].mapImageLocked) {
				previewImageRenderer.material.mainTexture = GameData.gd.maps[mapID].mapImageLocked;
			} else {
				previewImageRenderer.material.mainTexture = GameData.gd.maps[mapID].mapImage;
			}
		} else {
			lblArenaName.text = GameData.gd.maps[mapID].publicName;
			previewImageRenderer.material.mainTexture = GameData.gd.maps[mapID].mapImage;
		}
	}

	/// <summary>
	/// true steps forward. Both ends wrap: with 8 maps, forward from 7 gives 0 and backward from 0
	/// gives 7.
	/// </summary>
	public void ChangeMap(bool direction)
	{
		utility.PlaySound("Swipe", 1f);
		if (direction) {
			if (mapID >= GameData.gd.maps.Length - 1) {
				mapID = 0;
			} else {
				mapID += 1;
			} 
		} else {
			if (mapID <= 0) {
				mapID = GameData.gd.maps.Length - 1;
			} else {
				mapID -= 1;
			}
		}
		SetMap();	
	}

	/// <summary>
	/// Frees the current skin, then steps in the chosen direction with wraparound until it finds an
	/// unused skin, which it marks used and returns. Example: 4 skins, current 1, skin 2 taken:
	/// forward frees 1, skips 2 and returns 3. Starting from -1, forward tries 0 first and backward
	/// tries the last skin first.
	/// </summary>
	public int NextSkin(int currentSkin, bool forward)
	{
		int tmpSkin = currentSkin;
		bool skinAvail = false;

		if (tmpSkin != -1) {
			GameData.gd.playerSkins[tmpSkin].used = false;
		}

		if (forward) {		
			while (skinAvail == false) {
				if (tmpSkin < GameData.gd.playerSkins.Length - 1) {
					tmpSkin++;	
				} else {
					tmpSkin = 0;
				}	
				if (!GameData.gd.playerSkins[tmpSkin].used) {
					GameData.gd.playerSkins[tmpSkin].used = true;
					skinAvail = true;
					return tmpSkin;
				}
			}
		} else {
			while (skinAvail == false) {
				if (tmpSkin > 0) {
					tmpSkin--;	
				} else {
					tmpSkin = GameData.gd.playerSkins.Length - 1;
				}
				if (!GameData.gd.playerSkins[tmpSkin].used) {
					skinAvail = true;
					GameData.gd.playerSkins[tmpSkin].used = true;
					return tmpSkin;
				}
			}
		}
		GameData.gd.playerSkins[tmpSkin].used = true;
		return tmpSkin;
	}

	/// <summary>
	/// Sets active before anything else, so counts taken later include this slot. The prefab is
	/// parented to the spawn transform.
	/// </summary>
	public void SpawnPlayer(int playerID)
	{
		players[playerID].active = true;
		GameObject player = (GameObject)Instantiate(playerPrefab, lobbySpawns[playerID].loc.position, lobbySpawns[playerID].loc.rotation);
		player.transform.parent = lobbySpawns[playerID].loc;
		utility.PlaySoundAtLoc("PlayerSpawn", lobbySpawns[playerID].loc.position);
		player.name = "Player" + playerID;
		players[playerID].weeOne = (WeeOne)player.GetComponentInChildren(typeof(WeeOne));
		// A kept skin is marked used again so NextSkin for other slots skips it.
		if (players[playerID].skin == -1) {
			players[playerID].skin = NextSkin(players[playerID].skin, true);
		} else {
			GameData.gd.playerSkins[players[playerID].skin].used = true;
		}
		players[playerID].weeOne.SetSkin(players[playerID].skin);
		lobbyShuttles[playerID].occupied = true;
		// Joining resets the team to the slot index whatever the current mode.
		players[playerID].team = playerID;
		launchButton.Disabled(!EnoughPlayersToStart());
	}

	/// <summary>
	/// Does nothing for an inactive slot.
	/// </summary>
	public void RemovePlayer(int playerID)
	{
		if (!players[playerID].active) {
			return;
		}
		if (!players[playerID].ai) {
			lobbyShuttles[playerID].lblLaunch.text = "PLAY " + playerNames[ playerID ];
			Effects.instance.PlayDeath(playerID, lobbySpawns[playerID].loc.position);
		} else {
			lobbyShuttles[playerID].lblAI.text = "ADD COMPUTER";
		}
		players[playerID].active = false;
		// Must run before ResetPlayer, which overwrites skin with -1.
		GameData.gd.playerSkins[players[playerID].skin].used = false;
		lobbyShuttles[playerID].occupied = false;
		ResetPlayer(playerID);
		// The WeeOne's parent is the root of the instantiated prefab, so destroying it removes the
		// whole player.
		if (players[playerID].weeOne) {
			Destroy(players[playerID].weeOne.transform.parent.gameObject );
		}
		// Cleared last because the label branch above reads it.
		players[playerID].ai = false;
		launchButton.Disabled(!EnoughPlayersToStart());
	}

	/// <summary>
	/// ai is set before SpawnPlayer so active and AI counts see this slot as AI.
	/// </summary>
	public void AddAI(int pID)
	{
		players[pID].ai = true;
		RaisePlayer(pID);
		lobbyShuttles[pID].lblAI.text = difficulties[players[pID].aiDifficulty];
		SpawnPlayer(pID);
	}

	/// <summary>
	/// Cycles 0, 1, 2, 0 with maxLevelAI at 2.
	/// </summary>
	public void AILevel(int pID)
	{
		int x = players[pID].aiDifficulty + 1;
		if (x > GameLobby.maxLevelAI) {
			x = 0;
		}
		players[pID].aiDifficulty = x;
		lobbyShuttles[pID].lblAI.text = difficulties[players[pID].aiDifficulty];
	}

	public void SkinForward(int playerID)
	{
		if (!players[playerID].active) {
			return;
		}
		players[playerID].skin = NextSkin(players[playerID].skin, true);
		players[playerID].weeOne.SetSkin(players[playerID].skin);
		utility.SpawnEffectAtLoc("ChangeSkin", lobbySpawns[playerID].loc.position + Vector3.up, lobbySpawns[playerID].loc.rotation);
	}

	/// <summary>
	/// Returns the index of the entry whose name matches, or -1.
	/// </summary>
	public int ValidLightMap(string previewName)
	{
		for (int i = 0; i < lightmapInfo.Length; i++) {
			if (previewName == lightmapInfo[i].name) {
				return i; 
			}
		}
		return -1;
	}

	/// <summary>
	/// -1 from ValidLightMap means nothing changes. Builds one LightmapData per texture and assigns
	/// each texture as lightmapFar.
	/// </summary>
	public void InitLightmaps(int lmID)
	{
		if (lmID == -1) {
			return;
		}

		LightmapData[] ld = new LightmapData[lightmapInfo[lmID].lightmapTextures.Length];
		for (int i = 0; i < lightmapInfo[lmID].lightmapTextures.Length; i++) {
			ld [i] = new LightmapData ();
		}
		for (int i = 0; i < lightmapInfo[lmID].lightmapTextures.Length; i++) {
			ld [i].lightmapFar = lightmapInfo[lmID].lightmapTextures [i];
		}
		LightmapSettings.lightmaps = ld;
		LightmapSettings.lightmaps = ld;

	}
	/// <summary>
	/// The target is fixed at the start yaw plus degreesToRotate. Each frame slerps by deltaTime
	/// times speed, about 0.17 at 60 fps with speed 10, so it eases out, and it stops within one
	/// degree of the target.
	/// </summary>
	public IEnumerator Rotate(Transform target, int degreesToRotate, int speed)
	{
		Quaternion direction = Quaternion.Euler(target.eulerAngles.x, target.eulerAngles.y + degreesToRotate, target.eulerAngles.z);
		while (target.rotation != direction && Quaternion.Angle(target.rotation, direction) > 1f) {
			target.rotation = Quaternion.Slerp(target.rotation, direction, Time.deltaTime * speed);
			yield return null;
		}
	}

	public int ActivePlayers()
	{	
		int activeLocalPlayers = 0;
		for (int i = 0; i < players.Length; i++) {
			if (players[i].active) {
				activeLocalPlayers++;
			}	
		}
		return activeLocalPlayers;
	}

	/// <summary>
	/// SmoothDamp approaches 1 without reaching it, so the snap above 0.99 is what ends the loop.
	/// </summary>
	public IEnumerator FadeIn(float speed)
	{	
		float alpha = 0;
		float velocity = 0;
		while (alpha < 1) {
			alpha = Mathf.SmoothDamp(alpha, 1f, ref velocity, speed);
			if (alpha > 0.99f) {
				alpha = 1;
			}
			guiAlpha = alpha;
			yield return null;
		}
	}

	/// <summary>
	/// Mirror of FadeIn, snapping to 0 below 0.01.
	/// </summary>
	public IEnumerator FadeOut(float speed)
	{	
		float alpha = 1;
		float velocity = 0;
		while (alpha > 0) {
			alpha = Mathf.SmoothDamp(alpha, 0, ref velocity, speed);
			if (alpha < 0.01f) {
				alpha = 0;
			}
			guiAlpha = alpha;
			yield return null;
		}
	}

	/// <summary>
	/// Ignored while the launch panel or dropper is moving. RemovePlayer before SpawnPlayer clears
	/// any AI holding the slot and frees its skin.
	/// </summary>
	public void JoinPlayer(int pID)
	{
		if (lobbyShuttles[pID].pnlLaunch.inMotion) {
			return;
		}
		if (lobbyShuttles[pID].dropper.inMotion) {
			return;
		}
		lobbyShuttles[pID].btnAbort.gameObject.SetActive(true);//toggle
		lobbyShuttles[pID].btnLaunch.gameObject.SetActive(false);//toggle
		PlayerJoinUnjoinAI(pID);
		DeactivateAIPanel(pID);
		players[pID].launch = true;
		RemovePlayer(pID);
		Effects.instance.PlaySpawn(pID, lobbyShuttles[pID].effectLoc.position);//spawn effect;
		SpawnPlayer(pID);
		RaisePlayer(pID);
		lobbyShuttles[pID].lblLaunch.text = playerNames[ pID ];
	}

	/// <summary>
	/// Clearing launch lets ReadyForLaunch count this human slot as not ready.
	/// </summary>
	public void UnjoinPlayer(int pID)
	{
		if (lobbyShuttles[pID].pnlLaunch.inMotion) {
			return;
		}
		if (lobbyShuttles[pID].dropper.inMotion) {
			return;
		}
		players[pID].launch = false;
		DropPlayer(pID);
		lobbyShuttles[pID].btnAbort.gameObject.SetActive(false);//toggle
		lobbyShuttles[pID].btnLaunch.gameObject.SetActive(true);//toggle

		RemovePlayer(pID);
		ActivateAIPanel(pID);
	}

	/// <summary>
	/// Used on lobby reload for a human who was active: it skips the motion checks and RemovePlayer
	/// because there is no live object to clear.
	/// </summary>
	public void ReJoinPlayer(int pID)
	{
		players[pID].launch = true;
		lobbyShuttles[pID].btnAbort.gameObject.SetActive(true);//toggle
		lobbyShuttles[pID].btnLaunch.gameObject.SetActive(false);//toggle
		PlayerJoinUnjoinAI(pID);
		DeactivateAIPanel(pID);
		RaisePlayer(pID);
		SpawnPlayer(pID);
		lobbyShuttles[pID].lblLaunch.text = playerNames[ pID ];
	}

	private void DeactivateAIPanel(int pID)
	{
		//toggle
		lobbyShuttles[pID].pnlAI.Close();
		lobbyShuttles[pID].btnJoinAI.Disabled(true);
		lobbyShuttles[pID].btnUnjoinAI.Disabled(true);
	}

	private void ActivateAIPanel(int pID)
	{
		//toggle
		lobbyShuttles[pID].pnlAI.Open();
		lobbyShuttles[pID].btnJoinAI.Disabled(false);
		lobbyShuttles[pID].btnUnjoinAI.Disabled(false);
	}

	public void RejoinAI(int pID)
	{	
		lobbyShuttles[pID].btnJoinAI.gameObject.SetActive(false);
		lobbyShuttles[pID].btnUnjoinAI.gameObject.SetActive(true);
		AddAI(pID);
		RaisePlayer(pID);
	}

	/// <summary>
	/// RemovePlayer first lets an AI take over a slot a human was using.
	/// </summary>
	public void JoinAI(int pID)
	{
		if (lobbyShuttles[pID].pnlLaunch.inMotion) {
			return;
		}
		if (lobbyShuttles[pID].dropper.inMotion) {
			return;
		}
		lobbyShuttles[pID].btnJoinAI.gameObject.SetActive(false);
		lobbyShuttles[pID].btnUnjoinAI.gameObject.SetActive(true);
		RemovePlayer(pID);
		AddAI(pID);
		RaisePlayer(pID);
	}

	public void PlayerJoinUnjoinAI(int pID)
	{	
		lobbyShuttles[pID].btnJoinAI.gameObject.SetActive(true);
		lobbyShuttles[pID].btnUnjoinAI.gameObject.SetActive(false);
	}

	public void UnjoinAI(int pID)
	{	
		if (lobbyShuttles[pID].pnlLaunch.inMotion) {
			return;
		}
		if (lobbyShuttles[pID].dropper.inMotion) {
			return;
		}
		lobbyShuttles[pID].btnJoinAI.gameObject.SetActive(true);//toggle
		lobbyShuttles[pID].btnUnjoinAI.gameObject.SetActive(false);
		DropPlayer(pID);
		RemovePlayer(pID);
	}

	private bool AllAI()
	{
		for (int i = 0; i < players.Length; i++) {
			if (!players[i].ai) {
				return false;
			}	
		}	
		return true;
	}

	public void DropPlayers()
	{
		for (int i = 0; i < players.Length; i++) {
			DropPlayer(i);
		}
	}

	/// <summary>
	/// Activates the dropper only when its movers are at home, so a second call does not move it
	/// back up; the door animation always plays.
	/// </summary>
	public void DropPlayer(int pID)
	{
		if (lobbyShuttles[pID].dropper.MoversAreAtHome()) {
			lobbyShuttles[pID].dropper.Activate(Vector3.zero);
		}
		lobbyShuttles[pID].doors.Play("close");
	}

	/// <summary>
	/// Mirror of DropPlayer: moves only when the movers are away from home.
	/// </summary>
	public void RaisePlayer(int pID)
	{
		if (!lobbyShuttles[pID].dropper.MoversAreAtHome()) {
			lobbyShuttles[pID].dropper.Activate(Vector3.zero);
		}
		lobbyShuttles[pID].doors.Play("open");
	}

	/// <summary>
	/// Compares launch flags with every slot whose ai flag is false, including empty ones. Example:
	/// one human launched, one AI and two empty slots gives 1 against 3, so false.
	/// </summary>
	public bool ReadyForLaunch()
	{
		int playersToLaunch = 0;
		int humanPlayers = 0;
		bool launch = false;		
		for (var i = 0; i < players.Length; i++) {
			if (players[i].launch) {
				playersToLaunch ++;
			}
			if (!players[i].ai) {
				humanPlayers++;
			}			
		}
		if (playersToLaunch == humanPlayers) {	
			launch = true;
		}
		return launch;
	}

	public bool EnoughPlayersToStart()
	{
		if (ActivePlayers() > 1) {	
			return true; 
		} 
		return false;
	}

	/// <summary>
	/// CameraToArena clears the flag again in the same call.
	/// </summary>
	public void LaunchButton()
	{	
		if (launchButtonPressed) {
			return;
		}
		launchButtonPressed = true;
		CameraToArena();
	}

	public void ReturnToPlayers()
	{
		CameraManager.instance.mainAni.Play("ArenaToRearPlayers");
	}

	/// <summary>
	/// Each inactive slot becomes an AI at its current difficulty.
	/// </summary>
	public void FillAI()
	{
		for (var i = 0; i < players.Length; i++) {
			if (!players[i].active) {
				AddAI(i);
			}
		}	
	}

	public void KillAllAI()
	{
		for (var i = 0; i < players.Length; i++) {
			if (players[i].ai) {
				KillAI(i);
			}
		}
	}

	public void KillAI(int pID)
	{
		DropPlayer(pID);
		RemovePlayer(pID);
	}

	public void CameraToArena()
	{	
		launchButtonPressed = false;
		CameraManager.instance.mainAni.Play("SetToRearPlayers");
		CameraManager.instance.ActivateShuttleCams(false, "RearPlayersToArena");
	}

	/// <summary>
	/// Activates a launch panel only if it is at home, and FadeInShuttlesStage only if it is away,
	/// so each acts once per state.
	/// </summary>
	public void FadeOutShuttlesStage()
	{
		shuttlesStage.Play("FadeOut");	
		for (var i = 0; i < players.Length; i++) {
			if (lobbyShuttles[i].pnlLaunch.RotatorsAreAtHome()) {
				lobbyShuttles[i].pnlLaunch.Activate(Vector3.zero);
			}		

		}
	}
	public void FadeInShuttlesStage()
	{
		shuttlesStage.Play("FadeIn");
		for (var i = 0; i < players.Length; i++) {
			if (!lobbyShuttles[i].pnlLaunch.RotatorsAreAtHome()) {
				lobbyShuttles[i].pnlLaunch.Activate(Vector3.zero);
			}		
		}
	}

	/// <summary>
	/// Counts ai flags without checking active.
	/// </summary>
	public int AiCount()
	{
		int aiCount = 0;
		for (var i = 0; i < players.Length; i++) {
			if (players[i].ai) {
				aiCount++;
			}
		}
		return aiCount;
	}

	/// <summary>
	/// Counts only active human slots, the value logged as the player count at launch.
	/// </summary>
	public int PlayerCount()
	{
		int playerCount = 0;
		for (var i = 0; i < players.Length; i++) {
			if (!players[i].ai && players[i].active) {
				playerCount++;
			}
		}
		return playerCount;
	}

	/// <summary>
	/// True when every active slot is AI, or when there are no active slots and no AI.
	/// </summary>
	public bool OnlyAi()
	{
		if (this.AiCount() == this.ActivePlayers()) {
			return true;
		}
		return false;
	}
}
