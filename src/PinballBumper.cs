/*
 * Bumper that handles a Player hit only while pushesPlayers is set. It adds 100 points through the
 * PinballScore singleton, pushes the player away from the contact point with playerPushForce and
 * plays the bumper sound.
 */
using UnityEngine;

public class PinballBumper : MonoBehaviour
{
	public bool pushesPlayers = true;
	public float playerPushForce = 15000;

	private UniversalSwitch universalSwitch;

	public Utility utility;

	void Start ()
	{
		utility = GetComponent<Utility>();
		universalSwitch = GetComponent<UniversalSwitch>();
	}

	public void OnCollisionEnter (Collision objectHit)
	{
		if(objectHit.collider.CompareTag("Player"))
		{
			if(!pushesPlayers) return;
			PinballScore.Instance.UpdateScore();
			//Find Push direction
			Vector3 pushDir = objectHit.collider.transform.position - objectHit.contacts[0].point;
			objectHit.collider.rigidbody.WakeUp();
			objectHit.collider.rigidbody.AddForce(pushDir * playerPushForce);
			Debug.Log ("Check!");
			utility.PlaySound ("PinballBumper", 1);
		}
	}
}
