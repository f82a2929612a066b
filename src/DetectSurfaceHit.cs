/*
 * Trigger that spawns the DeathController's splash effect, through its Utility, at the position
 * and rotation of any entering player, AI, power-up or "WeeOne" object.
 */
using UnityEngine;

public class DetectSurfaceHit : MonoBehaviour {
	
	public DeathController deathController;

	public void OnTriggerEnter(Collider objectHit) {
		
		if(objectHit.collider.CompareTag("Player") || 
		   objectHit.collider.CompareTag("AI") ||
		   objectHit.collider.CompareTag("PowerUp") ||
		   objectHit.collider.CompareTag("WeeOne")) 
		{
            deathController.utility.SpawnEffectAtLoc(deathController.splashEffect, objectHit.collider.transform.position, objectHit.collider.transform.rotation);
		}
	}

}
