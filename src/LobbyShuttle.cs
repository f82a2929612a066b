/*
 * Serializable bundle of one lobby shuttle's scene references and state: location, occupancy, open
 * flag, team, light, models, launch and AI panels with their buttons and labels, display screen
 * and door animation.
 */
using UnityEngine;

[System.Serializable]
public class LobbyShuttle {
	public Transform		loc;
	public Transform		effectLoc;
	public bool				occupied;
	public bool				open;
	public int				team;
	public Light			spotLight;
	public GameObject		saucerModel;
	public GameObject		cannonModel;
	public GameObject		aiDifficulty;
	
	public UniversalSwitch	pnlLaunch;
	public Button			btnLaunch;
	public TextMesh			lblScreen;
	public UniversalSwitch	dropper;
	public TextMesh			lblLaunch;
	
	public PnlAI			pnlAI;
	public Button			btnAbort;
	public Button			btnJoinAI;
	public Button			btnUnjoinAI;
	public TextMesh			lblAI;
	
	public DisplayScreen	displayScreen;
	
	public Animation		doors;
}
