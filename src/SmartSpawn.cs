/*
 * Marks a spawn point as occupied while a collider tagged "Player" is inside its trigger, and
 * caches the GamePrime component and a drop zone transform for other code to read.
 */
using UnityEngine;

public class SmartSpawn : MonoBehaviour {
	public int 			id;
	public int 			team;
	public GamePrime 	gamePrime;
	public bool			occupied;
	public Transform	dropZone;
	
	public void Awake() {
		gamePrime = (GameObject.Find("GamePrime")).GetComponent<GamePrime>();
		// The "DropZone" child is looked up only when no drop zone was assigned in the inspector.
		if (!dropZone) {
			dropZone = transform.Find("DropZone").transform;
		}
	}
	
	public void OnTriggerExit(Collider objectHit) {
		if (objectHit.collider.CompareTag("Player")) {
			occupied = false;
		}
	}
	
	public void OnTriggerEnter(Collider objectHit) {
		if (objectHit.collider.CompareTag("Player")) {
			occupied = true;
		}
	}
	
	public void OnDrawGizmos() {
		Gizmos.DrawIcon(transform.position, "spawn.tif");
	}
}
