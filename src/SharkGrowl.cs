/*
 * Plays a "Growl" sound through Utility at random times. With the defaults, the first growl comes
 * 10 to 30 seconds after Start and each later one 30 to 50 seconds after the one before.
 */
using UnityEngine;

public class SharkGrowl : MonoBehaviour {
	public float timeToNextGrowl;
	public float minTimeBetweenGrowls = 30.0f;
	public float randomTimeAdded = 20;
	
	public Utility utility;
	
	public void Start() {
		timeToNextGrowl = Random.Range(0, randomTimeAdded) + Time.time + 10.0f;
		utility = GetComponent<Utility>();
	}
	
	public void Update () {
		if (Time.time > timeToNextGrowl) {
			utility.PlaySound("Growl", 1.0f);
			timeToNextGrowl = Random.Range(0, randomTimeAdded) + Time.time + minTimeBetweenGrowls;
		}
	}
}
