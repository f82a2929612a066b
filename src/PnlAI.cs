/*
 * Panel that swings between two poses using the same queued scheme as the holster. Open and Close
 * queue a motion, Update starts one when none is running, and Rotate turns the object over one
 * second and then snaps it to the target.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class PnlAI : MonoBehaviour {

	private Quaternion opened;
	private Quaternion closed;
	private float duration = 1f;

	Quaternion targetRotation;
	float startTime;
	public bool inMotion = false;
	List<string> motionQueue = new List<string>();
	
	void Start()
	{
		opened = transform.localRotation;
		// Here the starting pose is the open one, and closed is tilted 90 degrees back on x.
		closed = Quaternion.Euler(transform.localRotation.eulerAngles - new Vector3(90,0,0));
	}
	
	public void Open()
	{
		motionQueue.Add("GoOpen");
	}
	
	public void Close()
	{
		motionQueue.Add("GoClose");
	}
	
	void GoOpen()
	{
		targetRotation = opened;
		StartCoroutine("Rotate");
	}
	void GoClose()
	{
		targetRotation = closed;
		StartCoroutine("Rotate");
	}

	public void Update()
	{
		if (!inMotion && motionQueue.Count > 0) 
		{
			Invoke(motionQueue[0], 0f);
			motionQueue.RemoveAt(0);
		}
	}
	
	public IEnumerator Rotate()
	{
		inMotion = true;
		startTime = Time.time;
		while (Time.time - startTime < duration)
		{
			transform.localRotation = Quaternion.Slerp(transform.localRotation, targetRotation, (Time.time - startTime) / duration);

			yield return Rotate();
		}
		transform.localRotation = targetRotation;
		inMotion = false;
	}
}
