/*
 * Turns this object every frame to face target.
 */
using UnityEngine;

public class SimpleLookat : MonoBehaviour {
	public Transform target;
		
	public void Start () {
	
	}
	
	public void Update () {
		transform.LookAt(target);
	}
}
