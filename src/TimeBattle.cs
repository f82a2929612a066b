/*
 * Runs a round in which covered holes are opened one at a time. Each Next call uncovers the hole
 * picked on the call before, re-covers the hole opened before that, then picks a new hole by
 * weighted random choice and aims the Hand at it. Holes opened less often get more weight, and
 * holes with a player nearby get none. The hole that is currently open is never picked. The marker
 * holes[1] follows the open hole, and holes[0] follows the upcoming one.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeBattle : MonoBehaviour {
	[System.Serializable]
	public class DeathHole {
		public int				id;
		public bool				selectable = true;
		public GameObject		holeCover;
		public bool				lastActive;
		public int				timesActive;
		public int				probability = 1;
		public int				angle;
		public Transform		target;
	}

	public int 					control;
	public Hand 				hand;
	public int 					nextHole = -1;
	public int 					lastHole = -1;
	public GamePrime 			gamePrime;
	public int					resetCounter;
	public DeathHole[]			deathHoles;
	public Transform[] 			holes;
	public Utility 				utility;
	public LayerMask 			playerMask;

	public void Awake() {
		GameObject gamePrimeObject = GameObject.Find("GamePrime");
		transform.parent = gamePrimeObject.transform;
		gamePrime = gamePrimeObject.GetComponent<GamePrime>();
	}
	
	public void Start() {
		utility = GetComponent<Utility>();
		if (GameObject.Find("GamePrime")) {
			resetCounter = 4;
			gamePrime.powerUpPrime.powerUpsSleep = false;
		}
		hand.timeBattle = this;
		// Random.value lies in [0,1], so control is 1 or -1 with roughly even odds before it is
		// passed to the hand.
		if (Random.value > 0.50f) {
			control = 1;
		} else {
			control = -1;
		}
		if (hand) {
			hand.control = control;
		}
		Next();
	}
	
	public void Update() {

	}
	
	public void Next() {
		Vector3	position;
		
		if (nextHole != -1) {
			position = deathHoles[nextHole].holeCover.transform.position;
			holes[1].transform.position = position;
			utility.SpawnEffectAtLoc("TimeBattlePoof", deathHoles[nextHole].holeCover.transform.position, Quaternion.identity);
			deathHoles[nextHole].holeCover.SetActive(false);
			// Marking the hole as last active keeps PickDeathHole from choosing it again while it
			// is open.
			deathHoles[nextHole].lastActive = true;
			deathHoles[nextHole].timesActive++;
			
			if (lastHole != -1) {
				deathHoles[lastHole].holeCover.SetActive(true);
				deathHoles[lastHole].lastActive = false;
				utility.SpawnEffectAtLoc("TimeBattlePoof", deathHoles[lastHole].holeCover.transform.position, Quaternion.identity);
			}
			lastHole = nextHole;
		}
		
		// When GamePrime exists, resetCounter starts at 4. Start's call and the next three count
		// it down to 0, so the fifth call makes every hole selectable. After that the counter is
		// negative and this branch no longer runs.
		if (resetCounter == 0) {
			AllHolesSelectable();
		}
		resetCounter--;
		
		nextHole = PickDeathHole();
		position = deathHoles[nextHole].holeCover.transform.position;
		holes[0].transform.position = position;
		hand.target = new Vector3(0.0f, deathHoles[nextHole].angle, 0);
		hand.targetRotation = deathHoles[nextHole].angle;
		hand.Next();
	}
	
	public void InitDeathHoles() {
		// Sets each hole's id to its index and its weight back to 1.
		for (int j=0; j<deathHoles.Length; j++) {
			deathHoles[j].id = j;
			deathHoles[j].probability = 1;
		}
	}
	
	public int SelectableHoles() {
		int total = 0;
		for (int j=0; j<deathHoles.Length; j++) {
			if (deathHoles[j].selectable) {
				total++;
			}
		}
		return total;
	}
	
	public void AllHolesSelectable() {
		for (int j=0; j<deathHoles.Length; j++) {
			deathHoles[j].selectable = true;
		}
	}
	
	public int PickDeathHole() {
		int 	j;
		int 	k;
		Collider [] nearby;
		
		List<int> selectableHoles = new List<int>();
		for (j=0; j<deathHoles.Length; j++) {
			if (deathHoles[j].selectable && !deathHoles[j].lastActive) {
				// Once a hole has been opened as many times as there are selectable holes, its
				// count starts over, so its weight returns to the top.
				if (SelectableHoles() == deathHoles[j].timesActive) {
					deathHoles[j].timesActive = 0;
				}
				// Example: with 4 selectable holes and timesActive 1, probability is 3 and the
				// loop below adds 4 entries, while a hole never opened adds 5. A player within
				// radius 7 sets it to -1, and then the loop adds no entries.
				deathHoles[j].probability = SelectableHoles() - deathHoles[j].timesActive;
				nearby = Physics.OverlapSphere(deathHoles[j].holeCover.transform.position, 7, playerMask);
				foreach (Collider obj in nearby) {
					if (obj.CompareTag("Player")) {
						deathHoles[j].probability = -1;
						break;
					}
				}
				for (k=0; k<=deathHoles[j].probability; k++) {
					selectableHoles.Add(j);
				}
			}
		}
		// With a player near every candidate, each of them gets one entry.
		if (selectableHoles.Count == 0) {
			for (j=0; j<deathHoles.Length; j++) {
				if (deathHoles[j].selectable && !deathHoles[j].lastActive) {
					selectableHoles.Add(j);
				}
			}
		}
		// The list is shuffled before one index is drawn from it, so a hole's chance equals its
		// share of the entries.
		RandomizeArray(selectableHoles);
		// The integer Random.Range excludes its upper bound, so Count lets any entry be picked.
		return selectableHoles[Random.Range(0, selectableHoles.Count)];
	}
	
	public void RandomizeArray(List<int> arr) {
		for (int i=arr.Count-1; i>0; i--){
			// The integer Random.Range excludes its upper bound, so i + 1 lets an element stay in
			// place.
			int n = Random.Range(0, i + 1);
			int t = arr[i];
			arr[i] = arr[n];
			arr[n] = t;
		}
	}
}
