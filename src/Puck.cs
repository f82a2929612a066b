/*
 * Puck that Activate pushes away from a given point. On collision it knocks Players back and sets
 * their lastHit to the last pusher's id. It returns to respawnPoint when Net is called, and
 * Earthquake jolts it randomly for earthquake seconds.
 */
using UnityEngine;
using System.Collections;

public class Puck : MonoBehaviour
{
	public Utility utility;

	public Transform respawnPoint;

	//the id of the player last touched
	public int lastPlayerPush = 99;

	public bool pushesPlayers = true;
	public float hitForce = 5000.0f;
	public float playerPushForce = 20000.0f;

	public float earthquake = 4.0f;
	public int earthquakeForce = 20000;
	public int earthquakeRadius = 50;

	void Start ()
	{
		utility = GetComponent<Utility>();
	}

	void Update ()
	{
	}

	//Activate Puck Motion
	public void Activate (Vector3 pos)
	{
		//Direction of puck
		Vector3 pushDir = (transform.position - pos);
		//wake up puck
		rigidbody.WakeUp();
		// The force scales with distance from pos: a point 2 units away gives 2 × 5000.
		rigidbody.AddForce(pushDir * hitForce);
	}

	//Activate player motion when puck hits them
	public void OnCollisionEnter (Collision objectHit)
	{
		if(objectHit.collider.CompareTag("Player"))
		{
			if(!pushesPlayers) return;
			utility.SpawnEffectAtLoc("PlayerCollision", objectHit.contacts[0].point, Quaternion.identity);
			//Find Push direction
			Vector3 pushDir = objectHit.collider.transform.position - objectHit.contacts[0].point;
			objectHit.collider.rigidbody.WakeUp();
			objectHit.collider.rigidbody.AddForce(pushDir * playerPushForce);
			PlayerController playerController = objectHit.collider.GetComponent<PlayerController>();
			// Stores this puck's last pusher on the player; after a respawn this is the reset
			// value 99.
			playerController.lastHit = lastPlayerPush;
			// The puck stops dead after hitting a player.
			rigidbody.velocity = Vector3.zero;
		}

		// Runs for every collision, whatever was hit.
		Effects.instance.PlayPuckImpact(transform.position + new Vector3(0, 138, 0));
	}

	/// <summary>
	/// Reached through SendMessage("Net") from a Net trigger the puck enters.
	/// </summary>
	public void Net ()
	{
		Respawn();
	}

	//Spawns the puck at its original location
	public void Respawn ()
	{
		rigidbody.velocity = Vector3.zero;
		transform.position = respawnPoint.position;
		transform.rotation = respawnPoint.rotation;
		// Resets the last pusher to the same 99 the field starts with.
		lastPlayerPush = 99;
	}

	public void Earthquake ()
	{
		StartCoroutine (EarthquakeEffect());
	}

	public IEnumerator EarthquakeEffect ()
	{
		// Runs for earthquake seconds and adds one force each 0.2 seconds, so 4 seconds gives
		// about 20 pushes.
		float earthquakeTimer = Time.time + earthquake;
		while(earthquakeTimer > Time.time)
		{
			Vector2 newPosition = Random.insideUnitCircle;
			// A random horizontal direction scaled by earthquakeForce, plus a vertical part equal
			// to the puck's current height; it is computed before the wait and applied after it.
			Vector3 forceVector = new Vector3(newPosition.x, 0, newPosition.y) * earthquakeForce + new Vector3(0, transform.position.y, 0);
			yield return new WaitForSeconds( 0.2f );
			rigidbody.AddForce(forceVector);
		}
	}
}
