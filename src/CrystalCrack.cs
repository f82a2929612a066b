/*
 * Crystal that breaks when a Player or CannonBall collider hits it. It plays breakSound at volume
 * 0.3 through the game utility reached from the hitter, and spawns an effect with the same name if
 * it has its own Utility. It then destroys itself after 0.1 seconds.
 */
using UnityEngine;

public class CrystalCrack : MonoBehaviour
{
	public Utility utility;

	public string breakSound = "CrystalCrack";

	public void Start ()
	{
		utility = GetComponent<Utility>();
	}

	public void OnCollisionEnter(Collision objectHit)
	{
		if(objectHit.collider.CompareTag("Player"))
		{
			PlayerController script = (PlayerController)objectHit.collider.GetComponent(typeof(PlayerController));
			script.gamePrime.utility.PlaySound(breakSound, 0.3f);

			if(utility)
			{
				utility.SpawnEffect(breakSound);
			}
			Destroy(gameObject, 0.1f);
		}
		else if(objectHit.collider.CompareTag("CannonBall"))
		{
			SmartBall script = (SmartBall)objectHit.collider.GetComponent(typeof(SmartBall));
			script.playerController.gamePrime.utility.PlaySound(breakSound, 0.3f);
			
			if(utility)
			{
				utility.SpawnEffect(breakSound);
			}
			Destroy(gameObject, 0.1f);
		}
	}
}
