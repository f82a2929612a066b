/*
 * Decides whether a plane delivers a power-up and which one, and shifts the odds as play goes on.
 * StartGame must run first: it fetches GamePrime and the PowerUpSpawn marker, builds the
 * cumulative weights and calls Next. Next rolls for a spawn, picks a visible landing point, builds
 * the plane and crate, and draws from the normal or environmental table. PowerUp reports back
 * through PickedUp and Hellfire.
 */
using UnityEngine;
using System.Collections;

public class PowerUpPrime : MonoBehaviour {
	
	[System.Serializable]
	public class PowerUpSpawn
	{
		public GameObject	spawn;
		public bool			spawned;
	}
	
	[System.Serializable]
	public class PowerUpController
	{
		public string		name;
		public float		percentage;
		/// <summary>
		/// Running total of percentage up to this entry, with the last entry forced to 1. Next
		/// picks the first entry whose cumulative reaches its roll.
		/// </summary>
		public float		cumulative;
		public bool			instantTrigger;
		public int			powerUpValue;
	}
	
	public GameObject		powerUp;
	public GameObject		powerUpPlane;
	public float 			powerUpChance = 0.25f;
	public int 				maxPowerUps = 10;
	public int 				powerUpSpawnHeight = 20;
	
	public GamePrime 		gamePrime;
	public int				powerUpSpawned;
	public Transform		powerUpSpawn;
	public int				lastSpawnedPowerUp = -1;
	public float			chanceOfEnvironmental = 0.1f;
	public float			chanceOfEnvironmentalIncrement = 0.05f;
	public float			maxChanceOfEnvironmental = 0.5f;
	public bool				environmentalOccured;
	
	public PowerUpController[]	powerUpController;
	public PowerUpController[]	powerUpControllerBad;
	public int				evilCount;
	public int				normalCount;
	
	public bool				powerUpsSleep = true;
	
	public int				hellfireDuration = 5;
	public float			hellfireAmount = 0.05f;
	public GameObject		meteor;
	
	public void Start()
	{
		// Real-time games raise the spawn chance to 0.7 and the environmental increment to 0.1,
		// replacing the Inspector values.
		if (GameLobby.realTime)
		{
			// Reset to default values if it's a Real Time Game
			powerUpChance = 0.7f;
			chanceOfEnvironmentalIncrement = 0.1f;
		}
		evilCount = 0;
		normalCount = 0;
	}
	
	public void StartGame()
	{
		gamePrime = GetComponent<GamePrime>();
		powerUpSpawn = GameObject.FindGameObjectWithTag("PowerUpSpawn").transform;
		// Percentages of 0.5, 0.3 and 0.2 give cumulatives of 0.5, 0.8 and 1.0. Forcing the last
		// entry to 1 means every roll lands on some entry.
		for (int i = 0; i < powerUpController.Length; i++)
		{
			if (i == 0)
			{
				powerUpController[i].cumulative = powerUpController[i].percentage;
			}
			else if (i == (powerUpController.Length - 1))
			{
				powerUpController[i].cumulative = 1f;
			}
			else
			{
				powerUpController[i].cumulative = powerUpController[i].percentage + powerUpController[i-1].cumulative;
			}
		}
		
		for (int i = 0; i < powerUpControllerBad.Length; i++)
		{
			if (i == 0)
			{
				powerUpControllerBad[i].cumulative = powerUpControllerBad[i].percentage;
			}
			else if (i == (powerUpControllerBad.Length - 1))
			{
				powerUpControllerBad[i].cumulative = 1f;
			}
			else
			{
				powerUpControllerBad[i].cumulative = powerUpControllerBad[i].percentage + powerUpControllerBad[i-1].cumulative;
			}
		}
		
		// In case we started the game, but the plane didn't come out
		// (no players are waiting for a new puck)
		Next();
	}
	
	public void Next()
	{
		if (gamePrime.gameWon)
			return;
		
		if (GameLobby.partyOn)
			return;
		
		float rng = Random.value;
		if (rng > powerUpChance || powerUpSpawned >= maxPowerUps)
		{
			return;
		}
		
		bool availableSpawn = false;
		int tries = 0;
		Vector3 targetVector = Vector3.zero;
		// Tries up to ten random points between minus and plus the marker's x and z. If none pass,
		// the last point tried is used anyway.
		for (int i = 0; i < 10; i++)
		{
			targetVector = new Vector3(Random.Range(-1.0f * powerUpSpawn.position.x, powerUpSpawn.position.x), 
									   powerUpSpawn.position.y, 
									   Random.Range(-1.0f * powerUpSpawn.position.z, powerUpSpawn.position.z));
			// The second ray aims at the point 1.2 times as far out horizontally, at height zero,
			// so the area just beyond the target must not be blocked by anything other than
			// ground.
			Vector3 cameraReflection = 1.2f * (targetVector - new Vector3(0, powerUpSpawn.position.y, 0)) - 
				Camera.main.transform.position;
			availableSpawn = CheckPowerUpSpawn(targetVector - Camera.main.transform.position) && CheckPowerUpSpawn(cameraReflection);
			if (availableSpawn)
				break;
			else
				tries += 1;
		}
		
		// The plane starts 100 units out along the target's horizontal direction, at height 70; a
		// target at (30, y, 40) gives (60, 70, 80).
		Vector3 initPosition = (targetVector - new Vector3(0, targetVector.y, 0)).normalized * 100.0f;
		initPosition.y = 70f;
		
		GameObject currentPowerUpPlane = (GameObject)Instantiate(powerUpPlane, initPosition, Quaternion.identity);
		PowerUpBomber currentPowerUpBomber = (PowerUpBomber)currentPowerUpPlane.GetComponent(typeof(PowerUpBomber));
		gamePrime.powerUpBomber = currentPowerUpBomber;
		currentPowerUpBomber.powerUpPrime = this;
		currentPowerUpBomber.InitPlane();
		// After LookAt faces the centre, the rotation is flipped so that forward points outward.
		// PowerUpBomber flies along -forward, which carries it inward.
		currentPowerUpPlane.transform.LookAt(new Vector3(0, initPosition.y, 0));
		currentPowerUpPlane.transform.rotation = Quaternion.LookRotation(-1.0f * currentPowerUpPlane.transform.forward, Vector3.up);
		
		GameObject currentPowerUp = (GameObject)Instantiate(powerUp, initPosition - 5.0f * Vector3.up, Quaternion.identity);
		PowerUp powerUpScript = (PowerUp)currentPowerUp.GetComponent(typeof(PowerUp));
		currentPowerUpBomber.powerUp = currentPowerUp;
		currentPowerUp.transform.parent = currentPowerUpPlane.transform;
		powerUpSpawned += 1;
		powerUpScript.powerUpPrime = this;
		
		// The time until release is horizontal distance divided by speed, counted from Go. From
		// (60, 80) to (30, 40) is 50 units, so at speed 100 the drop comes after 0.5 s.
		currentPowerUpBomber.timeToDrop = (initPosition - new Vector3(targetVector.x, initPosition.y, targetVector.z)).magnitude / currentPowerUpBomber.speed;
		
		PowerUpController[] controllerToUse;
		if (GameLobby.debugPowerup != 0 && !GameLobby.noPickUp)
		{
			// Debug console is ON, overriding normal controller mode
			controllerToUse = powerUpController;
			// instantTrigger comes from the entry holding the debug power-up, or the first entry
			// when none does.
			lastSpawnedPowerUp = 0;
			for (int i = 0; i < controllerToUse.Length; i++)
			{
				if (controllerToUse[i].powerUpValue == GameLobby.debugPowerup)
					lastSpawnedPowerUp = i;
			}
			powerUpScript.powerUpID = GameLobby.debugPowerup;
		}
		else
		{
			float environmentalRNG = Random.value;
			int tempPowerUp = 0;
			// Environmental entries are possible only after turn 2 or in real-time games. An
			// environmental spawn sets environmentalOccured, which forces the next spawn to be
			// normal.
			if (gamePrime.turns > 2 || GameLobby.realTime)
			{
				if (environmentalRNG > chanceOfEnvironmental || environmentalOccured || GameLobby.disableEnvironmental)
				{
					controllerToUse = powerUpController;
					if (chanceOfEnvironmental < maxChanceOfEnvironmental)
					{
						// The chance only grows while it is below maxChanceOfEnvironmental, so one
						// step can pass the cap. With 5 turns it rises by 0.05, plus
						// chanceOfEnvironmentalIncrement in real-time games.
						chanceOfEnvironmental += Mathf.Clamp01(gamePrime.turns / 100.0f);
						if (GameLobby.realTime)
							chanceOfEnvironmental += chanceOfEnvironmentalIncrement;							
					}
					environmentalOccured = false;
				}
				else
				{
					controllerToUse = powerUpControllerBad;
					if (chanceOfEnvironmental > 0.1f)
						chanceOfEnvironmental = 0.1f;
					
					environmentalOccured = true;
				}
			}
			else
				controllerToUse = powerUpController;
			
			environmentalRNG = Random.value;
			for (int i = 0; i < controllerToUse.Length; i++)
			{
				if (environmentalRNG <= controllerToUse[i].cumulative)
				{
					tempPowerUp = controllerToUse[i].powerUpValue;
					lastSpawnedPowerUp = i;
					
					break;
				}
			}
			
			// The last powerUp should get less likely
			float shareOfLastPowerUp = controllerToUse[lastSpawnedPowerUp].percentage * 0.5f;
			// Split the share back onto all powerups
			float shareToGive = shareOfLastPowerUp / (controllerToUse.Length - 1);
			
			// The picked entry loses half its percentage, which is split evenly among the rest,
			// and the cumulatives are rebuilt in the same pass. For example, 0.5, 0.3 and 0.2 with
			// index 0 picked become 0.25, 0.425 and 0.325. The shared array keeps the change for
			// later spawns.
			for (int i = 0; i < controllerToUse.Length; i++)
			{
				if (i == lastSpawnedPowerUp)
				{
					controllerToUse[i].percentage -= shareOfLastPowerUp;
				}
				else
				{
					controllerToUse[i].percentage += shareToGive;
				}
				if (i == 0)
				{
					controllerToUse[i].cumulative = controllerToUse[i].percentage;
				}
				else if (i == (controllerToUse.Length - 1))
				{
					controllerToUse[i].cumulative = 1f;
				}
				else
				{
					controllerToUse[i].cumulative = controllerToUse[i].percentage + controllerToUse[i-1].cumulative;
				}
			}
			
			powerUpScript.powerUpID = tempPowerUp;
		}
		// The pickup mode comes from the chosen table entry. Instant entries get the nuke model
		// and an evil plane; all others get a plain crate model, parented to the crate.
		powerUpScript.instantTrigger = controllerToUse[lastSpawnedPowerUp].instantTrigger;
		
		if (powerUpScript.instantTrigger)
		{
			GameObject nuke = (GameObject)Instantiate(powerUpScript.nuke, currentPowerUp.transform.position, currentPowerUp.transform.rotation);
			nuke.transform.parent = currentPowerUp.transform;
			currentPowerUpBomber.SetEvil();
			evilCount ++;
		}
		else
		{
			GameObject noNuke = (GameObject)Instantiate(powerUpScript.crate, currentPowerUp.transform.position, currentPowerUp.transform.rotation);
			noNuke.transform.parent = currentPowerUp.transform;
			normalCount ++;
		}
		
		powerUpScript.gamePrime = gamePrime;
	}
	
	public bool CheckPowerUpSpawn(Vector3 hitVector)
	{
		RaycastHit hit;
		// Casts up to 1000 units from the main camera along hitVector. The check passes when
		// nothing is hit or when the first hit is tagged ground.
		if (Physics.Raycast(Camera.main.transform.position, hitVector, out hit, 1000.0f))
		{
			if (!hit.collider.CompareTag("ground"))
			{
				return false;
			}
		}
		return true;
	}
	
	public void PickedUp(int spawnID)
	{
		powerUpSpawned -= 1;
	}
	
	public void Hellfire()
	{
		gamePrime.Opened();
		StartCoroutine(HellfireEffect());
	}
	
	public IEnumerator HellfireEffect()
	{
		// Spawns a meteor every hellfireAmount seconds for hellfireDuration seconds, calling
		// Opened for each meteor and Closed once at the end. Integer Random.Range excludes the
		// maximum, so x runs from -90 to 89 and z from -60 to 59.
		float hellfireTimer = Time.time + hellfireDuration;
		while (hellfireTimer > Time.time)
		{
			Vector3 newPosition = new Vector3(Random.Range(-90, 90), 100, Random.Range(-60, 60));
			GameObject newMeteor = (GameObject)Instantiate(meteor, newPosition, Quaternion.identity);
			Meteor meteorScript = (Meteor)newMeteor.GetComponent(typeof(Meteor));
			meteorScript.gamePrime = gamePrime;
			gamePrime.Opened();
			yield return new WaitForSeconds(hellfireAmount);
		}
		gamePrime.Closed();
	}
}
