/*
 * Trigger that calls FallInTheHole on the PlayerController of any entering object tagged "Player";
 * AI-tagged objects are not handled here.
 */
using UnityEngine;

public class DetectFall : MonoBehaviour {
		
    public DeathController deathController;

	public void OnTriggerEnter(Collider objectHit) {
		
        if (objectHit.collider.CompareTag("Player")) 
		{
			PlayerController player = objectHit.collider.GetComponent<PlayerController>();
			player.FallInTheHole();
		}
		
	}

}
