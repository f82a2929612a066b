/*
 * Builds and runs the shared in-game HUD. On start it places a corner for each player, the pause
 * and continue menus and the pause button in front of the HUD camera, and spawns a HUD prefab for
 * each active lobby player. The menu is shown or hidden through a sliding switch whose completion
 * calls SwitchMoveComplete, which flips menuDisplayed. A pause requested from the button is
 * applied only at that point, tracked by pauseGameCall. Round results spawn scoreboards and
 * schedule the next menu with timed Invoke calls.
 */
using System;
using UnityEngine;

public class HudPrime : MonoBehaviour {

	public GUIStyle style;
	public GUIText tempScore;
	public GameObject[] scoreBoardObject;
	public GameObject hudloc;
	public GameObject[] hudObject;
	public GamePrime gamePrime;
	
	public Camera hudCamera;
	public bool showScores;

	public MenuController menuController;
	public UniversalSwitch menuSwitch;
	
	public UniversalSwitch continueSwitch;
	public GameObject continueMenu;
	
	public GameObject pauseMenu;
	public GameObject pauseButton;
	public Texture menuButton;
	public GUIStyle noStyle;
	
	public bool menuDisplayed;
	public bool pauseGameCall;
	
	public Button[] continueButtons;
	public Button[] menuButtons;
	
	/// <summary>
	/// Placement of one player's HUD and scoreboard, filled in by InitPlayerHuds; huds is indexed
	/// by player ID.
	/// </summary>
	[System.Serializable]
	public class Hud
	{
		public Vector3 loc;
		public Quaternion rot;
		public HudController controller;
		public Vector3 scoreLoc;
		public int scoreSide;				// Number telling the score board which side its meant to display on
	}
	
	public Hud[] huds = new Hud[4];

	public void Start()
	{
		InitPlayerHuds();
		if (GameObject.Find("GamePrime")) gamePrime = GetComponent<GamePrime>();
	}

	public void PauseButton()
	{
		if (menuDisplayed)
		{
			// Presses are ignored while a pause is still pending, that is between ShowMenu(true)
			// and the end of the menu's slide.
			if (pauseGameCall) return;
			HideMenu();
			
			
			// HideMenu returns early when the game is won, so in that case the press only resets
			// the match.
			if (gamePrime.gameWon) gamePrime.ResetMatch();
		}
		else
		{
			if (pauseGameCall) return;
			
			if (gamePrime.gameWon)
			{
				gamePrime.ResetMatch();
			}
			else
			{
				ShowMenu(true);
			}
		}
	}
	
	public void DisplayScores(int winnerID, bool overallWinner)
	{
		// Only active players get a scoreboard, placed at their HUD's score location after their
		// holsters are emptied and deactivated.
		for (int p = 0; p < GameLobby.players.Length; p++)
		{
			if (GameLobby.players[p].active)
			{
				huds[p].controller.DisablePowerups();
				GameObject newScoreBoard = (GameObject)Instantiate(scoreBoardObject[p], huds[p].scoreLoc, Quaternion.identity);
				newScoreBoard.name = "scoreBoard" + p;
				ScoreBoard scoreBoard = (ScoreBoard)newScoreBoard.GetComponent(typeof(ScoreBoard));
				
				
				if (winnerID == p)
				{
					scoreBoard.winner = true;
				}
				scoreBoard.playerID = p;
				scoreBoard.InitScoreboard();
				// Displayed wins are capped at 2, so a player with 3 wins shows 2.
				if (GameLobby.players[p].wins > 2) scoreBoard.SetScore(2);
				else scoreBoard.SetScore(GameLobby.players[p].wins);
			}

		}
		
		// After an overall winner the menu comes in at 2.5 s, otherwise the continue menu does.
		// With only AI players, the next match or round starts by itself at 3.5 s.
		if (overallWinner) 
		{
			Invoke("ToggleMenu", 2.5f);

			if (GameLobby.instance.OnlyAi()) Invoke("AutoNextMatch", 3.5f);
		}
		else
		{
			Invoke("Continue", 2.5f);
			if (GameLobby.instance.OnlyAi()) Invoke("AutoNext", 3.5f);
		}
		
		Invoke("MoveFlyingText", 2f);
	}

	void MoveFlyingText()
	{
		FlyingText.instance.animator.Play("FlyOut");
	}
	
	public void DebugScoreBoards()
	{
		float dist = (hudCamera.transform.position - hudloc.transform.position).y;
		huds[0].loc = hudCamera.ViewportToWorldPoint(new Vector3(0, 1, dist));
		huds[0].rot = Quaternion.Euler(0,270,0);
		huds[0].scoreLoc = hudCamera.ViewportToWorldPoint(new Vector3(0, 1, dist));
		huds[0].scoreSide = 0;
		
		huds[1].loc = hudCamera.ViewportToWorldPoint(new Vector3(1, 0, dist));
		huds[1].rot = Quaternion.Euler(0,90,0);
		huds[1].scoreLoc = hudCamera.ViewportToWorldPoint(new Vector3(1, 0, dist));
		huds[1].scoreSide = 1;
		
		huds[2].loc = hudCamera.ViewportToWorldPoint(new Vector3(0, 0, dist));
		huds[2].rot = Quaternion.Euler(0,180,0);
		huds[2].scoreLoc = hudCamera.ViewportToWorldPoint(new Vector3(0, 0, dist));
		huds[2].scoreSide = 0;
		
		huds[3].loc = hudCamera.ViewportToWorldPoint(new Vector3(1, 1, dist));
		huds[3].rot = Quaternion.Euler(0,0,0);
		huds[3].scoreLoc = hudCamera.ViewportToWorldPoint(new Vector3(1, 1, dist));
		huds[3].scoreSide = 1;
		
		for (int h = 0; h < 4; h++)
		{
			GameObject newScoreBoard = (GameObject)Instantiate(scoreBoardObject[h], huds[h].scoreLoc, Quaternion.identity);
			newScoreBoard.name = "scoreBoard" + h;
		}
	}
	
	public int Winner()
	{
		// The strict comparison keeps the lower index on ties, and -1 is returned when nobody has
		// more than zero kills.
		int winner = -1;
		int killHigh = 0;
		for (int g = 0; g < GameLobby.players.Length; g++)
		{
			if (GameLobby.players[g].kills > killHigh)
			{	
				winner = g;
				killHigh = GameLobby.players[g].kills;
			}
		}
		return winner;
	}
	
	public void ShowMenu()
	{
		ToggleMenu();
	}
	
	// called when showing from pause button [] only
	public void ShowMenu(bool delayPause)
	{
		if (!menuSwitch.CheckMoveAllComplete()) return;			// If one of the switches is move only toggle back
		if (gamePrime.gameWon) return;							// If gameprime.GameWon, should call reset instead
		// The pause is not applied here; SwitchMoveComplete applies it once the menu has finished
		// sliding in.
		pauseGameCall = delayPause; 			// we pass true here to tell togglemenu to call pause when menu is shown

		ToggleMenu();
	}

	public void HideMenu()
	{
		if (!menuSwitch.CheckMoveAllComplete()) return;			// If one of the switches is move only toggle back
		if (gamePrime.gameWon) return;							// If gameprime.GameWon, should call reset instead
		gamePrime.Pause(false);									// We can call pause without delay here
		gamePrime.musicBox.Play();
		
		ToggleMenu();
	}

	public void ToggleMenu()
	{
		// The switch decides the direction of the slide, and menuDisplayed changes only in
		// SwitchMoveComplete.
		menuSwitch.Activate(Vector3.zero);
		if (gamePrime) gamePrime.utility.PlaySound("Options", 1f);
	}

	public void Continue()
	{
		continueSwitch.Activate(Vector3.zero);
		for (int b = 0; b < continueButtons.Length; b++) continueButtons[b].Disabled(false);
		if (gamePrime) gamePrime.utility.PlaySound("Options", 1f);
	}

	void AutoNext()
	{
		menuController.Activated("NextRound", 0);
	}
	
	void AutoNextMatch()
	{
		menuController.Activated("Next", 0);
	}
	
	// Called from the menuSwitch universal switch
	public void SwitchMoveComplete()
	{
		// The flag is flipped on every completed slide rather than read from the switch. A pending
		// pause is applied only when a slide ends with the menu shown, and is then cleared.
		menuDisplayed = !menuDisplayed;
		if (menuDisplayed && pauseGameCall)
		{
			pauseGameCall = false;
			gamePrime.musicBox.Pause();
			gamePrime.Pause(true);
		}
		
		for (int b = 0; b < menuButtons.Length; b++) menuButtons[b].Disabled(!menuDisplayed);					// This disables and reenables buttons, depending on current states
	}

	public void InitPlayerHuds()
	{
		float dist = (hudCamera.transform.position - hudloc.transform.position).y;
		menuSwitch.callBackObject = this.gameObject;
		
		// Viewport corners are assigned as follows: player 0 top-left, 1 bottom-right, 2
		// bottom-left, 3 top-right. scoreSide is 0 for the left corners and 1 for the right ones,
		// and each scoreboard shares its HUD's corner.
		huds[0].loc = hudCamera.ViewportToWorldPoint(new Vector3(0, 1, dist));
		huds[0].rot = Quaternion.Euler(0,270,0);
		huds[0].scoreLoc = hudCamera.ViewportToWorldPoint(new Vector3(0, 1, dist));
		huds[0].scoreSide = 0;
		
		huds[1].loc = hudCamera.ViewportToWorldPoint(new Vector3(1, 0, dist));
		huds[1].rot = Quaternion.Euler(0,90,0);
		huds[1].scoreLoc = hudCamera.ViewportToWorldPoint(new Vector3(1, 0, dist));
		huds[1].scoreSide = 1;
		
		huds[2].loc = hudCamera.ViewportToWorldPoint(new Vector3(0, 0, dist));
		huds[2].rot = Quaternion.Euler(0,180,0);
		huds[2].scoreLoc = hudCamera.ViewportToWorldPoint(new Vector3(0, 0, dist));
		huds[2].scoreSide = 0;
		
		huds[3].loc = hudCamera.ViewportToWorldPoint(new Vector3(1, 1, dist));
		huds[3].rot = Quaternion.Euler(0,0,0);
		huds[3].scoreLoc = hudCamera.ViewportToWorldPoint(new Vector3(1, 1, dist));
		huds[3].scoreSide = 1;
		
		// The pause menu and pause button sit at the middle of the left edge and the continue menu
		// at the middle of the right edge, each nudged along x by a fixed offset.
		pauseMenu.transform.position = hudCamera.ViewportToWorldPoint(new Vector3(0, 0.5f, dist)) + new Vector3(-3.5f, 0 ,0);
		
		continueMenu.transform.position = hudCamera.ViewportToWorldPoint(new Vector3(1, 0.5f, dist)) + new Vector3(2f, 0 ,0);
		
		pauseButton.transform.position = hudCamera.ViewportToWorldPoint(new Vector3(0, 0.5f, dist)) + new Vector3(1.75f, 0 ,0);
		for (int p = 0; p < GameLobby.players.Length; p++)
		{
			if (GameLobby.players[p].active)
			{
				
				if (Tutorial.instance != null)
				{
					Tutorial.instance.SpawnTutorialController(p, huds[p].loc, huds[p].rot);
				}
				
				GameObject hud = (GameObject)Instantiate(hudObject[p], huds[p].loc, huds[p].rot);
				hud.name = "hud" + p;
				huds[p].controller = (HudController)hud.GetComponent(typeof(HudController));
				// playerID must be set before InitHud, which uses it to pick the player's colour
				// and name.
				huds[p].controller.playerID = p;
				huds[p].controller.InitHud();
			}
		}
	}
}
