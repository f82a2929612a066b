using UnityEngine;

public class PinballFlipper : MonoBehaviour
{
	public UniversalSwitch universalSwitch;
	public float playerForce = 15000;

	private bool started;

	void Start ()
	{
	}

	//Activate the universal switch to rotate the flipper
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
			// Like the bumper, the push grows with the distance between the player's centre and
			// the contact point.
			objectHit.collider.rigidbody.AddForce(pushDir * playerForce);

			universalSwitch.utility.PlaySound ("PinballFlipper", 1);
			universalSwitch.Activate(Vector3.zero);
			started = true;
		}
	}

	void Update ()
	{
		//Put this to sleep in case something goes wrong
		if(!universalSwitch.RotatorsAreAtHome() && !universalSwitch.inMotion)
		{
			Activate();
		}
	}
}
