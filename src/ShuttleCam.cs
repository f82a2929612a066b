/*
 * Public handlers for a shuttle camera. Two of them disable this object's camera and report a
 * destination to CameraManager.ShuttleCallBack, and the other two fade GameLobby's shuttle stage
 * out or back in.
 */
using UnityEngine;

public class ShuttleCam : MonoBehaviour {

	
	public void Disable() {
		GetComponent<Camera>().enabled = false;
	}
	
	public void RearPlayersToArena() {
		GetComponent<Camera>().enabled=false;
		CameraManager.instance.ShuttleCallBack("RearPlayersToArena");
	}
	
	public void PlayersToStart() {
		GetComponent<Camera>().enabled=false;
		CameraManager.instance.ShuttleCallBack("PlayersToStart");
	}
	
	public void AtPlayers() {
		GameLobby.instance.FadeOutShuttlesStage();
	}
	
	public void NotAtPlayer() {
		GameLobby.instance.FadeInShuttlesStage();
	}
}
