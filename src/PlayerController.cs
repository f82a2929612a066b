/*
 * Controls one player's boat in a turn-based cannon game. A touch or mouse drag aims the turret
 * and draws a bouncing aim line. The player fires a projectile and can detonate it later, and
 * power-up effects are run here: shield, earthquake, teleport, grapple and hairdryer. Start finds
 * the shared GamePrime, TouchPrime and MousePrime components, then InitPlayer and InitPlayerHud
 * read this player's lobby entry by playerID. Input is ignored until StartGame clears disabled.
 * Turn(true) grants a turn and starts the ShotTimer coroutine, and Turn(false) hands control back
 * through gamePrime.QueueTurn. gamePrime.Opened and Closed are called in pairs around movement,
 * earthquakes, the hairdryer and smart-ball events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour {

	public GamePrime gamePrime;
	public TouchPrime touchPrime;
	public MousePrime mousePrime;
	public HudController hudController;
	public Utility utility;
	public SoundEffects soundEffects;

	public int playerID;
	public int teamID;
	/// <summary>
	/// Attacker id recorded by the most recent TakeHit; it stays 99 until the first hit.
	/// </summary>
	public int lastHit = 99;
	public bool dead;
	public bool turn;

	public Rigidbody boatCollider;
	public Transform thisTransform, boatModel;
	public GameObject mySmartBall;
	public Transform turret, cannonTip;
	public GameObject playerIndicator;
	public TurnIndicator turnIndicator;
	public GameObject saucerModel, cannonModel;
	public WeeOne weeOne;
	public GameObject corpse;
	Vector3 weeDefaultPosition;
	Quaternion weeDefaultRotation;

	public bool mouseTracking, usingPowerUp;
	public int equipedPowerUp;
	public GameObject[] projectiles;
	public LineRenderer lineRenderer;
	public Material aimLine;
	public Material[] aimLines;
	public Transform cameraWaypoint;

	public float ballSpeed = 50f;

	float lineRenderCurrentLength;

	/// <summary>
	/// -1 means no touch is steering this player; ClearTouch resets it to -1, and Update then stops
	/// aiming unless the mouse is tracking.
	/// </summary>
	public int touchID = -1;

	public bool ai;
	public int aiDifficulty;
	public AIController aiController;
	public float previousAngle;
	public float volumeCounter;

	public Color powerUpColor1 = Color.black;
	public Color powerUpColor2 = Color.red;

	/// <summary>
	/// isMoving remembers whether the last Update saw the boat above the speed threshold, so Opened
	/// and Closed are each called once per start or stop rather than every frame.
	/// </summary>
	public bool isMoving, cocked;
	public int pullBackMultiplier = 3;

	public SmartBall myCurrentCannonBall;
	public float cannonFirePowerMod;
	public bool carryingPowerUp;

	/// <summary>
	/// Starts true so Update only moves the model, and Fire, FireCannon and DetonateBall return at
	/// once, until StartGame runs.
	/// </summary>
	public bool disabled = true;

	public GameObject projectileDisplay;

	/// <summary>
	/// Total world length of the aim line, shared out across all its bounces in DrawAimLine.
	/// </summary>
	public int lineRenderLength = 500;
	public float volumeModifier = 180;
	public float recoil = 1000;
	public bool initialImpact = true;

	public bool immovable;
	GameObject immovableObject;
	public GameObject immovablePrefab;
	Vector3 teleportTarget = Vector3.zero;
	public LayerMask teleportLayer;

	public float earthquake = 4f;
	public int earthquakeForce = 20000;
	public int earthquakeRadius = 50;

	public LayerMask grappleLayer;
	public float grappleForce;
	GameObject hookObject;
	public bool hookedPlayer;
	public GameObject anchorHook, anchorHookPrefab;

	GameObject hairdryerObject;
	public int hairdryerDuration = 5;

	public GameObject accessory;
	public Transform accessoryParent;

	/// <summary>
	/// Seconds allowed per turn; ShotTimer counts it down and InitPlayer also hands it to the turn
	/// indicator.
	/// </summary>
	public int shotTimer = 500;

	public bool firstTurn = true;
	public bool firstTapTurn = true;

	public Color c1 = new Color (1.0F, 0.0F, 0.0F, 1.0F);
	public Color c2 = new Color (1.0F, 0.0F, 0.0F, 0.0F);

	public LayerMask aimLineMask;
	public LayerMask aimPointMask;

	public Transform aimPoint;
	public GameObject aimPointPrefab;

	// Use this for initialization
	public void Start () {
		thisTransform = transform;
		// If no object named GamePrime is found, the three references keep whatever the inspector
		// assigned.
		if(GameObject.Find("GamePrime")){
			gamePrime = GameObject.Find("GamePrime").GetComponent<GamePrime>();
			touchPrime = GameObject.Find("GamePrime").GetComponent<TouchPrime>();
			mousePrime = GameObject.Find("GamePrime").GetComponent<MousePrime>();
		}
		InitPlayer();
		InitPlayerHud();
	}
	
	/// <summary>
	/// In real-time lobby mode turn is set here and never handed around, so every player can aim at
	/// once.
	/// </summary>
	public void StartGame(){
		disabled = false;
		if(ai){
			aiController.SetupAI();
		}

		if(GameLobby.realTime){
			turn = true;
		}
	}

	public void InitPlayer(){
		dead = false;
		utility = (Utility)GetComponent("Utility");
		boatCollider = (Rigidbody)GetComponent(typeof(Rigidbody));
		// The body stays kinematic, so physics cannot move the boat until WakeUpPlayer releases
		// it.
		boatCollider.isKinematic = true;
		boatModel.gameObject.SetActive(true);
		// playerID must be a valid index into GameLobby.players; the skin, team and colour all
		// come from that entry.
		SetPlayerSkin(GameLobby.players[playerID].skin);
		SetPlatformSkin(GameLobby.players[playerID].team);
		teamID = GameLobby.players[playerID].team;
		turnIndicator = (TurnIndicator)playerIndicator.GetComponent(typeof(TurnIndicator));
		turnIndicator.turnTime = shotTimer;
		// Uses the lobby colour of this player but with alpha fixed at 0.75, so the indicator is
		// slightly see-through.
		playerIndicator.GetComponent<Renderer>().material.color = new Color(GameLobby.players[playerID].color.r, GameLobby.players[playerID].color.g, GameLobby.players[playerID].color.b, 0.75f);
		weeOne.playerController = this;

	}

	public void InitPlayerHud(){
		// The renderer starts at 50 vertices, but DrawAimLine resets the count every frame to fit
		// the traced bounces.
		lineRenderer = (LineRenderer)gameObject.AddComponent (typeof(LineRenderer));
		// aimLines is indexed by team id, so it needs an entry for every team the lobby can
		// assign.
		lineRenderer.material = aimLines[GameLobby.players[playerID].team];
		lineRenderer.SetColors(c1, c2);
		lineRenderer.SetWidth (0.2f, 0.2f);
		lineRenderer.SetVertexCount (50);
		lineRenderer.SetPosition (0, cannonTip.position);
		lineRenderer.enabled = false;
		playerIndicator.SetActive(false);

		// Links both ways: this player drives HUD slot playerID, and that HUD can call back into
		// this controller.
		hudController = gamePrime.hudPrime.huds[playerID].controller;
		hudController.playerController = this;
	}

	public void WakeUpPlayer(){
		boatCollider.isKinematic = false;
		boatCollider.WakeUp();
	}

	/// <summary>
	/// The visible model chases the physics transform at up to 1000 units or degrees per second,
	/// about 16.7 per frame at 60 fps. If the roll is between 178 and 182 degrees, meaning the body
	/// is upside down, the model is snapped to zero roll while x and y are kept.
	/// </summary>
	void UpdateModelPosition(){
		boatModel.transform.position = Vector3.MoveTowards(boatModel.transform.position, thisTransform.position, Time.deltaTime * 1000);
		boatModel.transform.rotation = Quaternion.RotateTowards(boatModel.transform.rotation, thisTransform.rotation, (Time.deltaTime * 1000));
		if(thisTransform.eulerAngles.z > 178){
			if(thisTransform.eulerAngles.z < 182){
				Quaternion rot = Quaternion.Euler(thisTransform.eulerAngles.x, thisTransform.eulerAngles.y, 0);
				boatModel.transform.rotation = rot;
			}
		}
	}

	void CheckVelocity(){

	}

	public void Update () {
		//animation boat when moving
		if(boatCollider.velocity.sqrMagnitude > .05f){
			// Tilts the model by velocity. x tilt is -vx/10 and z tilt is vz/10, each clamped to
			// ±10 degrees, so vx = 50 adds -5 degrees. The tilt is added to the model's current
			// angles, and UpdateModelPosition, called next, turns the model back toward the
			// physics rotation.
			Quaternion velocityRotation = Quaternion.Euler(boatModel.transform.eulerAngles.x +( Mathf.Clamp(-1 * boatCollider.velocity.x / 10, -10, 10)), 
			                                               boatModel.transform.eulerAngles.y, 
			                                               boatModel.transform.eulerAngles.z +( Mathf.Clamp(1 * boatCollider.velocity.z / 10, -10, 10)));
			boatModel.transform.rotation = velocityRotation;
			if(!isMoving){
				isMoving = true;
				gamePrime.Opened();
			}
		} else if(boatCollider.velocity.sqrMagnitude < .05f || boatCollider.isKinematic){
			// At rest or kinematic, the turret keeps only its yaw, so it sits level.
			Quaternion velocityRotation = Quaternion.Euler(0, turret.transform.eulerAngles.y, 0);
			turret.transform.rotation = velocityRotation;
			if(isMoving){
				isMoving = false;
				gamePrime.Closed();
			}
		}
		UpdateModelPosition();

		//don't let them touch, just update the position
		if(disabled){
			return;
		}
			// ClearTouch runs before the touchID check, so a touch that ended releases this player
			// in the same frame.
			ClearTouch();

		if(touchID == -1 && !mouseTracking){
			lineRenderer.enabled = false;
			if(aimPoint != null) aimPoint.gameObject.SetActive(false);
			return;
		}

		if(!turn){
			return;
		}

		Vector2 spinDirection;

		if(mouseTracking){
			// The drag is negated, as with a slingshot: dragging down toward the player aims up
			// and away.
			spinDirection = (Vector2)(-1.0f * (Input.mousePosition - mousePrime.mouseStartPosition));
		} else {
			spinDirection = -1 * (touchPrime.realTouch[touchID].position - touchPrime.realTouch[touchID].start);
		}

		if(!lineRenderer.enabled){
			lineRenderer.enabled = true;
		}
		if(aimPoint != null) aimPoint.gameObject.SetActive(true);

		float angle = 0;
		// Vector2.Angle only gives 0 to 180, so the sign of the cross product picks the side. A
		// direction of (1,0) gives cross z = 1 and keeps 90; (-1,0) gives z = -1 and becomes 360 -
		// 90 = 270.
		Vector3 cross = Vector3.Cross(spinDirection, Vector2.up);
		angle = Vector2.Angle( spinDirection, Vector2.up);
		float  angleNew = angle;

		if (cross.z < 0) {
			angleNew = 360 - angle;
		}
		// The volume follows how fast the turret swings. Each frame's angle change is added, then
		// decayed toward 0 by a factor of 10·deltaTime, then divided by volumeModifier. A 90
		// degree swing at 60 fps leaves about 75, giving a volume of about 0.42.
		volumeCounter += Mathf.Abs(previousAngle - angleNew);
		volumeCounter = Mathf.Lerp(volumeCounter, 0, 10 * Time.deltaTime );
		audio.volume = Mathf.Clamp01(volumeCounter / volumeModifier );
		previousAngle = angleNew;
		// The turret only turns once the drag is longer than about 31.6 screen units (sqrt 1000),
		// so small jitter near the start point does not spin it.
		if(spinDirection.sqrMagnitude > 1000){
			Quaternion newRotation = Quaternion.Euler(0, angleNew, 0);
			turret.transform.rotation = newRotation;
		}


		if(lineRenderer){
			DrawAimLine();
		}
	}

	/// <summary>
	/// Called on touch; it only acts when a ball is already in flight.
	/// </summary>
	public void Touched(){
		//detonate an existing ball
		if(myCurrentCannonBall){
			DetonateBall();
			return;
		}
	}
	
	/// <summary>
	/// Frees touchID once that touch slot's frame counter reads 0.
	/// </summary>
	public void ClearTouch(){
		if(touchID == -1){
			return;
		}
		if(touchPrime.realTouch[touchID].frame == 0){
			touchID = -1;
		}
	}

	/// <summary>
	/// true plays the pull-back animation and tells the tutorial that this player engaged; false
	/// returns to idle.
	/// </summary>
	public void Cocked(bool cock){
		if(cock){
			weeOne.weeAnimation.Play("Pullback", PlayMode.StopAll);
			if(Tutorial.instance != null){
				Tutorial.instance.PlayerEngaged (playerID);
			}
			cocked = true;
		} else {
			weeOne.weeAnimation.Play("Idle", PlayMode.StopAll);
			cocked = false; 
		}
	}

	/// <summary>
	/// Each call either fires or detonates. A ball already in flight is detonated. Otherwise a ball
	/// is fired with the equipped power-up, which is then reset to 0. Outside real-time mode the
	/// player must hold the turn.
	/// </summary>
	public void Fire(){
		if(disabled){
			return;
		}
		if(!turn && !GameLobby.realTime){
			return;
		}
		if(Tutorial.instance != null){
			Tutorial.instance.PlayerFired (playerID);
		}
		//detonate an existing ball
		if(myCurrentCannonBall){
			DetonateBall();
			return;
		}
		//otherwise, fire a ball
		FireCannon(turret.rotation, equipedPowerUp);
		equipedPowerUp = 0;
		Cocked(false);
	}

	/// <summary>
	/// Releases a grapple first, dropping the shield after 0.5 s if it is up. The ball's Detonate
	/// is only called when a ball exists and its thisBall.detonates is set.
	/// </summary>
	public void DetonateBall(){
		if(disabled){
			return;
		}
		if(Tutorial.instance != null){
			Tutorial.instance.PlayerDetonated (playerID);
		}

		if(hookedPlayer){
			if(immovable){
				Invoke("Movable", .5f);
			}
			if(anchorHook){
				Destroy(anchorHook);
			}
			hookedPlayer = false;
		}

		if(projectileDisplay){
			Destroy (projectileDisplay);
		}
		if(myCurrentCannonBall && myCurrentCannonBall.thisBall.detonates){
			myCurrentCannonBall.Detonate();
		}

	}

	/// <summary>
	/// Throws the rider out with the boat's current velocity, unless a corpse already exists.
	/// </summary>
	public void FallInTheHole(){
		if(!corpse){
			weeOne.Eject(rigidbody.velocity);
		}
	}

	//Player takes damage from a cannon blast.  He dies.
	public void Die(){
		if(!dead){
			if(GameLobby.trackEvents)
				GA.API.Design.NewEvent("Death:" + playerID.ToString(), thisTransform.position);
			Effects.instance.PlayDeath(playerID, thisTransform);
			gamePrime.utility.PlaySoundAtSource("Death", 1f, gamePrime.randomAudio[playerID]);
			if(myCurrentCannonBall){
				DetonateBall();
			}
			gamePrime.Die(playerID);
			dead = true;

			if(isMoving){
				isMoving = false;
				gamePrime.Closed();
			}
			boatModel.gameObject.SetActive(false);
			// Parks each dead player at a different depth: player 0 at y = -200 and player 2 at y
			// = -600.
			thisTransform.position = new Vector3(0, -200 * (playerID + 1), 500);
			rigidbody.velocity = Vector3.zero;
			rigidbody.isKinematic = true;
			HideProjectile();
			hudController.DestroyPowerUp();

			// In turn-based mode a player who dies on their turn passes it on at once.
			if(turn && !GameLobby.realTime){
				turn = false;
				gamePrime.QueueTurn();
			}

			// Detaches this object's parent from its own parent.
			thisTransform.parent.parent = null;
		}
	}

	/// <summary>
	/// Undoes Die: removes the corpse, puts back the model and rider, and makes the body dynamic at
	/// the given pose.
	/// </summary>
	public void Respawn(Vector3 pos, Quaternion rot){
		dead = false;
		if(corpse){
			Destroy (corpse);
		}
		thisTransform.position = pos;
		thisTransform.rotation = rot;
		weeOne.gameObject.SetActive(true);
		boatModel.gameObject.SetActive(true);
		utility.SpawnAttachedEffect("Respawn");
		rigidbody.isKinematic = false;
		
	}

	/// <summary>
	/// The first ground contact checks the player in with gamePrime once, through initialImpact.
	/// Any contact that is not ground plays Hit_4.
	/// </summary>
	public void OnCollisionEnter(Collision objectHit){
		if(objectHit.collider.CompareTag("Map")){
			utility.SpawnEffectAtLoc("PlayerCollision", objectHit.contacts[0].point, Quaternion.identity);
		}
		if(objectHit.collider.CompareTag("ground")){
			if(initialImpact){
				utility.SpawnAttachedEffect("GroundImpact");
				gamePrime.PlayerCheckIn();
				gamePrime.utility.PlaySoundAtSource("Impact", .2f, gamePrime.randomAudio[playerID]);
				initialImpact = false;
			}
		} else {
			gamePrime.utility.PlaySoundAtSource("Hit_4", 1f, gamePrime.randomAudio[playerID]);
		}
		if(objectHit.collider.CompareTag("Player") || objectHit.collider.CompareTag("Puck")){
			utility.SpawnEffectAtLoc("PlayerCollision", objectHit.contacts[0].point, Quaternion.identity);
			// While the hairdryer is on, hitting a player or puck pushes it with 20000 times the
			// vector from the contact to its centre, stops this boat and ends the hairdryer now.
			// CancelInvoke stops the timed EndHairdryer from running a second time.
			if(hairdryerObject){
				Vector3 pushDir = objectHit.collider.transform.position - objectHit.contacts[0].point;
				objectHit.collider.rigidbody.WakeUp();
				objectHit.collider.rigidbody.AddForce(pushDir * 20000);
				rigidbody.velocity = Vector3.zero;
				CancelInvoke("EndHairdryer");
				EndHairdryer();
			}
		}
	}

	/// <summary>
	/// Used both by Fire and by DeployPowerUp. The ball spawns at cannonTip, moves at ballSpeed (50
	/// by default) along the turret, and the boat is pushed back by recoil. Storing the ball in
	/// myCurrentCannonBall makes the next Fire detonate it.
	/// </summary>
	public void FireCannon(Quaternion turretRotation, int ballID){
		if(disabled){
			return;
		}

		//control the balls used and fire one off
		GameObject myBall = (GameObject)Instantiate (mySmartBall, cannonTip.position, Quaternion.identity);
		myBall.transform.rotation = turretRotation;
		myBall.transform.parent = null;
		boatCollider.AddForce(recoil * -1f * turret.forward);
		myBall.rigidbody.velocity = turret.forward * ballSpeed;
		
		SmartBall equippedBall = (SmartBall)myBall.GetComponent(typeof(SmartBall));
		myCurrentCannonBall = equippedBall;
		equippedBall.playerController = this;
		equippedBall.SetupBall(ballID);


		utility.SpawnAttachedEffectToTransformWithPositionAndYRotation("CannonFire", turret, cannonTip.position, 90);
	}

	/// <summary>
	/// A hit drops the shield at once, cuts the hook, and records the attacker. The rider ragdolls
	/// with ten times the boat's velocity until StopHit runs 1.5 s later.
	/// </summary>
	public void TakeHit(int attackerID){
		utility.SpawnEffect("TakeHit");
		audio.PlayOneShot(soundEffects.takeHit);
		if(immovable){
			Movable();
		}
		if(hookObject){
			Destroy (hookObject);
		}
		lastHit = attackerID;
		Invoke("StopHit", 1.5f);
		weeOne.GoHeadAndArms();
		weeOne.Impulse(rigidbody.velocity * 10);
	}

	public void StopHit(){
		weeOne.StopRagdoll();
	}

	/// <summary>
	/// Id 0 means no power-up. Equipping only works during this player's turn.
	/// </summary>
	public void EquipPowerUp(int pID){
		if(pID == 0 || !turn){
			return;
		}
		equipedPowerUp = pID;
		gamePrime.utility.PlaySoundAtSource("Load", 1f, gamePrime.randomAudio[playerID]);
		DisplayProjectile();
	}

	/// <summary>
	/// Only normal mode loads the holster, and there the sound plays only if LoadHolster returns
	/// true. Party mode plays the sound without loading anything.
	/// </summary>
	public void LoadPowerUp(int pID, Vector3 pos, Quaternion rot){
		//normal game
		if(!GameLobby.partyOn){
			//pick up the power-up
			if(hudController.LoadHolster(pID, pos, rot)){
				gamePrime.utility.PlaySoundAtSource("PowerUp", 1f, gamePrime.randomAudio[playerID]);
			}
		} else {
			//party mode
			gamePrime.utility.PlaySoundAtSource("PowerUp", 1f, gamePrime.randomAudio[playerID]);
		}
	}

	public void HideProjectile(){
		if(projectileDisplay){
			Destroy(projectileDisplay);
		}
		utility.SpawnEffectAtLoc("HideProjectile", cannonTip.position, cannonTip.rotation);
	}
	
	/// <summary>
	/// projectiles is indexed by power-up id. An empty slot shows nothing. The preview is pushed
	/// 1.5 units forward and then parented to cannonTip, so it turns with the cannon.
	/// </summary>
	public void DisplayProjectile(){
		//show projectile
		if(projectiles[equipedPowerUp]){
			//destroy the previous projectile
			if(projectileDisplay){
				Destroy(projectileDisplay);
			}
			//create a new one
			projectileDisplay = (GameObject) Instantiate (projectiles[equipedPowerUp], cannonTip.position, cannonTip.rotation);
			utility.SpawnEffectAtLoc("DisplayProjectile", cannonTip.position, cannonTip.rotation);
			projectileDisplay.transform.position = projectileDisplay.transform.position + projectileDisplay.transform.forward * 1.5f; // move him farther out of the cannon
			projectileDisplay.transform.parent = cannonTip;
		}
	}

	#region BALL POWERUPS
	/// <summary>
	/// Fires the given id directly and leaves equipedPowerUp unchanged.
	/// </summary>
	public void DeployPowerUp(int pID){
		FireCannon(turret.rotation, pID);
	}

	/// <summary>
	/// Id 3 raises a shield. Id 5 shakes the camera and sends an earthquake to every Player- or
	/// AI-tagged collider within earthquakeRadius of this boat, including itself. Other ids do
	/// nothing.
	/// </summary>
	public void TriggerImmediately(int ballNumber){
		switch(ballNumber){
		case 3:
			//shield
			Shield();
			PlayClip(soundEffects.immovable);
			carryingPowerUp = false;
			usingPowerUp = false;
			break;
		case 5:
			//big boomy
			gamePrime.cameraShake.Shake(4f, 0f);
			Vector3 center = thisTransform.position;
			Collider[] cols = Physics.OverlapSphere(center, earthquakeRadius);
			foreach(Collider col in cols){
				if(!col){
					continue;
				}
				if(col.collider.CompareTag("Player") || col.collider.CompareTag("AI")){
					// Each tagged collider must carry a PlayerController.
					PlayerController player = (PlayerController)col.GetComponent(typeof(PlayerController));
					player.Earthquake();
				}
			}
			
			break;
		case 7:
			break;
	  default:
			break;
		}
	}

	/// <summary>
	/// Freezes the boat by making it kinematic and parents the shield effect to it. Movable undoes
	/// both.
	/// </summary>
	public void Shield(){
		boatCollider.isKinematic = true;
		immovable = true;
		immovableObject = (GameObject)Instantiate(immovablePrefab, turret.position, turret.rotation);
		immovableObject.transform.parent = thisTransform;
	}

	public void Movable(){
		boatCollider.isKinematic = false;
		boatCollider.WakeUp();
		immovable = false;
		Destroy(immovableObject);
	}

	/// <summary>
	/// Moves to the stored target's x and z, 10 units above the current height.
	/// </summary>
	public void Teleport(){
		float yPos = thisTransform.position.y + 10f;
		thisTransform.position = new Vector3(teleportTarget.x, yPos, teleportTarget.z);
	}

	/// <summary>
	/// The move happens 0.15 s later through Invoke.
	/// </summary>
	public void SetTeleport(Vector3 location){
		teleportTarget = location;
		Invoke("Teleport", 0.15f);
	}

	/// <summary>
	/// Returns false if any other Player-tagged collider on teleportLayer lies within 10 units of
	/// the location. Its own collider is skipped, and an empty result returns true.
	/// </summary>
	public bool AreaClear(Vector3 location){
		Collider[] cols = Physics.OverlapSphere(location, 10f, teleportLayer);
		foreach(Collider col in cols){
			if(col != collider){
				if(!col){
					continue;
				}
				if(col.collider.CompareTag("Player")){
					//do not teleport
					return false;
				}
			}
		}
		return true;
	}

	public void Earthquake(){
		StartCoroutine(EarthquakeEffect());
	}

	//Physically move the player
	public IEnumerator EarthquakeEffect(){
		float earthquakeTimer = Time.time + earthquake;
		gamePrime.Opened();
		while(earthquakeTimer > Time.time) {
			Vector2 newPosition = Random.insideUnitCircle;
			Vector3 forceVector = new Vector3(newPosition.x, 0, newPosition.y) * earthquakeForce + new Vector3(0, thisTransform.position.y, 0);
			yield return new WaitForSeconds(0.2f);
			boatCollider.AddForce(forceVector);
		}
		gamePrime.Closed();
	}

	#endregion

	/// <summary>
	/// Cuts both hook objects and removes the projectile preview.
	/// </summary>
	public void Severe(){
		//remove hooks
		if(hookObject){
			Destroy (hookObject);
		}
		if(anchorHook){
			Destroy (anchorHook);
		}
		HideProjectile();
	}

	//grapple
	public void Grappling(GameObject hook){
		if(anchorHook){
			Destroy (anchorHook);
		}
		hookObject = (GameObject) Instantiate (hook, thisTransform.position, thisTransform.rotation);
		GrapplingHook grapple = (GrapplingHook) hookObject.GetComponent (typeof(GrapplingHook));
		SpringJoint newJoint;
		RaycastHit hit;
		if (Physics.Raycast(thisTransform.position, turret.forward, out hit, 1000, grappleLayer)){
			if(hit.rigidbody){
				anchorHook = (GameObject) Instantiate (anchorHookPrefab, hit.transform.position, hit.transform.rotation);
				TriggerImmediately(3);
				newJoint = (SpringJoint)anchorHook.GetComponent (typeof(SpringJoint));
				newJoint.connectedBody = hit.rigidbody;
				if(hit.transform.CompareTag("PowerUp")){
					newJoint.spring = grappleForce * 2.5f;
				} else {
					newJoint.spring = grappleForce;
				}
				hit.rigidbody.isKinematic = false;
				hit.rigidbody.WakeUp();
				grapple.objectToWatch = hit.transform; //always watch the object you hit
				hookedPlayer = true;
			} else {
				newJoint = (SpringJoint)hookObject.GetComponent (typeof(SpringJoint));
				newJoint.connectedBody = rigidbody;
				grapple.grappleSpring = newJoint;
				grapple.objectToWatch = thisTransform;
			}
			hookObject.transform.position = hit.point;
			if(projectileDisplay){
				projectileDisplay.transform.parent = null;
			}
			grapple.playerController = this;
			grapple.startTime = Time.time;
			grapple.hitNormal = hit.normal * -1;
			grapple.journeyLength = Vector3.Distance(cannonTip.position, hit.point);
			hookObject.transform.parent = gamePrime.transform;
		} else {
			Destroy(hookObject);
			DetonateBall();
		}

	}

	//hairdryer
	public void Hairdryer(GameObject hairdryer){
		gamePrime.Opened();
		hairdryerObject = (GameObject) Instantiate (hairdryer, turret.position, turret.rotation);
		hairdryerObject.transform.parent = turret;
		Invoke("EndHairdryer", hairdryerDuration);
		if(projectileDisplay){
			Animation hairdryerAnim = projectileDisplay.GetComponentInChildren<Animation>();
			hairdryerAnim.Play();
		}
	}

	/// <summary>
	/// Removes the blower, the ball in flight and the preview, then calls Closed to match the
	/// Opened in Hairdryer.
	/// </summary>
	public void EndHairdryer(){
		if(hairdryerObject){
			Destroy (hairdryerObject);
		}
		if(myCurrentCannonBall.gameObject){
			Destroy(myCurrentCannonBall.gameObject);
		}
		HideProjectile();
		gamePrime.Closed();
	}

	/// <summary>
	/// The upwards modifier is 0, so the push follows the blast direction alone.
	/// </summary>
	public void ExplosiveMove(float power, Vector3 damagePos, float radius){
		boatCollider.AddExplosionForce(power, damagePos, radius, 0);
	}

	public void PlayClip(AudioClip clip){
		audio.PlayOneShot(clip);
	}

	public void SetPlatformSkin(int skinID){
		// Called with the team id, so platform skins are chosen by team.
		saucerModel.renderer.material = GameData.gd.platformSkins [skinID].baseSkin;
		cannonModel.renderer.material = GameData.gd.platformSkins [skinID].secondSkin;
	}

	public void SetPlayerSkin(int skinID){
		Destroy(accessory);
		weeOne.SetSkin(skinID);
	}
	
	/// <summary>
	/// Traces the aim line with bounces. Each raycast hit adds a point, spends that distance and
	/// reflects the direction off the surface normal. With a length of 500 and a wall at 120, 380
	/// units remain after the bounce. When nothing is hit, the remaining length is laid out
	/// straight and the loop ends. The aim point then raycasts on from the last bounce along the
	/// last direction.
	/// </summary>
	public void DrawAimLine(){
		AnimateLine();
		
		Vector3 currentPosition = cannonTip.position;
		
		Vector3 currentForward = turret.forward;
		lineRenderCurrentLength = lineRenderLength;
		RaycastHit hit;

		List<Vector3> linePositions = new List<Vector3>();

		linePositions.Add(currentPosition);
		
		while(lineRenderCurrentLength > 0){
			// check raycast
			if(Physics.Raycast(currentPosition, currentForward, out hit, lineRenderCurrentLength, aimLineMask)){
				linePositions.Add(hit.point);
				lineRenderCurrentLength -= (hit.point - currentPosition).magnitude;
				currentPosition = hit.point;

				currentForward = Vector3.Reflect(currentForward, hit.normal);
			}
			else {
				Ray ray = new Ray(currentPosition, currentForward);
				Vector3 point = ray.GetPoint(lineRenderCurrentLength);
				linePositions.Add(point);
				lineRenderCurrentLength = 0;
			}
		}

		lineRenderer.SetVertexCount(linePositions.Count);

		lineRenderer.SetPosition(0, cannonTip.position);

		for(int positionCounter = 1; positionCounter < linePositions.Count; positionCounter ++){

			Vector3 thisPoint = linePositions[positionCounter];
			lineRenderer.SetPosition(positionCounter, thisPoint);
		}

		if(aimPoint == null){
			// On the first call the marker is created at y = -100, tinted with the player's
			// colour, and no raycast is made that frame.
			aimPoint = ((GameObject) Instantiate(aimPointPrefab, Vector3.up * -100, Quaternion.identity)).transform;
			aimPoint.GetComponent<Renderer>().material.color = GameLobby.playerColors[playerID];
		} else if(Physics.Raycast(currentPosition, currentForward, out hit, 1000, aimPointMask)){
			aimPoint.position = hit.point;
		} else {
			aimPoint.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Moves the texture in 20 steps per second. Repeat gives 0 to 1, flooring times 20 gives 0 to
	/// 19, and dividing by -20 gives 0 to -0.95. At time 3.37 the offset is -0.35.
	/// </summary>
	public void AnimateLine(){
		float posMod = Mathf.Repeat(Time.time, 1f);
		posMod = Mathf.FloorToInt(posMod * 20);
		posMod = posMod / -20;
		Vector2 textureOffset;
		textureOffset.x = posMod;
		textureOffset.y = lineRenderer.material.mainTextureOffset.y;
		lineRenderer.material.mainTextureOffset = textureOffset;
		lineRenderer.material.SetTextureOffset("Particles/Additive", new Vector2(posMod, 0));
	}

	/// <summary>
	/// Calls Opened now and the matching Closed 0.25 s later.
	/// </summary>
	public void OpenSmartballEvent(){
		gamePrime.Opened();
		Invoke("CloseSmartballEvent", 0.25f);
	}

	void CloseSmartballEvent(){
		gamePrime.Closed();
	}

	/// <summary>
	/// Starting a turn first clears the last turn's aim line, hook and shield through EndTurn. turn
	/// is set before the power-up grant, because EquipPowerUp returns when turn is false.
	/// </summary>
	public void Turn(bool isTurn){
		if(gamePrime == null) return;

		if(isTurn){
			EndTurn();
			gamePrime.utility.PlaySound("TurnBegin", 1f);
			turn = true;
			playerIndicator.SetActive(true);
			hudController.StartTurn();
			if(Settings.instructions && firstTurn && !ai){
				if(Tutorial.instance != null){
					Tutorial.instance.PlayerFirstTurn (playerID);
				}
				firstTurn = false;
			}
			if(Tutorial.instance != null){
				Tutorial.instance.PlayerTurn (playerID);
			}
			utility.SpawnAttachedEffect("Turn");
			// In no-pickup mode a power-up is granted: a random valid one in turn-based party
			// mode, otherwise the debug id. The debug id is only equipped if it appears in
			// validPowerUps.
			if(GameLobby.noPickUp){
				int givenPower;
				bool validPower = false;
				if(GameLobby.turnBasedParty && GameLobby.partyOn){
					// Random.Range with int bounds excludes the upper bound, so Length as the max
					// lets every entry of validPowerUps be picked.
					givenPower = GameLobby.validPowerUps[Random.Range(0, GameLobby.validPowerUps.Length)];
				} else {
					givenPower = GameLobby.debugPowerup;
				}

				for(int i = 0; i < GameLobby.validPowerUps.Length; i++){
					if(givenPower == GameLobby.validPowerUps[i]){
						validPower = true;
					}
				}
				if(validPower){
					EquipPowerUp(givenPower);
				}
			}
			if(ai){
				aiController.TurnBegin();
			}
			StartCoroutine(ShotTimer());
		} else {
			// Ending a turn hides the indicator, tells the HUD, and lets gamePrime queue the next
			// player.
			turn = false;
			if(Tutorial.instance != null){
				Tutorial.instance.PlayerTurnEnd (playerID);
			}
			if(playerIndicator){
				playerIndicator.SetActive(false);
			}
			hudController.EndTurn();
			gamePrime.QueueTurn();
		}
	}
	
	/// <summary>
	/// The shield is dropped 0.5 s later rather than at once.
	/// </summary>
	public void EndTurn(){
		if(lineRenderer){
			lineRenderer.enabled = false;
		}
		playerIndicator.SetActive(false);
		if(hookObject){
			Destroy (hookObject);
		}
		if(immovable){
			Invoke("Movable", 0.5f);
		}
	}
	
	/// <summary>
	/// Runs once per second. The beep sounds while the counter is below 4, so in the last three
	/// seconds. Firing a ball stops the coroutine without hiding the indicator or ending the turn.
	/// If time runs out with no ball in flight, the turn is ended here.
	/// </summary>
	public IEnumerator ShotTimer(){
		float shotTimerTime = Time.time + shotTimer;
		
		turnIndicator.timeDifference = shotTimer;
		turnIndicator.startTime = Time.time;
		turnIndicator.gameObject.SetActive(true);
		int counter = shotTimer;
		while(shotTimerTime > Time.time && !gamePrime.gameWon && turn){
			if(!turn){
				yield break;
			}
			if(myCurrentCannonBall){
				yield break;
			}
			if(counter < 4){
				gamePrime.utility.PlaySound("Beep", 1f);
			}
			yield return new WaitForSeconds(1f);
			counter -= 1;
		}
		
		turnIndicator.gameObject.SetActive(false);

		if(turn && !myCurrentCannonBall){
			Turn(false);
			gamePrime.utility.PlaySound("TurnOver", 1f);
		}
	}
}
