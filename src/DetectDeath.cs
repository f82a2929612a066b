/*
 * Trigger volume that acts on what enters it by tag. Players and AI have their death recorded with
 * GamePrime, crediting the PlayerController's lastHit, before Die runs. Power-ups and cannonballs
 * are destroyed, pucks respawn, and anything else is sent "Decay", which is ignored when
 * unhandled.
 */
using UnityEngine;

public class DetectDeath : MonoBehaviour {
	
	public DeathController deathController;

	public void OnTriggerEnter(Collider objectHit) {
		
        if (objectHit.collider.CompareTag("Player") || objectHit.collider.CompareTag("AI")) 
		{
			PlayerController player = objectHit.GetComponent<PlayerController>();
			// Recorded before Die so the killer credit is read from the player first.
			deathController.gamePrime.RecordDeath(player.playerID, player.lastHit);
			
			player.Die();
		}
		else if(objectHit.collider.CompareTag("PowerUp") || objectHit.collider.CompareTag("CannonBall"))
		{
			Destroy(objectHit.gameObject);
		}
		else if(objectHit.collider.CompareTag("Puck"))
		{
			Puck piece = objectHit.GetComponent<Puck>();
			
			piece.Respawn();
		}
        else
		{
			objectHit.SendMessage("Decay", SendMessageOptions.DontRequireReceiver);
		}
	}

}
