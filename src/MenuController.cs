/*
 * Routes menu button presses, named by string, to the game, lobby, camera, settings and store
 * objects. Start looks up the game and lobby objects by name only when they exist in the scene, so
 * the same controller serves both the lobby and a match. The Next case fades out and then, after a
 * matching delay, either moves to the next map or shows an ad.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {

	public GamePrime gamePrime;
	public Settings settings;
	public Utility utility;
	public Button[] buttons;

	public void Start()
	{
		if (GameObject.Find("GamePrime")) gamePrime = GameObject.Find("GamePrime").GetComponent<GamePrime>();
		// This also overwrites the lobby's static instance with the component found on LobbyPrime.
		if (GameObject.Find("LobbyPrime")) GameLobby.instance = (GameLobby)GameObject.Find("LobbyPrime").GetComponent(typeof(GameLobby));
		if (GetComponent<Utility>()) utility = GetComponent<Utility>();
	}
	
	public void ActivationFailure(int bID)
	{
	}
	
	/// <summary>
	/// Runs 0.25 s after the Next case starts a 0.25 s fade-out, so the map change or ad follows
	/// the fade.
	/// </summary>
	public void NextMapPause()
	{
        // Changes map directly or shows an ad. Its object, GamePrime, stays active: the reload,
        // the fades and the presses on the ad run there.
        
        if (GameLobby.showAds != true)
        {
            gamePrime.GotoNextMap();
        }
        else
        {
            AdController.instance.ShowAd();
        }
	}

	/// <summary>
	/// buttonID is used only by the cases that need an index, such as Play, Join, Unjoin and
	/// AILevel; unknown element names fall through to the empty default.
	/// </summary>
	public void Activated(string element, int buttonID)
	{
		switch (element)
		{
			case "PauseButton":
				gamePrime.hudPrime.PauseButton();			// For in game menu button and overlays can call a pause
				break;
			
			// NextRound keeps the win counts, while Reset, Next and Quit clear them.
			case "NextRound":
				gamePrime.hudPrime.HideMenu();
				gamePrime.ResetMatch();
			break;
			
			case "Resume":
				// This is to fix a continue bug, where resume called instead of next game, on final level, continue will send reset call at resume method, when the player gets ahead or disconnected
				if (gamePrime.gameWon) Activated("Reset",0);
				
				// On a won game the Reset path runs first and these checks still follow; a pending
				// pause makes Resume do nothing.
				if (gamePrime.hudPrime.pauseGameCall) break;			
				gamePrime.hudPrime.HideMenu();
			break;
			
			case "Reset":
				gamePrime.hudPrime.HideMenu();
				gamePrime.ResetMatch();
				GameLobby.ResetWinCount();
			break;
			
			case "Next":
				gamePrime.hudPrime.HideMenu();
				GameLobby.ResetWinCount();
				StartCoroutine(GamePrime.instance.cameraAnimate.FadeOut(0.25f));
					Invoke("NextMapPause", 0.25f);
				//Activate ads, then goto next map..
				
			break;	
			
			case "CloseAd":
				AdController.instance.CloseAd();
				break;
			
			case "Quit":
				gamePrime.hudPrime.HideMenu();
				gamePrime.BackToMenu();
				GameLobby.ResetWinCount();
			break;
			
			case "Play":
				GameLobby.instance.PlayGame(buttonID);
			break;
			
			
			// Start and Options play their camera animation and open the doors; CloseOptions plays
			// the reverse and closes them.
			case "Start":
				CameraManager.instance.mainAni.Play("StartToPlayers");
				CameraManager.instance.DoorsOpen();
				
			break;
			
			
			case "Options":
				CameraManager.instance.mainAni.Play("StartToOptions");
				CameraManager.instance.DoorsOpen();
			break;
			
			case "Arenas": 
				CameraManager.instance.ActivateShuttleCams(false, "RearPlayersToArena");

			break;
			
			case "CloseOptions":
				CameraManager.instance.mainAni.Play("OptionsToStart");
				CameraManager.instance.DoorsClose();
			break;
			
			case "PowerUpParty":
			    GameLobby.instance.ToggleParty();
			break;
			
			case "TeamParty":
				GameLobby.instance.ToggleFFA(buttonID);
			break;
			
			case "Chaotic":
				settings.TogglePlane();
			break;
			
			case "Forward":
				GameLobby.instance.ChangeMap(true);
			break;
			
			case "Backward":
				GameLobby.instance.ChangeMap(false);
			break;
			
			case "Unjoin":
				GameLobby.instance.UnjoinPlayer(buttonID);
			break;
		
			case "Music":
				settings.ToggleMusic();
			break;
			
			case "Instructions":
				settings.ToggleInstructions();
			break;
			
			case "AILevel":
				GameLobby.instance.AILevel(buttonID);
			break;
			
			case "Realtime":
				settings.ToggleRealtime();
			

			break;
			
			case "ReturnToMenu":
				// Plays the set-to-players animation and starts the shuttle cameras toward the
				// start view.
				CameraManager.instance.mainAni.Play("SetToPlayers");
				CameraManager.instance.ActivateShuttleCams(false, "PlayersToStart");
			
			break;
			
			
			case "ReturnToPlayers":
				GameLobby.instance.ReturnToPlayers();
			
					
			break;
			
			case "ForceLaunch":
				GameLobby.instance.LaunchButton();
			break;
			
			case "Join":
				GameLobby.instance.JoinPlayer(buttonID);
			break;
			
			case "JoinAI":
				GameLobby.instance.JoinAI(buttonID);
			break;
			
			case "UnjoinAI":
				GameLobby.instance.UnjoinAI(buttonID);
			break;
			
			case "Cancel":
				
				// Need to check if menu is in store...
				if (GameLobby.menuLoc == GameLobby.MenuLocations.Store) GameStore.gs.HideStore();
				// The store is hidden only when it is the current location, but the location is
				// always set back to the lobby.
				GameLobby.menuLoc = GameLobby.MenuLocations.Lobby;
			break;
			
			case "Store":
				GameStore.gs.DisplayStore();
			break;
			
			case "UnlockAllArenas":
				GameStore.gs.UnlockAllArenas();
			break;
			
			case "OpenMapPackStore":
				GameStore.gs.OpenMapPackStore();
				
			break;
			
			case "ForwardMapPack":
				GameStore.gs.ChangeMapPack(true);
			break;
			
			case "BackwardMapPack":
				GameStore.gs.ChangeMapPack(false);
			break;
			
			case "BuyMapPack":
				GameStore.gs.BuyMapPack();
			break;
			
			case "ReturnToLevelSelection":
				GameStore.gs.CloseMapPackStore();
			break;
			
			case "RestorePurchases":
				GameStore.gs.RestorePurchases();
			break;
			case "QuitApp":
				Application.Quit();
				break;
			
			
			default:

			break;
			
		}
		
	}
	
}
