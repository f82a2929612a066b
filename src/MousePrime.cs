using UnityEngine;

/// <summary>
/// Mouse input. A press is ray-cast from mainCamera (in the lobby, from the camera CameraManager
/// picks) and goes to what it hits; a press on the turn player's saucer aims until the button is
/// released, which fires.
/// </summary>
public class MousePrime : MonoBehaviour {

	public Camera mainCamera;
	public Vector3 mouseStartPosition;

	GamePrime gamePrime;
	PlayerController aiming;

	public void Awake () {
		// Only the arena's object has a GamePrime; without one this is the lobby.
		gamePrime = GetComponent<GamePrime>();
	}

	public void Update () {
		// A touch screen reports its touches as the mouse too; TouchPrime handles those.
		if (Input.touchCount > 0) {
			return;
		}
		if (Input.GetMouseButtonDown(0)) {
			Press();
		}
		if (Input.GetMouseButtonUp(0)) {
			Release();
		}
	}

	void Press () {
		Camera rayCamera = mainCamera;
		if (!gamePrime && CameraManager.instance) {
			rayCamera = CameraManager.instance.ReturnRayCamera(Input.mousePosition);
		}
		if (!rayCamera) {
			rayCamera = Camera.main;
		}
		if (!rayCamera) {
			return;
		}
		RaycastHit hit;
		bool hitSomething = Physics.Raycast(rayCamera.ScreenPointToRay(Input.mousePosition), out hit);

		if (hitSomething) {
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
				aiming = player;
				mouseStartPosition = Input.mousePosition;
				player.mouseTracking = true;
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

	void Release () {
		PlayerController player = aiming;
		aiming = null;
		if (!player) {
			return;
		}
		player.mouseTracking = false;
		// A release while input is blocked lets go of the aim without firing.
		if (gamePrime.inputBlock.activeSelf) {
			player.Cocked(false);
		} else {
			player.Fire();
		}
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
