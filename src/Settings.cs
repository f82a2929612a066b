using UnityEngine;

/// <summary>
/// The lobby's options. The values are static so they reach the arena scenes and are still set
/// when the lobby loads again.
/// </summary>
public class Settings : MonoBehaviour {

	public static bool music = true;
	public static float volume = 1f;
	public static bool instructions = true;

	public Button btnMusic;
	public Button btnInstructions;
	public Button btnRealtime;
	public Button btnChaotic;
	public Button btnTeamParty;
	public Button btnPowerUpParty;

	public void Start () {
		// The values outlive the lobby, so its option buttons are set from them each time it loads.
		if (btnMusic) btnMusic.SetState(music);
		if (btnInstructions) btnInstructions.SetState(instructions);
		if (btnRealtime) btnRealtime.SetState(GameLobby.realTime);
		if (btnChaotic) btnChaotic.SetState(!GameLobby.disableEnvironmental);
		if (btnTeamParty) btnTeamParty.SetState(!GameLobby.ffa);
		if (btnPowerUpParty) btnPowerUpParty.SetState(GameLobby.partyOn);
	}

	public void ToggleMusic () {
		music = !music;
	}

	public void ToggleInstructions () {
		instructions = !instructions;
	}

	// Chaotic on means the plane may drop evil crates.
	public void TogglePlane () {
		GameLobby.disableEnvironmental = !GameLobby.disableEnvironmental;
	}

	public void ToggleRealtime () {
		GameLobby.realTime = !GameLobby.realTime;
	}
}
