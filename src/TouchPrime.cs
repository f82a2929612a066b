using UnityEngine;

/// <summary>
/// Touch input, several fingers at once. Each finger gets a RealTouch slot from its press until it
/// lifts; a press is ray-cast from mainCamera (in the lobby, from the camera CameraManager picks)
/// and goes to what it hits. A finger pressed on the turn player's saucer aims that saucer through
/// its slot, and lifting it fires.
/// </summary>
public class TouchPrime : MonoBehaviour {

	public Camera mainCamera;
	/// <summary>
	/// frame counts frames from the press (1 on the press frame) and is 0 once the finger lifts.
	/// </summary>
	public RealTouch[] realTouch = new RealTouch[10];

	GamePrime gamePrime;
	PlayerController[] aiming;

	public void Awake () {
		// Only the arena's object has a GamePrime; without one this is the lobby.
		gamePrime = GetComponent<GamePrime>();
		for (int i = 0; i < realTouch.Length; i++) {
			if (realTouch[i] == null) {
				realTouch[i] = new RealTouch();
			}
		}
		aiming = new PlayerController[realTouch.Length];
	}

	public void Update () {
		for (int t = 0; t < Input.touchCount; t++) {
			Touch touch = Input.GetTouch(t);
			if (touch.phase == TouchPhase.Began) {
				Began(touch);
				continue;
			}
			int slot = SlotOf(touch.fingerId);
			if (slot == -1) {
				continue;
			}
			realTouch[slot].position = touch.position;
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
				Lifted(slot);
			} else {
				realTouch[slot].frame = Time.frameCount - realTouch[slot].storeFrame + 1;
			}
		}
	}

	int SlotOf (int fingerId) {
		for (int i = 0; i < realTouch.Length; i++) {
			if (realTouch[i].fingerId == fingerId) {
				return i;
			}
		}
		return -1;
	}

	void Began (Touch touch) {
		// A free slot has no finger; fingers past the last slot are ignored.
		int slot = SlotOf(-1);
		if (slot == -1) {
			return;
		}
		RealTouch rt = realTouch[slot];
		rt.fingerId = touch.fingerId;
		rt.start = touch.position;
		rt.position = touch.position;
		rt.storeFrame = Time.frameCount;
		rt.frame = 1;
		rt.hit = null;
		rt.cocked = false;
		Press(slot);
	}

	void Lifted (int slot) {
		RealTouch rt = realTouch[slot];
		rt.fingerId = -1;
		rt.frame = 0;
		rt.cocked = false;
		PlayerController player = aiming[slot];
		aiming[slot] = null;
		if (!player) {
			return;
		}
		if (player.touchID == slot) {
			player.touchID = -1;
		}
		MousePrime.LetGo(gamePrime, player);
	}

	void Press (int slot) {
		PlayerController player = MousePrime.Route(gamePrime, mainCamera, realTouch[slot].position, out realTouch[slot].hit);
		if (player) {
			aiming[slot] = player;
			realTouch[slot].cocked = true;
			player.touchID = slot;
			player.Cocked(true);
		}
	}
}
