/*
 * Free-flying camera driven by custom input axes. Mouse axes accumulate yaw and pitch, which
 * rebuild the rotation every frame. Movement axes push the position along the camera's own
 * forward, right and up vectors, scaled by frame time. Shift speeds movement up, Control slows it,
 * and End toggles cursor lock.
 */
using UnityEngine;

public class FlyCamera : MonoBehaviour
{
	public float cameraSensitivity = 90;
	public float climbSpeed = 4;
	public float normalMoveSpeed = 10;
	public float slowMoveFactor = 0.25f;
	public float fastMoveFactor = 3;
	
	private float rotationX = 0.0f;
	private float rotationY = 0.0f;
	
	public bool useFlyCamera = false;

	private Transform thisTransform;

	void Start ()
	{
		thisTransform = transform;
	}

    void Update ()
    {
		rotationX += Input.GetAxis("FlyCam Mouse X") * cameraSensitivity * Time.deltaTime;
		rotationY += Input.GetAxis("FlyCam Mouse Y") * cameraSensitivity * Time.deltaTime;
		// Pitch is held to [-90, 90] so the view cannot tip past vertical and flip over.
		rotationY = Mathf.Clamp (rotationY, -90, 90);
		
		thisTransform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
		// Yaw is applied about world up first, then pitch about the already-yawed local axis, so
		// the camera never rolls.
		thisTransform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);

		
		// Shift is tested first, so it wins when both modifiers are held. With the default values
		// at full input, fast mode moves 10 × 3 = 30 units per second and climbs 12, while slow
		// mode moves 2.5 and climbs 1.
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			thisTransform.position += thisTransform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("FlyCam Vertical") * Time.deltaTime;
			thisTransform.position += thisTransform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("FlyCam Horizontal") * Time.deltaTime;
            thisTransform.position += thisTransform.up * (climbSpeed * fastMoveFactor) * Input.GetAxis("FlyCam Climb") * Time.deltaTime;
		}		
		else if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			thisTransform.position += thisTransform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("FlyCam Vertical") * Time.deltaTime;
			thisTransform.position += thisTransform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("FlyCam Horizontal") * Time.deltaTime;
            thisTransform.position += thisTransform.up * (climbSpeed * slowMoveFactor) * Input.GetAxis("FlyCam Climb") * Time.deltaTime;
		}		
		else
		{
			thisTransform.position += thisTransform.forward * normalMoveSpeed * Input.GetAxis("FlyCam Vertical") * Time.deltaTime;
			thisTransform.position += thisTransform.right * normalMoveSpeed * Input.GetAxis("FlyCam Horizontal") * Time.deltaTime;
            thisTransform.position += thisTransform.up * climbSpeed * Input.GetAxis("FlyCam Climb") * Time.deltaTime;
		}

		
		if (Input.GetKeyDown(KeyCode.End))
		{
			Screen.lockCursor = (Screen.lockCursor == false) ? true : false;
		}
    }
}
