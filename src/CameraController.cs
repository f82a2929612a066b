using UnityEngine;

public class CameraController : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Animation-event entry points. An empty destination plays the plain Shuttle&lt;id&gt; clip on
	/// every shuttle camera.
	/// </summary>
	public void ShuttleCams() {
		CameraManager.instance.ActivateShuttleCams(true,string.Empty);
	}
	
	public void StartToPlayers() {
		CameraManager.instance.ActivateShuttleCams(true,"StartToPlayers");
	}
	
	public void ArenaToRearPlayers() {
		CameraManager.instance.ActivateShuttleCams(true,"ArenaToRearPlayers");
	}
	
	// Update is called once per frame
	void Update () {	
    }
}
