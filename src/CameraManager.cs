/*
 * Drives the cameras: a main camera played through its Animator, several shuttle cameras each with
 * an Animator, and two door Animators with sounds. ActivateShuttleCams starts a named clip on
 * every shuttle camera. The ShuttleCam components then report back through ShuttleCallBack, and
 * the main camera's next clip plays only once all have done so. MoveCamera starts Move coroutines
 * that lerp a transform to a target over moveDuration seconds, with moveStopped allowing one move
 * at a time. ReturnRayCamera picks the camera whose screen area contains a touch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour {
	public static CameraManager instance;
	public Camera[] shuttleCam;
	public Camera mainCam;
	public Animator mainAni;
	public Camera guiCam;

    public GameObject flyCamera;
	
	public bool displayShuttles;
	
	public Animator[] doors;
    private int backCount;

    public bool moveStopped = true;
    public float moveDuration=1;

	void Awake () {
		instance = this;
	}
	
	void Start () {
        mainAni = mainCam.GetComponent<Animator>();
	}
	
	void Update () {
	}
	
	// Handle all the differnt shuttle cam activation/deactiviation
	//pID the player ID for the camera most be 0 based
	//on tru or false to enable the camera
	//destination name of the animaiton to play.
	public void ActivateShuttleCam(int pID,bool on,string destination) {
		if(on) {
			// The clip name joins index and destination, for example pID 1 with "StartToPlayers"
			// gives "Shuttle1StartToPlayers". The off path does not disable the camera; ShuttleCam
			// does that.
			shuttleCam[pID].enabled=on;
			shuttleCam[pID].GetComponent<Animator>().Play("Shuttle" + pID + destination);
		} else {
			shuttleCam[pID].GetComponent<Animator>().Play("Shuttle" + pID + destination);
		}
	}
	
	public void ActivateShuttleCams(bool on, string destination ) {
		for(int i=0;i<shuttleCam.Length;i++) {
			ActivateShuttleCam(i,on, destination);
		}
		// ReturnRayCamera reads this flag to decide whether shuttle viewports take touches.
		this.displayShuttles=on;
	}
	
	// Handle all the door animaitons
	public void DoorsOpen() {
		// doors[0] is the left door and doors[1] the right; each must carry an AudioSource.
		doors[0].Play("DoorLeft");
		doors[0].gameObject.GetComponent<AudioSource>().Play();
		doors[1].Play("DoorRight");
		doors[1].gameObject.GetComponent<AudioSource>().Play();
	}
	
	public void DoorsClose() {
		doors[0].Play("DoorLeftClose");
		doors[1].Play("DoorRightClose");
		doors[0].gameObject.GetComponent<AudioSource>().Play();
		doors[1].gameObject.GetComponent<AudioSource>().Play();

	}

	// Move playt the clip
	public void Play(string animation) {
		this.mainAni.Play(animation);
	}
	
	// Move the camera from the current location to a target 
	public void MoveCamera(Transform target) {
		Transform cameraTransform = this.mainCam.transform;
		MoveCamera(cameraTransform,target);
	}
	
	public void MoveCamera(Transform target, float fov) {
		
		Transform cameraTransform = mainCam.transform;
		
		// Already at the target means no coroutine; FOV is not compared, so a different fov alone
		// does not move the camera.
		if ((target.position == cameraTransform.position) && (target.rotation == cameraTransform.rotation))
		{
			return;
		}
		
		StartCoroutine(Move(cameraTransform, target, fov));
	}
	
	public void MoveCamera(Transform moveCamera, Transform target) 
	{
        if ((target.position == moveCamera.position) && (target.rotation == moveCamera.rotation))	{
			return;
		}
			
		StartCoroutine(Move(moveCamera, target));
	}

    // Count and act on non player cams coming back fro mthier moves
	public void ShuttleCallBack(string destination) {
		// Counts reports; with four shuttle cameras the fourth call plays the clip and resets the
		// count. Repeat reports from one camera also count.
		backCount++;
		if(backCount == shuttleCam.Length) {
			this.mainAni.Play(destination);
			if(destination=="PlayersToStart") {
				DoorsClose();
			}

			backCount=0;
		}
	}

	public IEnumerator Move(Transform moveCamera, Transform target, float fov) {

		// A call during a running move ends at once and is not queued.
		if (!moveStopped)
			yield break; 
   
	    moveStopped = false;

		float startTime = Time.time;
		Vector3 currentPosition = moveCamera.position;
		Quaternion currentRotation = moveCamera.rotation;
		// Needs a Camera on moveCamera, since FOV is lerped alongside position and rotation.
		float currentFOV = moveCamera.camera.fieldOfView;

		// Lerps from the pose captured at the start, so progress is linear in time; for example,
		// 0.25 s into a 1 s move puts it 25% of the way.
		while((Time.time - startTime) < moveDuration) {

			moveCamera.position = 
			Vector3.Lerp (currentPosition, 
			              target.position, ((Time.time - startTime)/moveDuration)); 

			moveCamera.rotation = 
				Quaternion.Lerp (currentRotation, 
				                 target.rotation, ((Time.time - startTime)/moveDuration)); 

			moveCamera.camera.fieldOfView = 
				Mathf.Lerp(currentFOV, fov, ((Time.time - startTime) / moveDuration));

				yield return Move(moveCamera, target, fov);
			}

		// Snaps to the exact target, since the loop stops before t reaches 1.
		moveCamera.position = target.position;
		moveCamera.rotation = target.rotation;
		moveCamera.camera.fieldOfView = fov;

        moveStopped = true;
	}

	public IEnumerator Move(Transform moveCamera, Transform target)
	{
		if(!moveStopped)
			yield break; 
		
		moveStopped = false;
		
		float startTime = Time.time;
		Vector3 currentPosition = moveCamera.position;
        Quaternion currentRotation = moveCamera.rotation;
		
		while((Time.time - startTime) < moveDuration) {
			
			moveCamera.localPosition = Vector3.Lerp (currentPosition, 
			              target.position, ((Time.time - startTime)/moveDuration)); 
			
			moveCamera.localRotation = Quaternion.Lerp (currentRotation, 
			                 target.rotation, ((Time.time - startTime)/moveDuration));
			yield return Move(moveCamera, target);
		}
		
		moveCamera.localPosition = target.position;
		moveCamera.localRotation = target.rotation;
		
		moveStopped = true;
		
	}
	
	
	public Camera ReturnRayCamera(Vector2 touchPosition) {
        // Falls back to the tagged main camera when no main camera is assigned.
        if (mainCam == null) {
            return Camera.main;
		}
		if(!this.displayShuttles) {
			return mainCam;
		} else {
			for(int i=0;i<instance.shuttleCam.Length;i++) {
				
				// Viewport rects are normalized, so they are scaled to pixels; x 0.5 and width 0.5
				// on a 1000-pixel screen cover pixels 500 to 1000.
				if (new Rect(
				    instance.shuttleCam[i].rect.x*Screen.width, 
				    instance.shuttleCam[i].rect.y*Screen.height, 
				    instance.shuttleCam[i].rect.width*Screen.width,	
				    instance.shuttleCam[i].rect.height*Screen.height).Contains(touchPosition)
				    
				    && instance.shuttleCam[i]) {
					return instance.shuttleCam[i];
				}
				
				
			}
			
			// A touch outside every shuttle viewport goes to the main camera.
			return instance.mainCam;
		} 

	}
}
