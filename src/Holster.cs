/*
 * Hinged holster panel holding one power-up slot for the HUD. Open and Close only queue a motion,
 * and Update starts the next queued motion once no rotation is running. The Rotate coroutine then
 * swings the parent panel to the target angle over one second. Used reports the slot back to the
 * HUD controller that owns it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Holster : MonoBehaviour {

	public int holsterID = -1;
	public int powerUp;
	public GameObject powerUpModel;
	public HudController hudController;
	public GameObject holsterHook;
	public PowerUpWidget powerUpWidget;
	public DisplayScreen lblPowerup;
	public GameObject screen;
	public UniversalSwitch pnlPowerup;
	public Transform pnlHolster;
	
	private Quaternion opened;
	private Quaternion closed;
	private float duration = 1f;

	Quaternion targetRotation;
	float startTime;
	public bool inMotion = false;
	List<string> motionQueue = new List<string>();
	
	public void Start()
	{
		pnlPowerup = GetComponent<UniversalSwitch>();
		pnlHolster = transform.parent;
		closed = pnlHolster.transform.localRotation;
		// The closed pose is the parent's starting rotation; the opened pose is that rotation
		// turned 110 degrees back on the z axis.
		opened = Quaternion.Euler(pnlHolster.transform.localRotation.eulerAngles - new Vector3(0,0,110));
	}
	
	public void Used()
	{
		hudController.HolsterDeployed(holsterID);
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
		// Motions are taken in request order, and a new one starts only while no rotation is
		// flagged as running.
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
			pnlHolster.localRotation = Quaternion.Slerp(pnlHolster.localRotation, targetRotation, (Time.time - startTime) / duration);

			yield return Rotate();
		}

		
		pnlHolster.localRotation = targetRotation;
		inMotion = false;
	}
	
}
