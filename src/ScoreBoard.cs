using UnityEngine;

/// <summary>
/// One player's end-of-round board, spawned by HudPrime.DisplayScores: the player's name, the
/// board lit for the round winner, and up to two win marks.
/// </summary>
public class ScoreBoard : MonoBehaviour {

	public int playerID;
	public bool winner;
	public Renderer screen;
	public TextMesh lblName;
	public GameObject[] winMarks;

	public void InitScoreboard () {
		lblName.text = GameLobby.playerNames[playerID];
		// The winner's board takes the player's colour, the others the dimmed colour.
		if (winner) screen.material.color = GameLobby.playerColors[playerID];
		else screen.material.color = GameLobby.disabledPlayerColors[playerID];
	}

	public void SetScore (int wins) {
		for (int w = 0; w < winMarks.Length; w++) winMarks[w].SetActive(w < wins);
	}
}
