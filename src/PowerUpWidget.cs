using UnityEngine;
using System.Collections;

//Power up widget positions, colors and rotates power up models
//Is initialized by player controller script, with info about the player and the power up widget's target
//object (which is its postion and direction in the player model).
public class PowerUpWidget : MonoBehaviour {
	public int playerID;
	public bool deployed;
	
	public GameObject bubble;
	public HudController hudController;
	public Holster holster;
	
	float startTime;
	float rotateStartTime; //specifically for the rotation aspect.
	
	public GameObject targetObject;
	bool callBack = false;
	
	public void Update () {
		
		// Spins continuously at speed degrees per second around rotateDirection.
		transform.Rotate(rotateDirection * Time.deltaTime * speed);
	}
	
	public void Deploy () {
		deployed = true;
		bubble.SetActive(false);
	}
	
	/// <summary>
	/// callBack is read only when the coroutine finishes, so setting it after starting still takes
	/// effect.
	/// </summary>
	public void Move (float duration, bool call) {
		Move (duration);
		callBack = call;
	}
	
	public void Move (float duration) {
		if (!targetObject)
			return;
		// Set even while a move is running, which changes that move's duration.
		moveDuration = duration;
		StartCoroutine(MoveToTarget());
	}
	
	//coroutine that handles lerping
	public IEnumerator MoveToTarget () {
		// A move already in progress ignores new requests.
		if (!stopped)
			yield break;
		
		stopped = false;
		
		startTime = Time.time;
		startPosition = transform.position;
		
		//move to the target
		while (Time.time - startTime < moveDuration) {
			// Lerps toward the live target position. With duration 1.75, the widget is halfway at
			// 0.875 s.
			this.transform.position = Vector3.Lerp(startPosition, targetObject.transform.position, (Time.time - startTime) / moveDuration);
			yield return true;
		}
		this.transform.position = targetObject.transform.position;
		
		//adjust rotation
		startRotation = transform.rotation;
		rotateStartTime = Time.time;
		// Rotation aligns over 0.25 s, after the position snaps.
		while (Time.time - rotateStartTime < rotateDuration) {
			transform.rotation = Quaternion.Lerp(startRotation, targetObject.transform.rotation, (Time.time - rotateStartTime) / rotateDuration);
			yield return true;
		}
		transform.rotation = targetObject.transform.rotation;
		
		
		//end
		stopped = true;
		// The HUD callback fires once, with the holster's id, after both phases.
		if (callBack) {
			holster.hudController.CallBack(holster.holsterID);
			callBack = false;
		}
	}
	
	public int speed = 5;
	public Vector3 rotateDirection = Vector3.up;
	
	bool stopped = true;
	float moveDuration = 1.75f;
	float rotateDuration = .25f;
	
	Vector3 startPosition = Vector3.zero;
	Quaternion startRotation = Quaternion.identity;
	
	public void OnTriggerEnter (Collider objectHit) {
		// Pickup only counts once deployed, and only for the owning player.
		if (!deployed)
			return;
		
		if (objectHit.transform.CompareTag("Player")) {
			PlayerController controller = (PlayerController)objectHit.GetComponent(typeof(PlayerController));
			
			if (playerID == controller.playerID) {
				holster.Used();
			}
		}
	}
}
