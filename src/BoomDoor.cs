/*
 * Door that shoves any colliding Player or PlayerModel away from the contact point. Unless its
 * BoomSumo has switched within the last second, it then triggers that sumo's Switch, which
 * activates every linked door.
 */
using UnityEngine;

public class BoomDoor : MonoBehaviour
{
	public BoomSumo boomSumo;
	private UniversalSwitch universalSwitch;

	void Start ()
	{
		universalSwitch = GetComponent<UniversalSwitch>();
	}

	//Activate the door
	public void Activate ()
	{
		universalSwitch.Activate(Vector3.zero);
	}

	private void OnCollisionEnter (Collision objectHit)
	{
		if(objectHit.collider.CompareTag("Player")||objectHit.collider.CompareTag("PlayerModel"))
		{
			//Find Push direction
			Vector3 pushDir = objectHit.transform.position - objectHit.contacts[0].point;
			objectHit.collider.rigidbody.WakeUp();
			objectHit.collider.rigidbody.AddForce(pushDir * 500);
			// BoomSumo.Start assigns boomSumo, so a collision before that runs has no sumo to
			// check.
			if(!boomSumo.recentSwitch)
			{
				boomSumo.Switch();
			}
		}
	}

}
