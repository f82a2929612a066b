/*
 * Serializable per-player state: identity and colour, links to the controller, transform and
 * camera, team and skin, score and power-up tallies, death and respawn bookkeeping, and lobby
 * flags for check-in, AI and launch.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Player {
	public bool         		active;
	public string       		name = "Player";
	public Color        		color = Color.white;
	public PlayerController 	controller;
	public WeeOne       		weeOne;
	public Transform    		transform;
	/// <summary>
	/// The team field and the diedInRound, deadRounds and diedInTurn fields start at -1, and lives
	/// starts at 99.
	/// </summary>
	public int          		team = -1;
	public int          		skin;
	public int          		kills = 0;
	public int          		deaths = 0;
	public int          		wins = 0;
	public int          		lives = 99;
	public int          		powerUpsUsed = 0;
	public int          		diedInRound = -1;
	public int          		deadRounds = -1;
	public int          		diedInTurn = -1;
	public bool         		dead;
	public int          		deadTurns;
	public int          		missedTurns;
	public bool         		readyForRespawn;
	public bool         		gameOver;
	public GameObject   		camera;
	public bool					checkedIn;
	public bool					ai;
	public int					aiDifficulty;
	public bool					launch;
}
