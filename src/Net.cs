using UnityEngine;

public class Net : MonoBehaviour
{
	public GameObject messageTarget;

	public void OnTriggerEnter (Collider objectHit)
	{
		if(objectHit.collider.CompareTag("Puck"))
		{
			Debug.Log ("puck entered trigger");
			Puck puckScript = objectHit.GetComponent<Puck>();
			// The last pusher's id is passed along, and a target without a Goal method raises no
			// error.
			messageTarget.SendMessage("Goal", puckScript.lastPlayerPush, SendMessageOptions.DontRequireReceiver);
		}
	}
}
