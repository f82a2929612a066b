/*
 * Destroys its game object durationUntilDestroy seconds after Start, through a delayed Invoke.
 */
using UnityEngine;

public class DurationDestroy : MonoBehaviour {
	public int durationUntilDestroy = 5;
	// Use this for initialization
	public void Start () {
		Invoke("Destroy", durationUntilDestroy);	
	}
	public void Destroy () {
		Destroy(gameObject);
	}
}
