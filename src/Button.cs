using UnityEngine;

/// <summary>
/// A pressable object in the scene. A press goes to the MenuController by element name with the
/// buttonID; a disabled button reports ActivationFailure instead.
/// </summary>
public class Button : MonoBehaviour {

	public string element;
	public int buttonID;
	public MenuController menuController;
	public bool disabled;

	// on/off buttons
	public bool toggle;
	public bool waitForCallback;	// the state changes only when the game calls ActivationCallback
	public bool isOn;
	public TextMesh label;
	public string onText = "ON";
	public string offText = "OFF";

	public void Start () {
		ShowState();
	}

	public void Press () {
		if (!menuController) FindMenuController();
		if (disabled) {
			menuController.ActivationFailure(buttonID);
			return;
		}
		if (toggle && !waitForCallback) SetState(!isOn);
		menuController.Activated(element, buttonID);
	}

	public void Disabled (bool state) {
		disabled = state;
	}

	// The game accepted the toggle, so the button shows the other state.
	public void ActivationCallback () {
		SetState(!isOn);
	}

	public void SetState (bool on) {
		isOn = on;
		ShowState();
	}

	void ShowState () {
		if (toggle && label) label.text = isOn ? onText : offText;
	}

	void FindMenuController () {
		// The arena's MenuController is on "GamePrime", the lobby's on "LobbyPrime".
		GameObject prime = GameObject.Find("GamePrime") ?? GameObject.Find("LobbyPrime");
		if (prime) menuController = prime.GetComponent<MenuController>();
	}
}
