/*
 * Drives a switch that toggles its configured targets when a player, AI or player model enters its
 * trigger, or when code activates it. Movers slide between their start and a target object.
 * Rotators turn by a set angle and back. Pushers toggle a PusherObject along with particles and
 * sound. Trigger objects toggle state and relay activation to further switches. Activate also
 * calls LinkedActivate on linked switches, which fire their own targets without counting
 * activations or following their own links. Start runs InitObjects once to record start poses
 * before any activation.
 */
using UnityEngine;
using System.Collections;

public class UniversalSwitch : MonoBehaviour {
	[System.Serializable]
	public class Mover {
		public string name = "New Mover";
		public GameObject moveObject;
		public GameObject moveTarget;
		public float duration = 1.0f;
		/// <summary>
		/// This is the distance within which the object counts as already at its target, so the
		/// next activation sends it home.
		/// </summary>
		public float sensitivity = 0.1f;
		public bool isAtHome = true;

		public ParticleSystem particleEffect;
		public Material openMaterial;
		public Material closeMaterial;

		[HideInInspector]
		public float startTime;
		[HideInInspector]
		public Vector3 targetPosition;
		[HideInInspector]
		public bool stopped = true;
		[HideInInspector] 
		public Vector3 startPosition;
		[HideInInspector] 
		public Vector3 currentPosition;
	}

	[System.Serializable]
	public class Rotator {
		public string name = "New Rotator";
		public GameObject rotateObject;
		public int speed = 5;
		/// <summary>
		/// This vector, scaled by degreesToRotate, is added to the start Euler angles. For example,
		/// (0,1,0) and 45 turn the object 45 degrees about local y.
		/// </summary>
		public Vector3 rotationVector = new Vector3(0,1,0);
		public float degreesToRotate = 45.0f;
		public bool isAtHome = true;
		[HideInInspector]
		public bool stopped = true;
		[HideInInspector]
		public Quaternion targetRotation;

		[HideInInspector]
		public Quaternion startRotation;

		public string openSound;
		public string closeSound;

		public ParticleSystem particleEffect;
		public Material closeMaterial;
		public Material openMaterial;
	}

	[System.Serializable]
	public class Pusher {
		public string name = "New Pusher";
		public GameObject pusherObject;
		public ParticleSystem[] particleEffects;
		public string pushSound;
	}
	
	[System.Serializable]
	public class TriggerObject {
		public string name = "New Trigger Object";
		public GameObject[] triggerObjects;
		public Transform objectTransform;
		public bool objectIsActive = true;
		public string enableSound = "";
		public string disableSound = "";

		public UniversalSwitch[] linkedToTriggerSwitches;

		/// <summary>
		/// When this is true, only activations on the side that objectTransform.up points toward
		/// take effect.
		/// </summary>
		public bool positionMatters = true;
	}

	// switch settings
	public int activationsPerTurn = -1;
	public bool automaticReset;
	/// <summary>
	/// A slave switch ignores both its trigger and Activate, and moves only through LinkedActivate
	/// from another switch.
	/// </summary>
	public bool slaveSwitch;
	
	// activation targets
	public UniversalSwitch[] linkedSwitchs;
	public Mover[] movers;
	public Rotator[] rotators;
	public Pusher[] pushers;
	public TriggerObject[] triggerObjects;
	
	// special effects
	public Animation animatedEffect;
	
	// switch to send messages back too
	public bool inMotion = false;
	public GameObject callBackObject;
	public bool callBackOnRotate;
	
	public Utility utility;
	
	// track switch state
	private bool switchInitialized;
	/// <summary>
	/// This stays -1 until InitObjects copies activationsPerTurn. At 0 it blocks Activate.
	/// </summary>
	private int activations = -1;
	/// <summary>
	/// This is set by ForceActivate. While it is true, busy movers can be restarted, and
	/// FindMoveTarget toggles on the stored target instead of the measured distance.
	/// </summary>
	private bool forceActivate;
	
	// Initial initialization
	public void Start() {
		if (GetComponent<Utility>()) {
			utility = GetComponent<Utility>();
		}
		InitObjects();
	}
	
	public void InitObjects() {
		// The guard turns repeat calls into no-ops, so recorded start poses are not overwritten by
		// later mid-motion poses.
		if (switchInitialized) {
			return;
		}
		switchInitialized = true;
		activations = activationsPerTurn;
		// initialize movers
		for (int j=0; j<movers.Length; j++) {
			// Local positions keep each mover's path relative to its parent.
			movers[j].startPosition = movers[j].moveObject.transform.localPosition;
			movers[j].targetPosition = movers[j].startPosition;
			movers[j].stopped = true;
		}
		// initialize rotators
		for (int j=0; j<rotators.Length; j++) {
			rotators[j].startRotation = rotators[j].rotateObject.transform.localRotation;
			rotators[j].stopped = true;
		}
		// initialize pushers
		for (int j=0; j<pushers.Length; j++) {
			// Pushers and their particles start off, because Push toggles from this state.
			pushers[j].pusherObject.GetComponent<PusherObject>().forceActive = false;
			for (int k=0; k<pushers[j].particleEffects.Length; k++) {
				pushers[j].particleEffects[k].enableEmission = false;
			}
		}
		// initialize trigger objects
		for (int j=0; j<triggerObjects.Length; j++) {
			for (int k=0; k<triggerObjects[j].triggerObjects.Length; k++) {
				// Each trigger object starts shown or hidden to match objectIsActive.
				triggerObjects[j].triggerObjects[k].SetActive(triggerObjects[j].objectIsActive);
			}
		}
	}
	
	public void Activate(Vector3 smartballPosition) {
		int j;
		
		if (slaveSwitch) {
			return;
		}
        if (activations == 0) {
            return;
        }
        // Limited switches spend one activation here. Turn restores the count.
        if (activations != -1) {
            activations--;
        }
	
		// player hit me so fire all my targets up
		for (j=0; j<linkedSwitchs.Length; j++) {
			// LinkedActivate neither spends activations nor follows further links, so a linked
			// switch fires only its own targets.
			linkedSwitchs[j].LinkedActivate(smartballPosition);
		}
		for (j=0; j<movers.Length; j++) {
			// Each mover and rotator runs in its own coroutine, so all of them move at the same
			// time.
			StartCoroutine(Move(j));
		}
		for (j=0; j<rotators.Length; j++) {
			StartCoroutine(Rotate(j));
		}
		for (j=0; j<pushers.Length; j++) {
			Push(j);
		}
		for (j=0; j<triggerObjects.Length; j++) {
			Trigger(j, smartballPosition);
		}
	}
	
	public void LinkedActivate(Vector3 smartballPosition) {
		int j;

		for (j=0; j<movers.Length; j++) {
			StartCoroutine(Move(j));
		}
		for (j=0; j<rotators.Length; j++) {
			StartCoroutine(Rotate(j));
		}
		for (j=0; j<pushers.Length; j++) {
			Push(j);
		}
		for (j=0; j<triggerObjects.Length; j++) {
			Trigger(j, smartballPosition);
		}
	}
		
	public void ForceActivate() {
		forceActivate = true;
		Activate(Vector3.zero);
	}
	
	public void OnTriggerEnter(Collider objectHit) {
		if (slaveSwitch) {
			return;
		}
		if (objectHit.collider.CompareTag("Player") || objectHit.collider.CompareTag("AI") || objectHit.collider.CompareTag("PlayerModel")) {
			Activate(objectHit.transform.position);
		}
	}
	
	public void Turn() {
		if (activations == -1) {
			return;
		}
		activations = activationsPerTurn;
	}
	
	public IEnumerator Move(int g) {
		if (movers[g] == null) {
			yield break;
		}
			
		// A mover still in motion ignores new activations unless ForceActivate has been used.
		if (!movers[g].stopped && !forceActivate) {
			yield break;
		}
		
		FindMoveTarget(g);
		
		movers[g].stopped = false;
		movers[g].startTime = Time.time;
		movers[g].currentPosition = movers[g].moveObject.transform.localPosition;
		
		// move point to transform
		while ((Time.time - movers[g].startTime) < movers[g].duration) {
			// Progress is elapsed time divided by duration. For example, with duration 1 and 0.25
			// seconds elapsed, Lerp places the object a quarter of the way from currentPosition to
			// the target.
			movers[g].moveObject.transform.localPosition = Vector3.Lerp(movers[g].currentPosition, movers[g].targetPosition, ((Time.time - movers[g].startTime)/movers[g].duration));
			inMotion = true;
			yield return null;
		}
		
		// handle last step
		yield return null;
		// The loop stops before progress reaches 1, so the object is snapped exactly onto its
		// target.
		movers[g].moveObject.transform.localPosition = movers[g].targetPosition;
		
		// handle reset
		if (automaticReset) {
			// reset back to start
			FindMoveTarget(g);

			movers[g].startTime = Time.time;
			movers[g].currentPosition = movers[g].moveObject.transform.localPosition;
		
			// move point to transform
			while ((Time.time - movers[g].startTime) < movers[g].duration) {
				movers[g].moveObject.transform.localPosition = Vector3.Lerp(movers[g].currentPosition, movers[g].targetPosition, ((Time.time - movers[g].startTime)/movers[g].duration));
				inMotion = true;
				yield return null;
			}
		}
		
		// handle last step
		movers[g].moveObject.transform.localPosition = movers[g].targetPosition;
		
		// done moving -- cleanup
		movers[g].stopped = true;
		inMotion = false;
		
		// Each mover clears its flag before this check, so with several movers only the last one
		// to finish sends the message.
		if (callBackObject && CheckMoveAllComplete()) {
			callBackObject.SendMessage("SwitchMoveComplete", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void FindMoveTarget(int g) {
		if (forceActivate) {
			// In forced mode the mover toggles by its stored target. Unity's Vector3 equality
			// allows a tiny tolerance.
			if (movers[g].targetPosition == movers[g].startPosition) {
				movers[g].targetPosition = movers[g].moveTarget.transform.localPosition;
				movers[g].isAtHome = false;
			} else {
				movers[g].targetPosition = movers[g].startPosition;
				movers[g].isAtHome = true;
			}
		} else {
			// Otherwise the real distance decides. For example, with sensitivity 0.1 and the
			// object 0.05 from moveTarget, it heads home, switches to the close material and turns
			// particles on. If it is farther away, it heads to the target with the open material
			// and particles off.
			if ((movers[g].moveObject.transform.localPosition-movers[g].moveTarget.transform.localPosition).magnitude > movers[g].sensitivity) {
				movers[g].targetPosition = movers[g].moveTarget.transform.localPosition;
				movers[g].isAtHome = false;
				if (movers[g].openMaterial) {
					movers[g].moveObject.GetComponent<Renderer>().material = movers[g].openMaterial;
				}
				if (movers[g].particleEffect) {
					movers[g].particleEffect.enableEmission = false;
				}
			} else {
				movers[g].targetPosition = movers[g].startPosition;
				movers[g].isAtHome = true;
				if (movers[g].closeMaterial) {
					movers[g].moveObject.GetComponent<Renderer>().material = movers[g].closeMaterial;
				}
				if (movers[g].particleEffect) {
					movers[g].particleEffect.enableEmission = true;
				}
			}
		}
	}

	/// <summary>
	/// Returns true once every mover has stopped, and also when there are no movers.
	/// </summary>
	public bool CheckMoveAllComplete() {
		for (int j=0; j<movers.Length; j++) {
			if (!movers[j].stopped) {
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns true when every mover is at home, or when there are none.
	/// </summary>
	public bool MoversAreAtHome() {
		for (int j=0; j<movers.Length; j++) {
			if (!movers[j].isAtHome) {
				return false;
			}
		}
		return true;
	}
	
	
	public void Push(int p) {
		// Each call flips the pusher on or off, and the particles below follow the new state.
		pushers[p].pusherObject.GetComponent<PusherObject>().forceActive = !pushers[p].pusherObject.GetComponent<PusherObject>().forceActive;
		for (int j=0; j<pushers[p].particleEffects.Length; j++) {
			pushers[p].particleEffects[j].enableEmission = pushers[p].pusherObject.GetComponent<PusherObject>().forceActive;
		}
		if (pushers[p].pusherObject.GetComponent<PusherObject>().forceActive) {
			if (animatedEffect) {
				animatedEffect.Play();
			}
			if (pushers[p].pushSound != "") {
				// The clip is loaded from Resources under "sfx_" plus the sound name and played on
				// this object's audio source. The else branch stops it when the pusher turns off.
				AudioClip clip = Resources.Load("sfx_"+pushers[p].pushSound) as AudioClip;
				audio.clip = clip;
				audio.Play();
			}
		} else {
			if (animatedEffect) {
				animatedEffect.Stop();
			}
			if (pushers[p].pushSound != "") {
				audio.Stop();
			}
		}
	}
	
	public void Trigger(int p, Vector3 activatePosition) {
		if (triggerObjects[p].positionMatters) {
			// The activation point is lifted to the object's height, so only horizontal offset
			// counts. For example, with up along world x and the activator 3 units toward -x, the
			// dot product is -3 and nothing happens.
			Vector3 relativePoint = new Vector3(activatePosition.x, triggerObjects[p].objectTransform.position.y, activatePosition.z) - triggerObjects[p].objectTransform.position;
			float enableDotProduct = Vector3.Dot(triggerObjects[p].objectTransform.up, relativePoint);
			if (enableDotProduct <= 0) {
				return;
			}
		}
		for (int j=0; j<triggerObjects[p].linkedToTriggerSwitches.Length; j++) {
			triggerObjects[p].linkedToTriggerSwitches[j].Activate(activatePosition);
		}
		for (int j=0; j<triggerObjects[p].triggerObjects.Length; j++) {
			// Receivers get the state from before the flip below.
			triggerObjects[p].triggerObjects[j].SendMessage("Activate", triggerObjects[p].objectIsActive, SendMessageOptions.DontRequireReceiver);
		}
		// After the flip, the sound that plays matches the new state.
		triggerObjects[p].objectIsActive = !triggerObjects[p].objectIsActive;
		if (triggerObjects[p].objectIsActive) {
			if (triggerObjects[p].enableSound != "") {
				utility.PlaySound(triggerObjects[p].enableSound, 1.0f);
			}
		} else {
			if (triggerObjects[p].disableSound != "") {
				utility.PlaySound(triggerObjects[p].disableSound, 1.0f);
			}
		}
	}
	
	public IEnumerator Rotate(int w) {
		if (!rotators[w].stopped) {
			yield break;		
		}
		
		// Player rigidbodies within 10 units are woken so that sleeping bodies react to the
		// turning object.
		Collider[] colliders = Physics.OverlapSphere(transform.position, 10.0f);
		foreach (Collider objectHit in colliders) {
			if (objectHit==collider) {
				continue;
			}
			if (!objectHit) {
				continue;
			}
			if (objectHit.collider.CompareTag("Player") && objectHit.rigidbody) {
				objectHit.rigidbody.WakeUp();
			}
		}
	
		Quaternion direction = Quaternion.Euler(rotators[w].startRotation.eulerAngles.x+(rotators[w].rotationVector.x*rotators[w].degreesToRotate),
							    				rotators[w].startRotation.eulerAngles.y+(rotators[w].rotationVector.y*rotators[w].degreesToRotate),
							    				rotators[w].startRotation.eulerAngles.z+(rotators[w].rotationVector.z*rotators[w].degreesToRotate));
		
		// If the object is already within 1 degree of the turned pose, it heads back to its start.
		// Otherwise it turns toward that pose.
		if (Quaternion.Angle(rotators[w].rotateObject.transform.localRotation, direction) > 1.0f) {
			if (rotators[w].openMaterial) {
				rotators[w].rotateObject.GetComponent<Renderer>().material = rotators[w].openMaterial;
			}
			rotators[w].isAtHome = false;
			rotators[w].targetRotation = direction;
			if (rotators[w].openSound != "") {
				utility.PlaySound(rotators[w].openSound, 1.0f);
			}
		} else {
			if (rotators[w].closeMaterial) {
				rotators[w].rotateObject.GetComponent<Renderer>().material = rotators[w].closeMaterial;
			}
			rotators[w].isAtHome = true;
			rotators[w].targetRotation = rotators[w].startRotation;
			if (rotators[w].closeSound != "") {
				utility.PlaySound(rotators[w].closeSound, 1.0f);
			}
		}
		rotators[w].stopped = false;
		
		// move point to transform
		while (Quaternion.Angle(rotators[w].rotateObject.transform.localRotation, rotators[w].targetRotation) > 1.0f) {
			// Each step covers a fraction of the remaining angle equal to deltaTime times speed,
			// about 0.083 at speed 5 and 60 fps. The turn therefore slows near the target, and it
			// ends once within 1 degree.
			rotators[w].rotateObject.transform.localRotation = Quaternion.Slerp(rotators[w].rotateObject.transform.localRotation, rotators[w].targetRotation, (Time.deltaTime*rotators[w].speed));
			inMotion = true;
			yield return Rotate(w);
		}
		
		// done moving -- cleanup
		rotators[w].stopped = true;
		inMotion = false;
		// Unlike movers, rotators send the callback only when callBackOnRotate is set.
		if (callBackObject && callBackOnRotate) {
			callBackObject.SendMessage("SwitchMoveComplete", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Returns true when every rotator is at home, or when there are none.
	/// </summary>
	public bool RotatorsAreAtHome() {
		for (int j=0; j<rotators.Length; j++) {
			if (!rotators[j].isAtHome) {
				return false;
			}
		}
		return true;
	}
}
