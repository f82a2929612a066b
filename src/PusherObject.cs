using UnityEngine;

public class PusherObject : MonoBehaviour {

	public Vector3 pushDirection;
	//weither or not the trigger cause a push
	public bool forceActive;
	
	//Send a message when the trigger is triggered
	public void OnTriggerEnter (Collider objectHit)
	{
		//if the force is turned on (stops it from being turned off via scripts)
		if(forceActive)
		{
			//Push AI or Player.
			if
			(
				objectHit.collider.CompareTag("Player") || 
				objectHit.collider.CompareTag("AI") || 
				objectHit.collider.CompareTag("PlayerModel")
			)
			{
				// The rigidbody sits on the collider's parent, so the collider must have a parent.
				if(objectHit.transform.parent.rigidbody == null) return;
				objectHit.transform.parent.rigidbody.WakeUp();
			}
			
		}
	}
	
	//Send a message while the trigger is triggered (after the first trigger message)
	public void OnTriggerStay (Collider objectHit)
	{
		if(forceActive)
		{
			//Push AI or Player.
			if
			(
				objectHit.collider.CompareTag("Player") || 
				objectHit.collider.CompareTag("AI") ||
				objectHit.collider.CompareTag("PlayerModel")
			)
			{
				if(objectHit.transform.parent.rigidbody == null) return;
				objectHit.transform.parent.rigidbody.WakeUp();
				// pushDirection is local to this object and is applied on every physics step while
				// the body stays inside.
				objectHit.transform.parent.rigidbody.AddForce(transform.TransformDirection(pushDirection));
			}
		}
	}
	
	public void Update ()
	{
	}
}
