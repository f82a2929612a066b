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
		// A lift while input is blocked lets go of the aim without firing.
		if (gamePrime && gamePrime.inputBlock.activeSelf) {
			player.Cocked(false);
		} else {
			player.Fire();
		}
	}

	void Press (int slot) {
		Vector2 screenPoint = realTouch[slot].position;
		Camera rayCamera = mainCamera;
		if (!gamePrime && CameraManager.instance) {
			rayCamera = CameraManager.instance.ReturnRayCamera(screenPoint);
		}
		if (!rayCamera) {
			rayCamera = Camera.main;
		}
		if (!rayCamera) {
			return;
		}
		RaycastHit hit;
		bool hitSomething = Physics.Raycast(rayCamera.ScreenPointToRay(screenPoint), out hit);

		if (hitSomething) {
			realTouch[slot].hit = hit.collider.transform;
			Button button = (Button)FindAbove(hit.collider.transform, typeof(Button));
			if (button) {
				button.Press();
				return;
			}
			AdPlaneController adPlane = (AdPlaneController)FindAbove(hit.collider.transform, typeof(AdPlaneController));
			if (adPlane) {
				adPlane.Click(hit.point);
				return;
			}
		}

		if (!gamePrime) {
			if (hitSomething) {
				SkinForwardAt(hit);
			}
			return;
		}

		// The input block is up while paused, while an ad shows and once the match is won: only
		// buttons and the ad answer then.
		if (gamePrime.inputBlock.activeSelf) {
			return;
		}

		if (hitSomething) {
			PlayerController player = TurnPlayerAt(hit);
			if (player) {
				// With a ball in flight, pressing the saucer detonates it instead of aiming.
				if (player.myCurrentCannonBall) {
					player.Touched();
					return;
				}
				aiming[slot] = player;
				realTouch[slot].cocked = true;
				player.touchID = slot;
				player.Cocked(true);
				return;
			}
			Holster holster = (Holster)FindAbove(hit.collider.transform, typeof(Holster));
			if (holster && holster.hudController && !holster.hudController.playerController.ai) {
				holster.hudController.EquipFromHolster(holster.holsterID);
				return;
			}
		}

		//anywhere else detonates
		gamePrime.Touched();
	}

	/// <summary>
	/// The human player whose "PlayerTouch" area was hit, if that player may start aiming now.
	/// </summary>
	PlayerController TurnPlayerAt (RaycastHit hit) {
		if (hit.collider.name != "PlayerTouch") {
			return null;
		}
		for (int i = 0; i < GameLobby.players.Length; i++) {
			Player player = GameLobby.players[i];
			if (player == null || !player.active || !player.transform || !player.controller) {
				continue;
			}
			if (hit.collider.transform.IsChildOf(player.transform)) {
				PlayerController controller = player.controller;
				if (controller.ai || controller.dead || controller.disabled || !controller.turn) {
					return null;
				}
				// One pointer aims a saucer at a time.
				if (controller.mouseTracking || controller.touchID != -1) {
					return null;
				}
				return controller;
			}
		}
		return null;
	}

	void SkinForwardAt (RaycastHit hit) {
		for (int i = 0; i < GameLobby.players.Length; i++) {
			if (GameLobby.players[i] == null || !GameLobby.players[i].weeOne) {
				continue;
			}
			// The lobby player object is the WeeOne's parent.
			Transform model = GameLobby.players[i].weeOne.transform.parent;
			if (model && hit.collider.transform.IsChildOf(model)) {
				GameLobby.instance.SkinForward(i);
				return;
			}
		}
	}

	// Climbs from the hit collider, so a press on a child part reaches the component above it.
	static Component FindAbove (Transform t, System.Type type) {
		while (t) {
			Component found = t.GetComponent(type);
			if (found) {
				return found;
			}
			t = t.parent;
		}
		return null;
	}
}
