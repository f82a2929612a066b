/*
 * Finds every object tagged "Switch" once at start; each Next call then calls Turn on each one's
 * UniversalSwitch.
 */
using UnityEngine;

public class SwitchController : MonoBehaviour {
	public GameObject[] switches;
	
	public void Start() {
		switches = GameObject.FindGameObjectsWithTag("Switch");
	}

	public void Update() {
	
	}
	
	public void Next() {
		for (int j=0; j<switches.Length; j++) {
			switches[j].GetComponent<UniversalSwitch>().Turn();
		}
	}
}
