/*
 * Rotates its transform about world up at control × speed degrees per second until it is within 1
 * degree of the Euler rotation in target. It calls gamePrime Opened at the start and Closed at the
 * end, and Next ignores calls while a rotation is running.
 */
using UnityEngine;
using System.Collections;

public class Hand : MonoBehaviour
{
	public Vector3 target;
	public float targetRotation;
	public int control;

	public bool rotate;
	public TimeBattle timeBattle;

	public float speed;

	private bool rotating;

	public IEnumerator Rotate ()
	{
		timeBattle.gamePrime.Opened();
		rotating = true;
		while(Quaternion.Angle(transform.rotation,Quaternion.Euler(target)) > 1)
		{
			transform.Rotate(Vector3.up * control * speed * Time.deltaTime, Space.World);
			yield return null;
		}
		rotating = false;
		timeBattle.gamePrime.Closed();
	}

	public void Next ()
	{
		if(rotating) return;
		StartCoroutine(Rotate());
	}
}
