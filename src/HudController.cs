using UnityEngine;

/// <summary>
/// Drives one player's HUD: three holsters that hold power-ups, their screens, and the tap hint.
/// </summary>
public class HudController : MonoBehaviour {

	public Transform powerUpSpawn;			
	public GameObject[] powerUpModels;
	public int playerID;
	public Utility utility;
	public PlayerController playerController;
	public GameObject tapHand;
	public Renderer[] displayScreens;

	/// <summary>
	/// Indexed by power-up ID; LoadPowerUp uses the same ID to pick the model, so both arrays must
	/// stay in step.
	/// </summary>
	public string[] powerUpNames = {"NONE","MAGNET","BOWLINGBALL", "NONE", "TELEPORT", "NONE", "PLUNGER", "NONE", "PROPELLER", "NONE"};
	
	public Holster[] holsters = new Holster[3];
	
	public bool firstTapTurn = true;

	public void Start()
	{
		utility = GetComponent<Utility>();
		// Holsters need this back-reference before Used() can report a deployment.
		for (int h = 0; h < holsters.Length; h++) holsters[h].hudController = this;
	}
	
	public void InitHud()
	{
		
		// Select player's color from the lobby
		for (int h = 0; h < holsters.Length; h++)
		{
			// Screens start in the dimmed colour; ActivateHolsters switches them to the full
			// colour on the player's turn.
			displayScreens[h].material.color = GameLobby.disabledPlayerColors[playerID];
			holsters[h].lblPowerup.SetFlipper(GameLobby.playerNames[playerID]);
			if ((holsters[h].powerUp == 0 ) && (h > 0)) holsters[h].screen.SetActive(false);			// hide is doesn't contain powerup
		}
	}

	public void LoadPowerUp(int pID, int hID, Vector3 pos, Quaternion rot)
	{
		// An inactive HUD cannot run the holster coroutines, so loading is skipped.
		if (!gameObject.activeSelf)  return;

		// A previous model in the slot is destroyed so only one model sits in each holster.
		if (holsters[hID].powerUpModel) 
			Destroy(holsters[hID].powerUpModel);

		// Power-up IDs with no model assigned leave the holster untouched.
		if (powerUpModels[pID])				
		{
			holsters[hID].powerUpModel = (GameObject)Instantiate(powerUpModels[pID], pos, rot);				// Instentiate the powerup in the holster 
			holsters[hID].powerUpWidget = (PowerUpWidget)holsters[hID].powerUpModel.GetComponent(typeof(PowerUpWidget));		// Get the widget in the holster 
			holsters[hID].powerUpWidget.playerID = playerController.playerID;												// Pass the playerID to the widget......this might be unnescesssary
			holsters[hID].powerUpWidget.holster = holsters[hID];																		// Pass the holster to the widget...........also maybe unnecessary 
			holsters[hID].powerUpModel.transform.parent = holsters[hID].transform;											// Set the parent of the powerup model
			holsters[hID].powerUp = pID;	
			
			holsters[hID].Open();							// Finally, open the holster!
			holsters[hID].powerUpWidget.targetObject = holsters[hID].gameObject;
			// The widget is told to move toward the holster whether or not it is the player's
			// turn; only the boolean argument differs.
			if (playerController.turn)
			{
				holsters[hID].powerUpWidget.Move(1f,false);
			}
			else
			{
				holsters[hID].powerUpWidget.Move(1f,true);
			}
				
			if (hID > 0) holsters[hID].screen.SetActive(true);			// Show the screen in the second, third slot
			holsters[hID].lblPowerup.SetFlipper(powerUpNames[pID]);			// Finally, set the screen on the holster to display the powerup's name
		}
	}
	
	/// <summary>
	/// Closes the holster again after a load when it is not this player's turn.
	/// </summary>
	public void CallBack(int hID)
	{
		if (!playerController.turn)
		{ 
			holsters[hID].Close();
		}
	}

	public void StopTapHand()
	{
		tapHand.SetActive(false);
	}
	
	public void StartTurn()
	{
		ActivateHolsters();
	}
	
	public void EndTurn()
	{
		DeactivateHolsters();
	}
	
	void ActivateHolsters()
	{
		for (int h = 0; h < holsters.Length; h++)
		{
			displayScreens[h].material.color = GameLobby.playerColors[playerID];
			if (holsters[h].powerUp > 0)
			{
				holsters[h].Open();
				// Only slots above 1 are shown here; LoadPowerUp shows any slot above 0.
				if (h > 1) holsters[h].screen.SetActive(true);
			}
		}
	}
	
	void DeactivateHolsters()
	{
		for (int h = 0; h < holsters.Length; h++)
		{
			// Stops at the first missing screen, so later holsters stay as they are.
			if (displayScreens[h] == null) return;
			displayScreens[h].material.color = GameLobby.disabledPlayerColors[playerID];
			holsters[h].Close();
			if ((holsters[h].powerUp == 0 ) && (h > 0)) holsters[h].screen.SetActive(false);			// hide is doesn't contain powerup
		}
	}
	
	public bool HasPowerUp()
	{
		bool powerUpInHolster = false;
		for (int h = 0; h < holsters.Length; h++)
		{
			if (holsters[h].powerUp != 0) powerUpInHolster = true;
		}
		return powerUpInHolster;
	}
	
	/// <summary>
	/// Sends a held power-up from the holster to the player's hand; ignored outside the player's
	/// turn or after the match is won.
	/// </summary>
	public void EquipFromHolster(int hID)
	{
		
		if (!playerController.turn) return; 
		if (playerController.gamePrime.gameWon) return;
		
		
		if (firstTapTurn) 
		{
			firstTapTurn = false;
		}
		
		if (tapHand.activeSelf) StopTapHand();
		// The tap hint is cleared before this check, so tapping an empty slot still dismisses it.
		if (holsters[hID].powerUp == 0) return;
				
		// Make the mechanical power up thing pop up into hands and position it next to player's hand
		utility.SpawnEffectAtLoc("PopPowerup", holsters[hID].transform.position, holsters[hID].transform.rotation);

		// If the holster contains a powerUp widget, deploy it
		if (holsters[hID].powerUpWidget) holsters[hID].powerUpWidget.Deploy();
		
		// Then move to position playerController[hID]'s hand
		holsters[hID].powerUpWidget.targetObject = playerController.gameObject;
		holsters[hID].powerUpWidget.Move(0.5f);
	}
	
	/// <summary>
	/// Equips before unloading, because UnloadHolster resets powerUp to 0.
	/// </summary>
	public void HolsterDeployed(int hID)
	{
		if (playerController.gamePrime.gameWon) return;
		playerController.EquipPowerUp(holsters[hID].powerUp);
		UnloadHolster(hID);
	}
	
	/// <summary>
	/// Returns the highest-indexed empty slot, or -1 when all are full.
	/// </summary>
	public int OpenHolster()
	{
		int openHolsters = -1;
		for (int h = 0; h < holsters.Length; h++)
		{
			if (holsters[h].powerUp == 0) openHolsters = h;
		}
		return openHolsters;
	}
	
	// Load a holster with a powerup model, disregards available powerups
	public bool LoadHolster(int pID, Vector3 pos, Quaternion rot)
	{
		if (playerController.gamePrime.gameWon) return false;
		for (int h = 0; h < holsters.Length; h++)
		{
			if (holsters[h].powerUp == 0)
			{
				LoadPowerUp(pID, h, pos, rot);
				return true;
			}
		}
		return false;
	}
	
	// Unload a holster and destroy it's power up model
	public void UnloadHolster(int hID)
	{
		// Clears the ID first so later checks treat the slot as empty.
		holsters[hID].powerUp = 0;
		holsters[hID].Close();
		
		if ((holsters[hID].powerUp == 0 ) && (hID > 0)) holsters[hID].screen.SetActive(false);			// hide is doesn't contain powerup
		holsters[hID].lblPowerup.SetFlipper(GameLobby.playerNames[playerID]);

		if (holsters[hID].powerUpModel) 
			Destroy(holsters[hID].powerUpModel);
		// The hook is destroyed along with the model.
		if (holsters[hID].holsterHook)
			Destroy(holsters[hID].holsterHook);
	}
	
	// Empty all holsters (of model and powerup
	public void EmptyHolsters()
	{
		for (int h = 0; h < holsters.Length; h++)
		{
			holsters[h].powerUp = 0;
			// Screen and label are reset only for slots that still had a model; every slot is
			// closed.
			if (holsters[h].powerUpModel) 
			{
				Destroy(holsters[h].powerUpModel);
				if ((holsters[h].powerUp == 0 ) && (h > 0)) holsters[h].screen.SetActive(false);			// hide is doesn't contain powerup
				holsters[h].lblPowerup.SetFlipper(GameLobby.playerNames[playerID]);
			}
			
			
			// Close all holsters
			holsters[h].Close();
		}
	}
	
	public void DestroyPowerUp()
	{
		EmptyHolsters();
	}
	
	// disable all powerups included going to destroy, usually called for fake powerup or endgame
	public void DisablePowerups()
	{
		EmptyHolsters();
		DeactivateHolsters();
	}
	

}
