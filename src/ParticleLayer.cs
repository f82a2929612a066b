using UnityEngine;

//attach to an empty object with a particle system
//select a camera for it to move towards, and a maxium distance to exceed before adjusting
//the system stays in place, until it gets movied some amount, and then it move torwards the given target camera
//the objectest speed is determined by its distance to the camera, so it goes faster when its further away. 

public class ParticleLayer : MonoBehaviour {

	public float layerhieght; //desired distance from camera

	private Vector3 position;

	// Use this for initialization
	public void Start () {
		// The local position is kept as the anchor in parent space.
		position = transform.localPosition;
	}
	
	// Update is called once per frame
	public void Update () {	
		GameObject camera = Camera.main.gameObject;
		Vector3 cameraToThis = camera.transform.position - transform.position;
		
		// Without a parent, nothing moves.
		if (transform.parent) {
			// When farther than layerhieght from the camera, the layer moves to the anchor plus
			// layerhieght toward the camera. A negative value always applies and offsets away from
			// the camera.
			if (cameraToThis.magnitude > layerhieght || layerhieght < 0) {
				transform.position = transform.parent.TransformPoint(position) + cameraToThis.normalized*layerhieght;
			}
		}
	}
}
