using UnityEngine;

//This script sets the progress bar that shows the player how much time is left in their turn.
public class TurnIndicator : MonoBehaviour {
	public float timeDifference;
	public float startTime;
	
	public BuildCircleMesh circle;
	
	private float prog = 0;	//the "progress"
	
	public float turnTime = 30f;
	
	public void SetTime (float currentTime) {
		
	}
	
	
	// Update is called once per frame
	public void Update () {
		// This equals elapsed over timeDifference. With 30 and 15 seconds elapsed, it is 0.5, or
		// 180 degrees.
		float progress = 1f - (timeDifference+startTime-Time.time)/(timeDifference);
		
		prog = 360 * progress;
		
		// Past 380 degrees, the arc resets to 0.
		if (prog > 380)
			prog = 0;
		
		circle.startAngle = prog;
	}
}
