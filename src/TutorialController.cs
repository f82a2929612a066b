/*
 * Shows one player's tutorial prompts. Each Begin step sets the display screen's text and shows
 * its animation object, and each End step hides it. StartTurn tints the screen with the player's
 * color and begins the pull-back step, and EndTurn tints it with the disabled color and hides all
 * three steps.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour {
	public int pID = 0;
	
	public DisplayScreen displayScreen;
	public Renderer screen;
	public GameObject tutorialAnimations;
	
	public GameObject pullBack;
	public GameObject rotate;
	public GameObject tap;

	private void Update () {
	
	
	}
	
	public void StartTurn () {
		screen.material.color = GameLobby.playerColors[pID];
		BeginPullBack();
	}

	public void EndTurn () {
		screen.material.color = GameLobby.disabledPlayerColors[pID];
		EndPullBack ();
		EndRotate();
		EndTap();
	}
	
	public void BeginPullBack () {
		displayScreen.SetFlipper("READY: TOUCH AND DRAG");
		
		pullBack.SetActive(true);
	}
	public void EndPullBack () {
		// Unlike the other End methods, this is skipped when pullBack is missing.
		if (pullBack)
			pullBack.SetActive(false);
	}
	
	public void BeginTap () {
		displayScreen.SetFlipper("TAP TO EXPLODE!");
		tap.SetActive(true);
	}
	public void EndTap () {
		tap.SetActive(false);
	}
	
	public void BeginRotate () {
		// Aim and fire instructions are handed to the screen together.
		string[] instr = new string[2]{"AIM: DRAG LEFT AND RIGHT", "FIRE: RELEASE TOUCH"};
		displayScreen.SetFlipper(instr);
		
		rotate.SetActive(true);
	}
	public void EndRotate () {
		rotate.SetActive(false);
	}
	/// <summary>
	/// These prompt methods change only the text, not the animation objects.
	/// </summary>
	public void KnockGhostOff () {
		displayScreen.SetFlipper("Push the target off");
	}

	public void HoldAndPullBack () {
		displayScreen.SetFlipper("READY: Touch and drag back");
	}
	
	public void DragLeftAndRight () {
		displayScreen.SetFlipper("AIM: Drag left and right");
	}
	
	public void Release () {
		displayScreen.SetFlipper("FIRE: Lift your finger");
	}
}
