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
		Transform pressed;
		PlayerController player = Route(gamePrime, mainCamera, Input.mousePosition, out pressed);
		if (player) {
			aiming = player;
			mouseStartPosition = Input.mousePosition;
			player.mouseTracking = true;
			player.Cocked(true);
		}
	}

	/// <summary>
	/// Sends a press at the screen point (a mouse press or a finger's, from TouchPrime) to what it hits,
	/// and returns the human turn player whose saucer was pressed, if the press starts aiming.
	/// </summary>
	public static PlayerController Route (GamePrime gamePrime, Camera mainCamera, Vector3 screenPoint, out Transform hitTransform) {
		hitTransform = null;
		Camera rayCamera = mainCamera;
		if (!gamePrime && CameraManager.instance) {
			rayCamera = CameraManager.instance.ReturnRayCamera(screenPoint);
		}
		if (!rayCamera) {
			rayCamera = Camera.main;
		}
		if (!rayCamera) {
			return null;
		}
		RaycastHit hit;
		bool hitSomething = Physics.Raycast(rayCamera.ScreenPointToRay(screenPoint), out hit);

		if (hitSomething) {
			hitTransform = hit.collider.transform;
			Button button = (Button)FindAbove(hit.collider.transform, typeof(Button));
			if (button) {
				button.Press();
				return null;
			}
			AdPlaneController adPlane = (AdPlaneController)FindAbove(hit.collider.transform, typeof(AdPlaneController));
			if (adPlane) {
				adPlane.Click(hit.point);
				return null;
			}
		}

		if (!gamePrime) {
			if (hitSomething) {
				SkinForwardAt(hit);
			}
			return null;
		}

		// The input block is up while paused, while an ad shows and once the match is won: only
		// buttons and the ad answer then.
		if (gamePrime.inputBlock.activeSelf) {
			return null;
		}

		if (hitSomething) {
			PlayerController player = TurnPlayerAt(hit);
			if (player) {
				// With a ball in flight, pressing the saucer detonates it instead of aiming.
				if (player.myCurrentCannonBall) {
					player.Touched();
					return null;
				}
				return player;
			}
			Holster holster = (Holster)FindAbove(hit.collider.transform, typeof(Holster));
			if (holster && holster.hudController && !holster.hudController.playerController.ai) {
				holster.hudController.EquipFromHolster(holster.holsterID);
				return null;
			}
		}

		//anywhere else detonates
		gamePrime.Touched();
		return null;
	}

	void Release () {
		PlayerController player = aiming;
		aiming = null;
		if (!player) {
			return;
		}
		player.mouseTracking = false;
		LetGo(gamePrime, player);
	}

	/// <summary>
	/// Ends an aim: a release (or a finger's lift, from TouchPrime) fires, unless input is blocked, when
	/// it lets go of the aim without firing.
	/// </summary>
	public static void LetGo (GamePrime gamePrime, PlayerController player) {
		if (gamePrime.inputBlock.activeSelf) {
			player.Cocked(false);
		} else {
			player.Fire();
		}
	}

	/// <summary>
	/// The human player whose "PlayerTouch" area was hit, if that player may start aiming now.
	/// </summary>
	static PlayerController TurnPlayerAt (RaycastHit hit) {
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

	static void SkinForwardAt (RaycastHit hit) {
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
