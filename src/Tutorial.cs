/*
 * Runs the per-player tutorial. The last enabled instance is reachable through the static
 * instance. SpawnTutorialController creates one TutorialController per player ID from the matching
 * prefab and attaches its animations to that player's cannon. The Player methods forward game
 * events to that player's controller, but only while the player is active, stepping it through
 * pull back, aim and tap.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour {
	public static Tutorial instance;
	
	public GameObject[] displayScreens;
	
	public int phase = 0;
	
	public TutorialController[] tutorialControllers = new TutorialController[4];
	public GameObject[] tutorialControllerPrefabs = new GameObject[4];

	private void OnEnable () {
		// Set on each enable, so the most recently enabled tutorial wins.
		instance = this;
	}
	
	// Use this for initialization
	private void Start () {
	}
	
	//Spawn
	public void SpawnTutorialController (int pID, Vector3 loc, Quaternion rot) {
		// pID indexes both four-slot arrays and GameLobby.players, so it must be a valid player
		// index.
		GameObject newTutorialController = (GameObject)Instantiate(tutorialControllerPrefabs[pID], loc, rot);
		
		tutorialControllers[pID] = newTutorialController.GetComponent<TutorialController>();
		tutorialControllers[pID].pID = pID;
		
		// The pose is copied from the cannon before parenting, so the animations start aligned and
		// then follow it.
		tutorialControllers[pID].tutorialAnimations.transform.position = GameLobby.players[pID].controller.cannonModel.transform.position;
		tutorialControllers[pID].tutorialAnimations.transform.rotation = GameLobby.players[pID].controller.cannonModel.transform.rotation;
		
		tutorialControllers[pID].tutorialAnimations.transform.parent = GameLobby.players[pID].controller.cannonModel.transform;
		// AI players get no visible tutorial: the controller and its animations are deactivated.
		if (GameLobby.players[pID].ai) {
			tutorialControllers[pID].gameObject.SetActive(false);
			tutorialControllers[pID].tutorialAnimations.gameObject.SetActive(false);
		}
	}
	
	public void StartGame () {
	}

	private void EndTutorial () {
	}

	/* INPUT
	 * 
	 */

	public void PlayerFired (int pID) {
		// Firing ends the aim step and starts the tap step.
		if (GameLobby.players[pID].active)
			tutorialControllers[pID].EndRotate();
		if (GameLobby.players[pID].active)
			tutorialControllers[pID].BeginTap();
	}
	public void PlayerDetonated (int pID) {
		if (GameLobby.players[pID].active)
			tutorialControllers[pID].EndTap();
	}
	/// <summary>
	/// Engaging ends the pull-back step and starts the aim step.
	/// </summary>
	public void PlayerEngaged (int pID) {
		if (GameLobby.players[pID].active)
			tutorialControllers[pID].EndPullBack();
		if (GameLobby.players[pID].active)
			tutorialControllers[pID].BeginRotate();
	}
	public void PlayerFirstTurn (int pID) {
	
	}
	public void PlayerTurn (int pID) {
		if (GameLobby.players[pID].active)
			tutorialControllers[pID].StartTurn();
	}
	public void PlayerTurnEnd (int pID) {
		if (GameLobby.players[pID].active)
			tutorialControllers[pID].EndTurn();
	}
}
