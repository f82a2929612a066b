/*
 * Rocks the local rotation about Z between 0 and oscillateDegrees, at speed degrees per second.
 */
using UnityEngine;

public class SimpleOscillate : MonoBehaviour {
	public int speed = 5;
	public int oscillateDegrees = 15;
	
	public void Update () {
		transform.localRotation = Quaternion.AngleAxis (Mathf.PingPong(Time.time*speed, oscillateDegrees), Vector3.forward);
		
	}
}
