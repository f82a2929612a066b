/*
 * Singleton that keeps lists of scene objects found by tag: InitHoles (also reached through
 * CheckHoles) refreshes the "Holes" array each time it is called, and StartGame fills safeSpots
 * from the "SafeSpot" tag.
 */
using UnityEngine;

public class AIControllerPrime : MonoBehaviour {
	private static AIControllerPrime instance = null;
	public static AIControllerPrime Instance { get { return instance; } }

	public GameObject[] holes;
	public GameObject[] safeSpots;
	public LayerMask holeLayer;

	// temp stuff
	public GameObject newHole;

	public bool debugCheck;

	void Awake ()
	{
		instance = this;
	}

	// Update is called once per frame
	void Update () {
	}

	void StartGame() {
		//For future safe spots
		safeSpots = GameObject.FindGameObjectsWithTag("SafeSpot");
	}

	public void InitHoles() {
		holes = GameObject.FindGameObjectsWithTag("Holes");
	}

	public void CheckHoles() {
		InitHoles();
	}
	
}
