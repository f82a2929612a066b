/*
 * Wall that breaks when a Player or CannonBall collider hits it. It plays an optional sound
 * through the game utility, reached via the hitter's script, spawns its particle effect and
 * destroys itself 0.1 seconds later; other colliders leave it intact.
 */
using UnityEngine;

public class BreakWall : MonoBehaviour
{
	public Utility utility;

	public string particleEffect = string.Empty;
	public string soundEffect = string.Empty;
	public float soundEffectVolume = 1;

	public void Start ()
	{
		utility = GetComponent<Utility>();
	}

	public void Update ()
	{
	}

	public void OnCollisionEnter(Collision objectHit)
	{
		if(objectHit.collider.CompareTag("Player"))
		{
			// Only the sound depends on soundEffect being non-empty; the particle effect spawns
			// either way.
			if(soundEffect != string.Empty)
			{
				PlayerController script = (PlayerController)objectHit.collider.GetComponent(typeof(PlayerController));
				script.gamePrime.utility.PlaySound(soundEffect, soundEffectVolume);
			}
			utility.SpawnEffect(particleEffect);
			Destroy(gameObject, 0.1f);
		}
		else if(objectHit.collider.CompareTag("CannonBall"))
		{
			if(soundEffect != string.Empty)
			{
				// A cannonball reaches the shared utility through its playerController.
				SmartBall script = (SmartBall)objectHit.collider.GetComponent(typeof(SmartBall));
				script.playerController.gamePrime.utility.PlaySound(soundEffect, soundEffectVolume);
			}
			utility.SpawnEffect(particleEffect);
			Destroy(gameObject, 0.1f);
		}
	}
}
