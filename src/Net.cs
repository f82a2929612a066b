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
			// The target (the puck) respawns through its Net; the last pusher's id goes along
			// unused.
			messageTarget.SendMessage("Net", puckScript.lastPlayerPush, SendMessageOptions.DontRequireReceiver);
		}
	}
}
