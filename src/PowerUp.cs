/*
 * Handles one dropped power-up crate until someone collects it. The trigger and collision handlers
 * only choose an owner, or none, and destroy the object. OnDestroy then either fires an instant
 * effect through TriggerImmediately and Explode or passes the power-up to the owner's
 * PlayerController, and every path lowers PowerUpPrime's live count. PowerUpPrime.Next assigns
 * powerUpPrime and gamePrime right after creating the crate.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {
	
	public PowerUpPrime 			powerUpPrime;
	public int						spawnID;
	public GameObject 				spawnParticles;
	public int						powerUpID;
	public int						powerUps;
	public bool						instantTrigger;
	public int						shockwaveForce = 50000;
	public int						shockwaveRadius = 100;
	public int						earthquakeRadius = 50;
	public PlayerController 		powerUpOwner;
	public bool						sleepingSoon = false;
	
	public GamePrime				gamePrime;
	
	public GameObject				nuke;
	public GameObject				crate;
	
	public SmartBallSounds			powerUpSounds;
	
	public Utility					utility;
	
	public void Start()
	{
		utility = GetComponent<Utility>();
		if (spawnParticles)
		{
			Instantiate(spawnParticles, transform.position, transform.rotation);
		}
	}
	
	public void Update()
	{
		// Put ourselves to sleep if we get too tired
		if (!rigidbody.isKinematic && powerUpPrime.powerUpsSleep)
		{
			// The sleepingSoon flag keeps Kinematic from being scheduled more than once. Two
			// seconds after the body first sleeps it is frozen as kinematic, so later hits no
			// longer move it.
			if (!sleepingSoon)
			{
				if (rigidbody.IsSleeping())
				{
					Invoke("Kinematic", 2.0f);
					sleepingSoon = true;
				}
			}
		}
	}
	
	public void Kinematic()
	{
		rigidbody.isKinematic = true;
	}
	
	public void PickUp(PlayerController playerController)
	{	
		powerUpOwner = playerController;
		Destroy(gameObject);
	}
	
	public void OnTriggerEnter(Collider enterTarget)
	{
		// After the game is won, the crate is hidden rather than destroyed, so OnDestroy does not
		// run and no one receives the power-up.
		if (GamePrime.instance.gameWon)
		{
			gameObject.SetActive(false);
			return;
		}
		// Destroying the object hands control to OnDestroy with powerUpOwner set. A collider with
		// a player or AI tag but no PlayerController leaves the owner null, so the crate is only
		// removed.
		if (enterTarget.collider.CompareTag("AI") ||
			enterTarget.collider.CompareTag("Player") ||
			enterTarget.collider.CompareTag("PlayerModel"))
		{
			powerUpOwner = (PlayerController)enterTarget.collider.GetComponent(typeof(PlayerController));
			Destroy(gameObject);
		}
		else if (enterTarget.collider.CompareTag("CannonBall"))
		{
			SmartBall smartBall = (SmartBall)enterTarget.collider.GetComponent(typeof(SmartBall));
			// Ignore the smartBall if we don't have a playerController that owns this cannonball
			if (!smartBall.playerController)
				return;

			powerUpOwner = smartBall.playerController;
			Destroy(gameObject);
		}
		else if (enterTarget.collider.CompareTag("Puck"))
		{
			Puck puckScript = enterTarget.collider.GetComponent<Puck>();
			
			// Ignore if no last player touched the ball
			if (puckScript.lastPlayerPush == 99)
				return;
			
			powerUpOwner = GameLobby.players[puckScript.lastPlayerPush].controller;
			Destroy(gameObject);
		}
	}
	
	public void OnCollisionEnter(Collision wall)
	{
		if (gamePrime.gameWon)
		{
			gameObject.SetActive(false);
			return;
		}
		// A Death-tagged surface removes the crate with no owner, so OnDestroy only lowers the
		// live count. The final else branch does the same for every other tag.
		if (wall.transform.CompareTag("Death"))
		{
			Destroy(gameObject);
		}
		else if ( wall.transform.CompareTag("ground")	||
				  wall.transform.CompareTag("PowerUp") 	||
				  wall.transform.CompareTag("Map")		)
		{
			// Landing surfaces and other crates only produce an impact effect two units below the
			// centre and a quiet sound; the crate stays in play.
			utility.SpawnAttachedEffect("GroundImpact", new Vector3(0, -2, 0));
			utility.PlaySound("Impact", 0.2f);
		}
		else if (wall.transform.CompareTag("Player") ||
			     wall.transform.CompareTag("PlayerModel"))
		{
			powerUpOwner = (PlayerController)wall.gameObject.GetComponent(typeof(PlayerController));
			Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	public void OnDestroy()
	{
		if (powerUpOwner)
		{
			if (instantTrigger)
			{
				// An instant power-up detonates at the crate when collected. ID 7 also spawns the
				// RainOfFire effect here before TriggerImmediately starts the meteor shower.
				Effects.instance.PlayDetonation(transform.position);
				if (powerUpID == 7)
				{
					utility.SpawnEffect("RainOfFire");
				}
				TriggerImmediately();
			}
			else
			{
				// A player already carrying one loses the crate, which is no longer counted.
				if (powerUpOwner.carryingPowerUp)
				{
					powerUpPrime.PickedUp(spawnID);
					return;
				}
				
				powerUpOwner.LoadPowerUp(powerUpID, transform.position, transform.rotation);
				Effects.instance.PlayCratePoof(transform.position);
			}
		}
		// Both ownerless crates and non-carrying collectors reach this line; the carrying branch
		// above has already lowered the count before returning.
		powerUpPrime.PickedUp(spawnID);
	}
	
	public void TriggerImmediately()
	{
		// Only IDs 5, 7 and 9 have an instant effect: 5 shakes the camera and quakes within
		// earthquakeRadius, 7 starts the meteor shower, and 9 fires a shockwave over
		// shockwaveRadius. Any other ID just destroys the crate.
		switch (powerUpID)
		{
		case 5:
			gamePrime.cameraShake.Shake(4.0f, 0.0f);
			gamePrime.utility.PlaySound("Earthquake", 1.0f);
			Explode("Earthquake", earthquakeRadius);
			break;
		case 7:
			gamePrime.utility.PlaySound("MeteorActivation", 1.0f);
			powerUpPrime.Hellfire();
			break;
		case 9:
			utility.SpawnEffect("Nuclear");
			gamePrime.utility.PlaySound("Shockwave", 1.0f);
			Explode("Shockwave", shockwaveRadius);
			break;
		}
		Destroy(gameObject);
	}
	
	public void Explode(string type, int radius)
	{
		Vector3 explodedPosition = transform.position;
		// Gathers every collider within radius of the crate and applies the named effect by tag.
		// Any type other than Earthquake or Shockwave does nothing.
		Collider[] objectCollider = Physics.OverlapSphere(explodedPosition, radius);
		foreach(Collider affected in objectCollider)
		{
			if (!affected)
				continue;
			
			switch (type)
			{
			case "Earthquake":
				if (affected.collider.CompareTag("Player") ||
					affected.collider.CompareTag("AI"))
				{
					PlayerController playerController = (PlayerController)affected.GetComponent(typeof(PlayerController));
					playerController.Earthquake();
				}
				if (affected.collider.CompareTag("Puck"))
				{
					Puck puckScript = affected.GetComponent<Puck>();
					puckScript.Earthquake();
				}
				break;
			case "Shockwave":
				if (affected.collider.CompareTag("Player") ||
					affected.collider.CompareTag("AI"))
				{
					// Both ends of the subtraction use the target's own height, so the push is
					// horizontal. With the crate at (0,0,0) and a player at (3,5,4), the direction
					// is (3,0,4), normalised to (0.6,0,0.8), and is then multiplied by
					// shockwaveForce (50000 by default).
					Vector3 objectDirection = new Vector3(affected.transform.position.x, 
														  affected.transform.position.y,
														  affected.transform.position.z) - 
											  new Vector3(transform.position.x,
														  affected.transform.position.y,
														  transform.position.z);
					PlayerController playerController = (PlayerController)affected.GetComponent(typeof(PlayerController));
					playerController.TakeHit(99);
					affected.rigidbody.AddForce(objectDirection.normalized * shockwaveForce);
				}
				if (affected.collider.CompareTag("Puck") ||
					affected.collider.CompareTag("PowerUp"))
				{
					Vector3 objectDirection = new Vector3(affected.transform.position.x, 
														  affected.transform.position.y,
														 affected.transform.position.z) - 
											  new Vector3(transform.position.x,
														  affected.transform.position.y,
														  transform.position.z);
					affected.rigidbody.AddForce(objectDirection.normalized * shockwaveForce);
				}
				break;
			}
		}
	}
}
