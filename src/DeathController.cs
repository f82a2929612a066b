/*
 * Shared hub for the trigger scripts: it exposes GamePrime, found by object name, and the Utility
 * on the same object, plus the splash effect name that the triggers use through their
 * deathController field.
 */
using UnityEngine;

public class DeathController : MonoBehaviour {
	
	private static DeathController instance;
	
	public static DeathController Instance { get { return instance; } }
	
	public GamePrime gamePrime;
	public Utility utility;
	
	public string splashEffect = "SlimeSplash";
	
	void Awake () {
		instance=this;
	}
	
	// Use this for initialization
	void Start () {
		gamePrime = GameObject.Find("GamePrime").GetComponent<GamePrime>();
		utility = GetComponent<Utility>();
	}
}
