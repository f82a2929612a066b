/*
 * Reparents power-ups, "WeeOne" objects and player models that touch this plate's trigger onto the
 * plate, so they ride along with it. It can also report one check-in to a MapCheckIn found on its
 * parent.
 */
using UnityEngine;

public class TectonicPlate : MonoBehaviour {
	public bool 	checkInRequired;
	public bool 	checkedIn;
	public MapCheckIn mapOwner;
	
	public int 		currentPosition;
	public int 		nextPosition;
	public Vector3[] movementPositions;
	
	public void Start() {
		if (checkInRequired) {
			mapOwner = (MapCheckIn)(transform.parent.GetComponent(typeof(MapCheckIn)));
		}
	}

	public void Update () {
		
	}
	
	public void CheckIn() {
		// Repeated calls return here, so the map owner is told only once.
		if (checkedIn) {
			return;
		}
		mapOwner.CheckIn();
		checkedIn = true;
	}
	
	public void OnTriggerEnter(Collider objectHit) {
		if (objectHit.CompareTag("PowerUp") || objectHit.CompareTag("WeeOne")) {
			if (objectHit.transform.parent != transform) {
				objectHit.transform.parent = transform;
			}
		}
	}
	
	public void OnTriggerStay(Collider objectHit) {
		if (objectHit.CompareTag("PlayerModel")) {
			// A "PlayerModel" collider sits three levels below the object that gets reparented, so
			// the model's whole enclosing hierarchy moves with the plate.
			if (objectHit.transform.parent.parent.parent != transform) {
				objectHit.transform.parent.parent.parent = transform;
			}
		}
	}
}
