/*
 * Flies a plane that carries a power-up crate across the arena and releases it on schedule.
 * PowerUpPrime.Next sets the crate, timeToDrop and powerUpPrime, then calls InitPlane. Go runs
 * startDelay seconds later, which starts the clock and the flight, and the plane destroys itself
 * timeToLive seconds after Go.
 */
using UnityEngine;

public class PowerUpBomber : MonoBehaviour {
	
	public float					speed = 100;
	public int						timeToLive = 5;
	public GameObject 				powerUp;
	public float					timeToDrop;
	private float					timeKeep;
	public PowerUpPrime 			powerUpPrime;
	public bool						playPowerUpDrop;
	public GameObject				planeModel;
	
	public Texture					badPlaneTexture;
	public bool						evil;
	
	public bool						delayStart = true;
	public float					startDelay = 1.5f;
	
	public void Start()
	{
	}
	
	public void Abort()
	{
		Effects.instance.PlayDetonation(transform.position);
		if (powerUp)
		{
			Destroy(powerUp);
		}
		Destroy(gameObject);
	}
	
	public void InitPlane()
	{
		delayStart = true;
		Invoke("Go", startDelay);
	}
	
	public void SetEvil()
	{
		evil = true;
		planeModel.renderer.material.mainTexture = badPlaneTexture;
	}
	
	public void Go()
	{
		timeKeep = Time.time;
		Destroy(gameObject, timeToLive);
		delayStart = false;
	}
	
	public void Update()
	{
		if (delayStart)
			return;
		
		transform.Translate(-1.0f * Vector3.forward * Time.deltaTime * speed);
		
		if (powerUp)
		{
			// About 2.3 seconds before release, an evil plane plays EvilLaugh0 or EvilLaugh1,
			// because rounding Random.value yields 0 or 1. The playPowerUpDrop flag keeps this to
			// once per plane.
			if ((timeKeep + timeToDrop) - Time.time < 2.3 && !playPowerUpDrop)
			{
				playPowerUpDrop = true;
				if (evil)
				{
					string evilString = "EvilLaugh" + Mathf.RoundToInt(Random.value);
					powerUpPrime.gamePrime.utility.PlaySoundAtSource(evilString, 1.0f, planeModel);
				}
			}
			if (timeKeep + timeToDrop < Time.time && powerUp)
			{
				if (GamePrime.instance)
				{
					// Play powerup drop sound here
					GamePrime.instance.utility.PlaySound("PowerUpDrop", 0.5f);
				}
				// Release hands the crate to physics and detaches it from the plane, so it falls
				// freely and outlives the plane.
				powerUp.rigidbody.isKinematic = false;
				powerUp.transform.parent = null;
				powerUp = null;
			}
		}
	}
	
	public void OnDestroy()
	{
		powerUpPrime.gamePrime.powerUpBomber = null;
	}
}
