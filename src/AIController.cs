/*
 * Drives a computer-controlled cannon. Each turn it scores every live player for the plain shot
 * and for each holstered power-up, draws one entry at random weighted by score, and builds an aim
 * point. It then turns the turret, fires, and detonates the ball after a computed travel time.
 * SetupAI must run first. Update starts a turn only in real-time play, with no ball of this player
 * in flight and no turn running. ShootTarget fills decisionMatrix through DecisionSetup, picks
 * with CalculateDecision and refines aim with AimTarget or FindSafeWall; Invoke then chains
 * ShootBegin, Shoot and Detonate, with shooting, rotating, delay and timeToDetonate carrying state
 * between them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIController : MonoBehaviour {
	//EQ class declaration
	[System.Serializable]
	public class AIVariables{
		public string use;
		/// <summary>
		/// Weights for one power-up number. DecisionSetup indexes aiVariables by power-up number,
		/// so the array needs an entry at each number it scores (0, 1, 2, 4, 6, 8). Each value
		/// scales a term of an entry's cost, and lower cost means a likelier pick.
		/// </summary>
		public int distanceToPlayer = 1;
		public int lineOfSight = 500;
		public int distanceToHole = 3;
		public int lineOfSightHole = 5;
		public int alignedToHole = 200;
		/// <summary>
		/// Multiplies the cost of an entry aimed at the player who last hit this one. At 0.8 a cost
		/// of 500 drops to 400, raising the score from 2 to 2.5.
		/// </summary>
		public float lastHitHateFactor = 0.8f;
	}

	//EQ class declaration
	[System.Serializable]
	public class DecisionMatrix{
		/// <summary>
		/// One candidate shot: the target player, the power-up and its holster slot (-1 for the
		/// plain shot), and the hole or safe-spot index the aim is built from. score is 1000 over
		/// the entry's cost. CalculateDecision fills scorePercent and cumulativeScore for the
		/// weighted draw.
		/// </summary>
		public float scorePercent;
		public float cumulativeScore;
		public int playerID = -1;
		public float score = -1;
		public int hole = -1;
		public bool lineOfSight = true;
		public int powerUp = -1;
		public int holster = -1;
	}
	
	//?? Holds AI decision making values ??\\
	public List<DecisionMatrix> decisionMatrix;
	//Contains player1 and player2 tweakable variables
	public AIVariables[] aiVariables;

	//Holds a reference to the main players controller
	public PlayerController playerController;
	/// <summary>
	/// Supplies holes, safeSpots and the debugCheck switch.
	/// </summary>
	public AIControllerPrime aiControllerPrime;
	/// <summary>
	/// Seconds from firing to detonation. ShootTarget or AimTarget sets it, and Shoot reads it
	/// after adding jitter.
	/// </summary>
	private float timeToDetonate;
	/// <summary>
	/// Index of the lowest-cost entry found by DecisionSetup. CalculateDecision boosts that entry's
	/// weight.
	/// </summary>
	private int correctChoice = -1;
	private bool shooting;

	//?? The layer masks, mapCheck that is a layer mask which allows us to check for IsFalling coming from the trigger check on hole.cs
	//?? lineOfSightCheck is used by the Raycasts for line of sight in AIController.cs to see whether there is a couch or potted plant in between both players
	//?? holeLayer is used in EntireGameCheck() in AIControllerPrime.cs to check whether or not the players have landed in a hole or not  
	public LayerMask lineOfSightCheck;
	public LayerMask holeLayer;
	public LayerMask mapCheck;

	/// <summary>
	/// While true, Update turns the turret by rotateSpeed degrees per second in the sign of
	/// direction (±1 from AngleDir). ShootTarget sets it and ShootBegin clears it.
	/// </summary>
	private bool rotating;
	/// <summary>
	/// Lowest cost seen this turn. ShootTarget resets it to this high value before scoring.
	/// </summary>
	private float targetScore = 90000000;
	private int direction;
	/// <summary>
	/// World y of the cannon tip at setup, written into aim points so they sit at muzzle height.
	/// </summary>
	private float heightCorrectFactor;
	/// <summary>
	/// Vertical gap between cannon tip and turret, added to the turret position to raise raycast
	/// origins to muzzle height.
	/// </summary>
	private float heightCorrect;
	/// <summary>
	/// Angle of the current turn, which drives the rotation sound volume in Update.
	/// </summary>
	public float rotationAngle;

	[Tooltip("Rotation speed  The less the quicker")]
	public int rotateSpeed = 250;

	[Tooltip("Angle of Error in degrees")]
	public int angleError = 5;

	[Tooltip("Angle to target")]
	public float angleBetween = 90;

	/// <summary>
	/// TurnBegin and ShootBegin read this field. ShootTarget declares a local of the same name for
	/// the turning time.
	/// </summary>
	[Tooltip("Time within it has to wait before it shoots")]
	public float delayToShoot = 1;

	[Tooltip("Time error gap in seconds")]
	public float timeError = 0.5f;

	/// <summary>
	/// Set when a power-up is equipped, so that ShootBegin waits at least 0.6 seconds before
	/// firing.
	/// </summary>
	private bool delay;
	/// <summary>
	/// Update does nothing until SetupAI sets this.
	/// </summary>
	private bool gameBegin;
	
	/// <summary>
	/// Reads the tip and turret positions as they are at call time, so later height changes aren't
	/// seen.
	/// </summary>
	public void SetupAI(){
		//Setting up the AI specific variables for proper height correction 
		heightCorrectFactor = playerController.cannonTip.position.y;
		//Variable which holds the correction factor for the targetting, which is used to fire the object correctly 
		heightCorrect = Mathf.Abs (playerController.cannonTip.position.y - playerController.turret.transform.position.y); 
		// Creates the list that ShootTarget clears and DecisionSetup fills.
		decisionMatrix = new List<DecisionMatrix>();
		gameBegin = true;
	}

	void Update(){
		if(!gameBegin){
			return;
		}
		// Once the match is won or this player is dead, every frame stops the looping rotation
		// sound, resets its volume and starts no turn.
		if(playerController.gamePrime.gameWon || playerController.dead){
			playerController.audio.Stop();
			playerController.audio.volume = 1;
			return;
		}
		if(rotating){ // checks whether the AI is spinning, which then lerps the audio volume accordingly
			// The turret turns by elapsed time, not toward a stored heading, until ShootBegin
			// clears rotating. Any random delay added in ShootTarget therefore becomes extra or
			// missing turn: 0.1 s more at 250 degrees per second is 25 degrees further.
			playerController.turret.transform.Rotate((Vector3.up * Time.deltaTime * rotateSpeed * direction));
			// The counter gains the turn angle each frame and is pulled back toward 0, so larger
			// turns sound louder. Volume is the counter over volumeModifier, clamped to 0..1.
			playerController.volumeCounter += Mathf.Abs(rotationAngle);
			playerController.volumeCounter = Mathf.Lerp(playerController.volumeCounter, 0, 10 * Time.deltaTime);
			playerController.audio.volume = Mathf.Clamp01(playerController.volumeCounter / playerController.volumeModifier);
		}
		// Outside real-time play no turn starts here; TurnBegin schedules ShootTarget instead.
		if(!GameLobby.realTime){
			return;
		}
		// Waits until this player's previous ball is gone.
		if(playerController.myCurrentCannonBall){
			return;
		}
		// Stays true until Shoot runs or no pick is found, so no new turn starts while one is aiming.
		if(shooting){
			return;
		}
		shooting = true;
		StartCoroutine("ShootTarget");
	}

	/// <summary>
	/// Runs one whole turn: scoring, choice, aim and a delayed fire. It returns with no shot when
	/// nothing can be chosen or the pick has no hole.
	/// </summary>
	public void ShootTarget(){
		// The rotation sound loops until ShootBegin or the failure branch stops it.
		playerController.audio.clip = playerController.soundEffects.rotation;
		playerController.audio.loop = true;
		playerController.audio.Play();
		int maxScore = -1;
		// Resetting the cost tracker and the list each turn keeps correctChoice pointing into this
		// turn's entries.
		targetScore = 90000000;
		decisionMatrix.Clear();
		// Scores players 0 to 3. DecisionSetup skips inactive or dead players, and for the plain
		// shot it also adds one entry per filled holster.
		for(int i = 0; i < 4; i++){
			DecisionSetup(i, 0, -1);
		}
		// Returns the index of the weighted pick, or -1 if the list is empty.
		maxScore = CalculateDecision();
		// A hole index of -1 means no usable hole was found for the pick, so the turn is abandoned,
		// the audio reset and shooting cleared so real-time play tries again.
		if(maxScore == -1 || decisionMatrix[maxScore].hole == -1){
			playerController.audio.Stop();
			playerController.audio.volume = 1;
			shooting = false;
			if(aiControllerPrime.debugCheck){
				Debug.Log ("FAIL");
			}
			return;
		}else{
			if(aiControllerPrime.debugCheck){
				Debug.Log ("Target: "+maxScore+" - Line of Sight: "+decisionMatrix[maxScore].lineOfSight+" - Hole: "+decisionMatrix[maxScore].hole);
			}
		}
		Vector3 aimTarget = Vector3.zero;
		Vector3 direction1 = Vector3.zero;
		// difference holds the chosen target's turret position and target holds this cannon's tip.
		Vector3 difference = GameLobby.players[decisionMatrix[maxScore].playerID].controller.turret.transform.position;
		Vector3 target = playerController.cannonTip.position;
		switch(decisionMatrix[maxScore].powerUp){
		// Plain shot: aims 5 units past the target on the side away from its nearest hole, so the
		// hit pushes it toward the hole. Example: hole at (10,0,0) and target at the origin give
		// direction (1,0,0) and aim point (-5, heightCorrectFactor, 0).
		case 0:
			direction1 = aiControllerPrime.holes[decisionMatrix[maxScore].hole].transform.position - difference;
			direction1.y = 0;
			aimTarget = direction1.normalized * -5.0f + difference;
			aimTarget.y = heightCorrectFactor;
			aimTarget = AimTarget(aimTarget, maxScore);
			break;
		// Aims straight at the hole nearest the target.
		case 1:
			aimTarget = aiControllerPrime.holes[decisionMatrix[maxScore].hole].transform.position;
			aimTarget.y = heightCorrectFactor;
			aimTarget = AimTarget(aimTarget, maxScore);
			break;
		// Uses the same push point as the plain shot but skips the bounce search, so travel time
		// is the straight distance over ballSpeed.
		case 2:
			direction1 = aiControllerPrime.holes[decisionMatrix[maxScore].hole].transform.position - difference;
			direction1.y = 0;
			aimTarget = direction1.normalized * -5.0f + difference;	
			aimTarget.y = heightCorrectFactor;
			timeToDetonate = (aimTarget - target).magnitude / playerController.ballSpeed;
			break;
		// Aimed at itself it targets the chosen safe spot; aimed at another player it uses the
		// push point.
		case 4:
			if(decisionMatrix[maxScore].playerID == playerController.playerID){
				aimTarget = aiControllerPrime.safeSpots[decisionMatrix[maxScore].hole].transform.position;
				aimTarget.y = heightCorrectFactor;
				aimTarget = AimTarget(aimTarget, maxScore);
			}else{
				direction1 = aiControllerPrime.holes[decisionMatrix[maxScore].hole].transform.position - difference;
				direction1.y = 0;
				aimTarget = direction1.normalized * -5.0f + difference;	
				aimTarget.y = heightCorrectFactor;
				aimTarget = AimTarget(aimTarget, maxScore);
			}
			break;
		case 6:
			// Aimed at itself, difference is this cannon's own turret, so the search starts
			// pointing away from its nearest hole. Both branches add 10 seconds to the travel time
			// before detonation.
			if(decisionMatrix[maxScore].playerID == playerController.playerID){
				direction1 = aiControllerPrime.holes[decisionMatrix[maxScore].hole].transform.position - difference;
				direction1.y = 0;
				// The line from the AI opposite the hole direction is searched for a wall hit that
				// is far enough and clear of holes.
				aimTarget = FindSafeWall(direction1.normalized * -10.0f);
				timeToDetonate = (aimTarget - target).magnitude / playerController.ballSpeed + 10;
			}else{
				// Aimed at another player, the shot goes straight at that player's turret.
				aimTarget = difference;
				aimTarget.y = heightCorrectFactor;
				timeToDetonate = (aimTarget - target).magnitude / playerController.ballSpeed + 10;
			}
			break;
		// The push point is mirrored through the cannon tip, so the ball leaves the opposite way.
		// With the tip at (0,y,0) and the push point at (8,y,3), the aim is (-8,y,-3).
		case 8:
			direction1 = aiControllerPrime.holes[decisionMatrix[maxScore].hole].transform.position - difference;
			direction1.y = 0;
			aimTarget = direction1.normalized * -5.0f + difference;	
			direction1 = aimTarget - target;
			aimTarget = direction1 * -1 + target;
			aimTarget.y = heightCorrectFactor;
			timeToDetonate = (aimTarget - target).magnitude / playerController.ballSpeed + 10;
			break;
		}
		// direction is the turn sign for Update, and angleBetween is the unsigned angle in degrees
		// to the aim point.
		Vector3 aimDirection = (aimTarget - playerController.turret.transform.position);
		direction = AngleDir(playerController.turret.transform.forward, aimDirection, Vector3.up);
		angleBetween = Vector3.Angle(playerController.turret.transform.forward, aimDirection);
		// Random timing error within ±timeError, scaled by (1 - aiDifficulty/(maxLevelAI+1))
		// squared. At difficulty 2 of 4 the scale is 0.6² = 0.36, so timeError 0.5 gives up to
		// ±0.18 s.
		float delayAddition = Random.Range((-1 * timeError), timeError) * (1-(playerController.aiDifficulty/(GameLobby.maxLevelAI + 1.0f))) * (1-(playerController.aiDifficulty/(GameLobby.maxLevelAI + 1.0f)));
		// Turn time is the angle over the turn rate plus the error, clamped to 0..10 s. For
		// example, 90 degrees at 250 gives 0.36 s.
		float delayToShoot = Mathf.Clamp((angleBetween / rotateSpeed) + delayAddition, 0.0f,10.0f);
		rotationAngle = angleBetween;
		rotating = true;
		// Power-up shots equip their holster slot now and flag ShootBegin to wait.
		if(decisionMatrix[maxScore].powerUp != 0){
			playerController.hudController.EquipFromHolster(decisionMatrix[maxScore].holster);
			delay = true;
		}
		Invoke("ShootBegin", delayToShoot); //shooting after a delay had passed
	}

	//functionality made for detecting when a directed shot would have been blocked by a wall and changing
	//its target to a safe location
	//takes the line that should be examined and if not safe, pesters it to go a bit
	//further until a safe spot is found
	public Vector3 FindSafeWall(Vector3 aimLine){
		Vector3 shieldAimLine = aimLine;
		RaycastHit[] wallCheckEnd;
		float targetDistance;
		float currentSearchRadius;
		Vector3 aimTarget;
		for(int i = 0; i <= 360 / 5; i++){
			wallCheckEnd = Physics.RaycastAll(playerController.turret.transform.position + (heightCorrect * Vector3.up),shieldAimLine,1000f,lineOfSightCheck.value);
			// Reset for each direction; with no Map hit, aimTarget stays Vector3.zero and is
			// tested like any other point.
			targetDistance = 900000;
			aimTarget = Vector3.zero;
			foreach(RaycastHit hit in wallCheckEnd){
				if(hit.collider.CompareTag("Map")){
					currentSearchRadius = (hit.point - playerController.turret.transform.position).sqrMagnitude;
					if(currentSearchRadius < targetDistance){
						targetDistance = currentSearchRadius;
						aimTarget = hit.point;
					}
				}
			}
			if(((aimTarget - playerController.cannonTip.position).sqrMagnitude > 625f) && !Physics.Linecast(playerController.cannonTip.position, aimTarget, holeLayer.value)){
				return aimTarget;
			}else{
				Quaternion rot = Quaternion.AngleAxis(5, playerController.turret.transform.up);
				shieldAimLine = rot * shieldAimLine;
			}
		}
		return Vector3.zero;
	}

	/*
	 * The idea here is to grab the line of sight information from the player and aim
	 * so that the other player has line of sight as well when the cannon ball bounces
	 * around
	 */
	public Vector3 AimTarget(Vector3 aimTarget, int targetID){
		//if requested target is behind cover and needs aiming around
		if(!decisionMatrix[targetID].lineOfSight){
			//calculate the offset in each axis from aiPlayer to target players
			float offsetX = GameLobby.players[decisionMatrix[targetID].playerID].controller.turret.transform.position.x - playerController.turret.transform.position.x;
			// offsetY holds the z difference; the search works in the horizontal plane.
			float offsetY = GameLobby.players[decisionMatrix[targetID].playerID].controller.turret.transform.position.z - playerController.turret.transform.position.z;
			if(aiControllerPrime.debugCheck){
				Debug.Log("xDifference: " + offsetX + ", yDifference: " + offsetY);
			}
			Vector3 firstPass; //direction vector
			float halfOffset; //half of the larger offset
			// The first probe runs along the axis with the smaller offset, and half the larger
			// offset is later added along the other axis. Example: offsets x = 12 and z = 4 probe
			// Vector3.forward and then add 6 units of x.
			if(Mathf.Abs(offsetX) > Mathf.Abs(offsetY)){ //back and forth
				halfOffset = offsetX / 2;
				firstPass = Vector3.forward;
			}else{ //left and right
				halfOffset = offsetY / 2;
				firstPass = Vector3.right;
			}
			RaycastHit[] wallCheckEnd = Physics.RaycastAll(playerController.turret.transform.position + (heightCorrect * Vector3.up), firstPass, 1000f,lineOfSightCheck.value);
			Vector3 wallHit = Vector3.zero;
			// Vector3.up stays as the normal if no Map collider is hit.
			Vector3 shotNormal = Vector3.up;
			float wallDistance = 900000;
			foreach(RaycastHit hit in wallCheckEnd){
				if(hit.collider.CompareTag("Map")){
					float searchDist = (hit.point - playerController.turret.transform.position).sqrMagnitude;
					if(searchDist < wallDistance){
						wallHit = hit.point;
						shotNormal = -1.0f * hit.normal;
						wallDistance = searchDist;
					}
				}
			}
			if(firstPass == Vector3.forward){
				firstPass = Vector3.right * halfOffset;
			}else{
				firstPass = Vector3.forward * halfOffset;
			}
			// swerveTarget is the first guess at a bounce point, and wallToPlayer is the wanted
			// direction after the bounce.
			Vector3 swerveTarget = wallHit + firstPass;
			swerveTarget.y = heightCorrectFactor;
			Vector3 wallToPlayer = aimTarget - swerveTarget;
			wallToPlayer.y = 0;
			Vector3 shootPaf = swerveTarget - playerController.turret.transform.position;
			shootPaf.y = 0;
			if(aiControllerPrime.debugCheck){
				Debug.DrawRay(swerveTarget, wallToPlayer, Color.white, 5.0f);
			}
			if(aiControllerPrime.debugCheck){
				Debug.DrawRay(wallHit,wallToPlayer,Color.white,5f);	
			}
			// The real wall point is where the shot toward swerveTarget first meets the map.
			wallCheckEnd = Physics.RaycastAll(playerController.turret.transform.position + (heightCorrect * Vector3.up),shootPaf,1000f,lineOfSightCheck.value);
			wallDistance = 900000;
			foreach(RaycastHit hit in wallCheckEnd){
				if(hit.collider.CompareTag("Map")){
					float searchDist = (hit.point - playerController.turret.transform.position).sqrMagnitude;
					if(searchDist < wallDistance){
						wallHit = hit.point;
						shotNormal = -1.0f * hit.normal;
						wallDistance = searchDist;
					}
				}
			}
			// lastRotation holds the last unguided correction and firstRotation the previous turn
			// sign. loopRush counts steps since the start or the last 90-degree reset, and
			// MoAinDeEsFuR counts all steps.
			bool lineOfSightBounce = false;
			float lastRotation = 360.0f;
			float firstRotation = 0;
			int loopRush = 0;
			int MoAinDeEsFuR = 0;
			bool guideImpact = false;
			while(!lineOfSightBounce){
				float rotationAngle;
				// Reflect gives the same result for a normal and its negation, so the two normal
				// signs stored in this method bounce alike.
				Vector3 lastDirection = Vector3.Reflect(shootPaf,shotNormal);
				lastDirection.y = 0;
				float angle = Vector3.Angle(lastDirection,wallToPlayer);
				if(aiControllerPrime.debugCheck){
					Debug.DrawRay(wallHit,lastDirection,Color.blue,5f);
				}
				float dir = AngleDir(wallToPlayer,lastDirection,Vector3.up);
				// Unguided, each step turns by twice the miss angle until the miss side flips.
				// Then it turns by the stored lastRotation and switches to guided mode, which
				// turns by half of lastRotation on a flip and by the miss angle otherwise.
				if(!guideImpact){
					if(Mathf.Sign(dir) != Mathf.Sign(firstRotation) && firstRotation != 0){
						rotationAngle = lastRotation;
						guideImpact = true;
					}else{
						rotationAngle = angle * 2;
						lastRotation = angle;
					}
				}else{
					// Once loopRush reaches 20, the search is turned 90 degrees and restarts
					// unguided.
					if(loopRush < 20){
						if(Mathf.Sign(dir) != Mathf.Sign(firstRotation)){
							rotationAngle = lastRotation/2;
						}else{
							rotationAngle = angle;
						}
					}else{
						guideImpact = false;
						rotationAngle = 90;
						loopRush = 0;
					}
				}
				// Tolerance in degrees: 4 at difficulty 0 and 2 at maxLevelAI.
				if(angle < 2 * (2 - playerController.aiDifficulty/GameLobby.maxLevelAI)){
					Ray checkLineBounce = new Ray(playerController.turret.transform.position + (heightCorrect * Vector3.up), wallHit - playerController.turret.transform.position);
					Vector3 wallEntrance = checkLineBounce.GetPoint(2f);
					// If either leg is blocked, the candidate is dropped with a 90-degree turn and
					// a fresh unguided search.
					if(Physics.Linecast(wallEntrance,wallHit,lineOfSightCheck.value) || Physics.Linecast(wallHit,aimTarget,lineOfSightCheck.value)){
						guideImpact = false;
						rotationAngle = 90;
						loopRush = 0;
					}else{
						if(aiControllerPrime.debugCheck){
							Debug.DrawRay(playerController.turret.transform.position + (heightCorrect * Vector3.up), shootPaf, Color.cyan, 5f);
						}
						if(aiControllerPrime.debugCheck){
							Debug.DrawRay(wallHit,wallToPlayer,Color.red,5f);
						}
						lineOfSightBounce = true;
						// Travel time covers both legs, cannon tip to wall plus wall to target,
						// over ballSpeed.
						timeToDetonate = ((wallHit - playerController.cannonTip.position).magnitude + (aimTarget - wallHit).magnitude) / playerController.ballSpeed;
						aimTarget = wallHit;
						break;
					}
				}
				// The turn's sign follows AngleDir for the bounce relative to the wanted
				// direction.
				Quaternion rot = Quaternion.AngleAxis(dir * rotationAngle, playerController.turret.transform.up);
				firstRotation = dir;
				shootPaf = rot * shootPaf;
				shootPaf.y = 0;
				wallCheckEnd = Physics.RaycastAll(playerController.turret.transform.position + (heightCorrect * Vector3.up), shootPaf, 1000f,lineOfSightCheck.value);
				wallDistance = 900000;
				foreach(RaycastHit hit in wallCheckEnd){
					if(hit.collider.CompareTag("Map")){
						float searchDist = (hit.point - playerController.turret.transform.position).sqrMagnitude;
						if(searchDist < wallDistance){
							wallHit = hit.point;
							shotNormal = hit.normal;
							wallDistance = searchDist;
						}
					}
				}
				// Both vectors are rebuilt from the new wall point. If no Map collider was hit,
				// the previous point and normal remain.
				shootPaf = wallHit - playerController.turret.transform.position;
				shootPaf.y = 0;
				wallToPlayer = aimTarget - wallHit;
				wallToPlayer.y = 0;
				if(aiControllerPrime.debugCheck){
					Debug.DrawRay(playerController.turret.transform.position + (heightCorrect * Vector3.up),shootPaf,Color.magenta,5f);
				}
				if(aiControllerPrime.debugCheck){
					Debug.DrawRay(wallHit,wallToPlayer,Color.green,5f);
				}
				// After 501 steps the search gives up and marks the target as in sight, so the
				// code after the loop aims straight at it.
				if(MoAinDeEsFuR > 500){
					if(aiControllerPrime.debugCheck){
						Debug.Log("AW SHIT, IT'S ALL GONE WRONG");
					}
					decisionMatrix[targetID].lineOfSight = true;
					break;
				}
				loopRush++;
				MoAinDeEsFuR++;
			}
		}
		// This covers a target in sight and a failed search. A successful bounce keeps lineOfSight
		// false, so its two-leg time stands.
		if(decisionMatrix[targetID].lineOfSight){
			timeToDetonate = (aimTarget - playerController.cannonTip.position).magnitude / playerController.ballSpeed;
		}
		return aimTarget;
	}

	//Returns which way to turn (1 right, -1 left, 0 none) to face the target direction
	int AngleDir(Vector3 forward, Vector3 targetDir, Vector3 up){
		// The sign of the cross product's up component gives the side; exactly 0 means parallel or
		// opposite.
		Vector3 perp = Vector3.Cross(forward, targetDir);
		float dir = Vector3.Dot(perp, up);
		if(dir > 0f){
			return 1;
		} else if(dir < 0){
			return -1;
		} else{
			return 0;
		}
	}

	/// <summary>
	/// Roulette-wheel pick in three passes. Pass 0 sums scores, boosting the lowest-cost entry;
	/// pass 1 builds running cumulative fractions; pass 2 returns the first entry whose fraction
	/// exceeds a random value. Example: scores 2, 1, 1 give 0.5, 0.75, 1, and a draw of 0.6 picks
	/// index 1. An empty list returns -1.
	/// </summary>
	public int CalculateDecision(){
		float comparisonChance;
		float totalScore = 0;
		// lastPoint ends up as the first scored index, where the running sum starts.
		int firstPoint = -1;
		int lastPoint = -1;
		for(int i = 0; i < 3; i++){
			
			comparisonChance = Random.value;
			for(int j = 0; j < decisionMatrix.Count; j++){
				if(i == 0){
					if(decisionMatrix[j].score != -1){
						if(lastPoint == -1)
							lastPoint = j;
						if(correctChoice == j){
							// Scales the cheapest entry's weight by 1 + aiDifficulty, so at
							// difficulty 2 a score of 1 counts as 3.
							decisionMatrix[j].score *= (1 + playerController.aiDifficulty);
						}
						totalScore += decisionMatrix[j].score;
					}
				}
				if(i == 1){
					if(decisionMatrix[j].score == -1){
						// Unscored entries get no share and carry the previous total, so the draw
						// never stops on them.
						if(j == 0){
							decisionMatrix[j].cumulativeScore = 0;
						}else{
							decisionMatrix[j].cumulativeScore = decisionMatrix[j-1].cumulativeScore;
						}
						decisionMatrix[j].scorePercent = 0;
					}else{
						decisionMatrix[j].scorePercent = decisionMatrix[j].score / totalScore;
						if(j == lastPoint){
							decisionMatrix[j].cumulativeScore = decisionMatrix[j].scorePercent;
						}else{
							// The last scored entry is set to exactly 1, so rounding in the
							// running sum can't leave a high draw unmatched.
							bool rodOfDemonRighteousness = false;
							for(int k = j+1; k < decisionMatrix.Count; k++){
								if(decisionMatrix[k].score != -1)
									rodOfDemonRighteousness = true;
							}
							if(rodOfDemonRighteousness){
								decisionMatrix[j].cumulativeScore = (decisionMatrix[j-1].cumulativeScore) + (decisionMatrix[j].scorePercent);
							}else{
								decisionMatrix[j].cumulativeScore = 1;
							}
						}
					}
				}
				if(i == 2){
					if(comparisonChance < decisionMatrix[j].cumulativeScore){
						firstPoint = j;
						return firstPoint;
					}
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Adds at most one entry for this target and power-up, costed from distances, holes and sight
	/// lines; score is 1000 over cost. No entry is added for inactive or dead players, unusable
	/// target/power-up pairs, or failed hole or sight tests. The plain shot first recurses once per
	/// filled holster slot, so a player's power-up entries precede its plain entry.
	/// </summary>
	public void DecisionSetup(int playerID, int powerUp, int holster){
		if(!GameLobby.players[playerID].active || GameLobby.players[playerID].dead)
			return;
		float currentScore = 0;
		DecisionMatrix newMatrix = new DecisionMatrix();
		newMatrix.score = -1;
		newMatrix.playerID = playerID;
		newMatrix.powerUp = powerUp;
		newMatrix.holster = holster;
		if(powerUp == 0){
			for(int i = 0; i < 3; i++){
				if(playerController.hudController.holsters[i].powerUp != 0){
					DecisionSetup(playerID, playerController.hudController.holsters[i].powerUp, i);
				}
			}
		}
		Vector3 difference;
		//distance of hole to player
		float dist = 1000000000000;
		//Hole Target
		Vector3 holeNormal = Vector3.zero;
		Vector3 pointPosition = Vector3.zero;
		Vector3 differenceNormal = Vector3.zero;
		Vector3 target = playerController.turret.transform.position; //declared here so not slowed down by repetition from each case
		Vector3 distanceCalc = Vector3.zero;
		switch(powerUp){
		// Plain shot at other players only. Cost starts at distanceToPlayer times the squared
		// horizontal distance; 20 units away with weight 1 adds 400.
		case 0:
			if(playerID == playerController.playerID)
				return;
			difference = GameLobby.players[playerID].controller.turret.transform.position;
			differenceNormal = difference - target;
			differenceNormal.y = 0;
			currentScore += (aiVariables[powerUp].distanceToPlayer * Vector3.SqrMagnitude(differenceNormal));
			for(int i = 0; i < aiControllerPrime.holes.Length; i++){
				float distance = Vector3.SqrMagnitude(difference - aiControllerPrime.holes[i].transform.position);
				if(distance < dist){
					dist = distance;
					newMatrix.hole = i;
				}
			}
			holeNormal = (aiControllerPrime.holes[newMatrix.hole].transform.position - difference).normalized;
			holeNormal.y = 0;
			pointPosition = holeNormal * -5.0f + difference;
			if(aiControllerPrime.debugCheck){
				Debug.DrawRay(playerController.cannonTip.position, pointPosition - playerController.cannonTip.position, Color.yellow, 10f);
			}
			// Sight runs from the player's own transform to the push point. When it's blocked, the
			// penalty shrinks as difficulty rises, and AimTarget later searches for a bounce.
			if(Physics.Linecast(playerController.thisTransform.position, pointPosition ,lineOfSightCheck.value)){
				newMatrix.lineOfSight = false;
				currentScore += (aiVariables[powerUp].lineOfSight * (1 - (playerController.aiDifficulty/GameLobby.maxLevelAI)));
			}else{
				newMatrix.lineOfSight = true;
			}
			// The point 5 units on the hole side is tested against the hole, and a blocked path
			// multiplies the hole cost by lineOfSightHole. With squared hole distance 16 and
			// default weights, that term is 48 clear or 240 blocked.
			pointPosition = holeNormal * 5.0f + difference;
			if(!Physics.Linecast(pointPosition, aiControllerPrime.holes[newMatrix.hole].transform.position,lineOfSightCheck.value)){
				currentScore += dist * aiVariables[powerUp].distanceToHole;
			}else{
				currentScore += dist * aiVariables[powerUp].distanceToHole * aiVariables[powerUp].lineOfSightHole;
			}
			break;
		// Shot at the hole nearest the target. The probe runs from this turret along the
		// target-to-hole direction for the target-to-hole distance, and a holeLayer test picks
		// which cost term is used.
		case 1:
			if(playerID == playerController.playerID)
				return;
			difference = GameLobby.players[playerID].controller.turret.transform.position;
			Vector3 holeDirection = Vector3.zero;
			for(int i = 0; i < aiControllerPrime.holes.Length; i++){
				distanceCalc = aiControllerPrime.holes[i].transform.position - difference;
				float distance = distanceCalc.sqrMagnitude;
				if(distance < dist){
					dist = distance;
					newMatrix.hole = i;
					holeDirection = distanceCalc;
				}
			}
			Ray ray = new Ray(target, holeDirection);
			Vector3 holeDist = ray.GetPoint (Mathf.Sqrt (dist));
			if(!Physics.Linecast(target,holeDist,holeLayer.value)){
				currentScore += (aiVariables[powerUp].distanceToHole * Mathf.Abs(dist - 1000));
			}else{
				currentScore += (aiVariables[powerUp].distanceToPlayer);
			}
			// Sight to the hole is judged from the cannon tip to the hole raised by
			// heightCorrectFactor.
			pointPosition = aiControllerPrime.holes[newMatrix.hole].transform.position + heightCorrectFactor * Vector3.up;
			if(Physics.Linecast(playerController.cannonTip.position, pointPosition,lineOfSightCheck.value)){
				newMatrix.lineOfSight = false;
				currentScore += (aiVariables[powerUp].lineOfSight * (1-(playerController.aiDifficulty/(float)GameLobby.maxLevelAI)));
			}else{
				newMatrix.lineOfSight = true;
			}
			break;
		// Push shot with no bounce, so only holes whose push point is visible from the cannon tip
		// count. A later hole replaces the pick only if its angle at the target, between hole and
		// this turret, is larger and half its squared distance is below the best. At 180 degrees
		// the hole is straight opposite this turret and the angle cost vanishes.
		case 2:
			if(playerID == playerController.playerID)
				return;
			difference = GameLobby.players[playerID].controller.turret.transform.position;
			differenceNormal = difference - target;
			differenceNormal.y = 0;
			currentScore += (aiVariables[powerUp].distanceToPlayer * Vector3.SqrMagnitude(differenceNormal));
			float angleTotal = 0;
			newMatrix.hole = -1;
			for(int i = 0; i < aiControllerPrime.holes.Length; i++){
				holeNormal = (aiControllerPrime.holes[i].transform.position - difference).normalized;
				holeNormal.y = 0;
				pointPosition = holeNormal * -5.0f + difference;
				float distance = Vector3.SqrMagnitude(difference - aiControllerPrime.holes[i].transform.position);
				float angle = Vector3.Angle(aiControllerPrime.holes[i].transform.position - difference, target - difference);
				if(((distance * 0.5f) < dist) && angle > angleTotal && !Physics.Linecast(playerController.cannonTip.position, pointPosition, lineOfSightCheck.value)){
					dist = distance;
					newMatrix.hole = i;
					angleTotal = angle;
				}
			}
			if(newMatrix.hole != -1){
				currentScore += (aiVariables[powerUp].lineOfSight * (180 - angleTotal));
				newMatrix.lineOfSight = true;
			}else{
				return;
			}
			break;
		case 4:
			difference = GameLobby.players[playerID].controller.turret.transform.position;
			// Aimed at itself: the cost doubles the weighted squared distance to its nearest hole,
			// then a safe spot is chosen.
			if(playerID == playerController.playerID){
				for(int i = 0; i < aiControllerPrime.holes.Length; i++){
					distanceCalc = aiControllerPrime.holes[i].transform.position - target;
					float distance = distanceCalc.sqrMagnitude;
					if(distance < dist){
						dist = distance;
						newMatrix.hole = i;
					}
				}
				currentScore += aiVariables[powerUp].distanceToHole * dist * 2;
				float distanceShield = 9999999;
				//finds the safe spot, favors a safe spot that is reachable via line of sight
				float score = 0;
				// Only spots with something under them in lineOfSightCheck count. A Map floor adds
				// 10000, and a clear view from the cannon tip adds 1000 × (maxLevelAI −
				// aiDifficulty). The highest total wins, and ties keep the earlier spot.
				for(int i = 0; i < aiControllerPrime.safeSpots.Length; i++){
					float iScore = 1;
					RaycastHit downRay;
					bool canSee;
					if(Physics.Raycast(aiControllerPrime.safeSpots[i].transform.position,Vector3.down, out downRay, 1000.0f, lineOfSightCheck.value)){
						if(downRay.collider.CompareTag("Map")){
							iScore += 10000;
						}
						if(!Physics.Linecast(playerController.cannonTip.position,aiControllerPrime.safeSpots[i].transform.position, mapCheck.value)){
							iScore += (1000 * (GameLobby.maxLevelAI - playerController.aiDifficulty));
							canSee = true;
						}else{
							canSee = false;
						}
						if(iScore > score){
							score = iScore;
							newMatrix.hole = i;
							newMatrix.lineOfSight = canSee;
						}
					}
				}
				// A nearer safe spot adds more cost through the inverse squared distance; the
				// total is then divided by the player count.
				distanceShield = (target - aiControllerPrime.safeSpots[newMatrix.hole].transform.position).sqrMagnitude;
				currentScore += aiVariables[powerUp].distanceToPlayer * (1 / distanceShield);
				currentScore /= playerController.gamePrime.PlayerCount();
			}else{
				// Aimed at another player: cost adds this turret's squared distance to its nearest
				// hole and the target's distance to its own nearest hole. The target's hole is the
				// one stored, and the total is scaled by player count over 4.
				for(int i = 0; i < aiControllerPrime.holes.Length; i++){
					distanceCalc = aiControllerPrime.holes[i].transform.position - target;
					float distance = distanceCalc.sqrMagnitude;
					if(distance < dist){
						dist = distance;
						newMatrix.hole = i;
					}
				}
				currentScore += (aiVariables[powerUp].distanceToHole * dist);
				dist = 1000000000;
				for(int i = 0; i < aiControllerPrime.holes.Length; i++){
					float distance = Vector3.SqrMagnitude(difference - aiControllerPrime.holes[i].transform.position);
					if(distance < dist){
						dist = distance;
						newMatrix.hole = i;
					}
				}
				currentScore += aiVariables[powerUp].distanceToHole * dist;	
				holeNormal = (aiControllerPrime.holes[newMatrix.hole].transform.position - difference).normalized;
				holeNormal.y = 0;
				pointPosition = holeNormal * -5.0f + difference;
				if(Physics.Linecast(playerController.cannonTip.position, pointPosition,mapCheck.value)){
					newMatrix.lineOfSight = false;
					currentScore += (aiVariables[powerUp].lineOfSight * (1 - (playerController.aiDifficulty/(float)GameLobby.maxLevelAI)));
				}else{
					newMatrix.lineOfSight = true;
				}
				currentScore *= (playerController.gamePrime.PlayerCount() / 4f);
			}
			break;
		case 6:
			// Aimed at itself, the cost is distanceToHole times the squared distance to its
			// nearest hole.
			if(playerID == playerController.playerID){
				for(int i = 0; i < aiControllerPrime.holes.Length; i++){
					distanceCalc = aiControllerPrime.holes[i].transform.position - target;
					float distance = distanceCalc.sqrMagnitude;
					if(distance < dist){
						dist = distance;
						newMatrix.hole = i;
					}
				}
				currentScore += aiVariables[powerUp].distanceToHole * dist;
			}else{
				// Aimed at another player, the entry needs a hole-layer hit on the line to the
				// target, and the horizontal ray's first hit must be the target controller's
				// parent.
				difference = GameLobby.players[playerID].controller.turret.transform.position;
				differenceNormal = difference - target;
				differenceNormal.y = 0;
				difference = GameLobby.players[playerID].controller.turret.transform.position;
				if(Physics.Linecast(playerController.cannonTip.position, difference,holeLayer.value)){
					RaycastHit rayTest;
					if(Physics.Raycast(playerController.cannonTip.position, differenceNormal, out rayTest, 1000.0f, lineOfSightCheck.value)){
						// 1f / distanceToPlayer * d is evaluated as (1 / distanceToPlayer) × d.
						if(rayTest.collider.transform == GameLobby.players[playerID].controller.transform.parent){
							currentScore += (1f / aiVariables[powerUp].distanceToPlayer * Vector3.SqrMagnitude(differenceNormal));
						}else{
							return;
						}
					}
				}else{
					return;
				}
			}
			break;
		// Other players only. The entry is skipped if a hole-layer collider lies on the line to
		// the target, and the ray from this turret must hit the target's controller first. The
		// stored hole nearest the target feeds the mirrored aim in ShootTarget.
		case 8:
			if(playerID == playerController.playerID)
				return;
			difference = GameLobby.players[playerID].controller.turret.transform.position;
			if(Physics.Linecast(playerController.cannonTip.position, difference,holeLayer.value)){
				return;
			}
			differenceNormal = difference - target;
			differenceNormal.y = 0;
			RaycastHit rayHolder;
			if(Physics.Raycast(playerController.turret.transform.position, differenceNormal, out rayHolder, 1000.0f, lineOfSightCheck.value)){
				if(rayHolder.collider.transform == GameLobby.players[playerID].controller.transform){
					currentScore += 1f / aiVariables[powerUp].distanceToPlayer * Vector3.SqrMagnitude(differenceNormal);
					for(int i = 0; i < aiControllerPrime.holes.Length; i++){
						float distance = Vector3.SqrMagnitude(difference - aiControllerPrime.holes[i].transform.position);
						if(distance < dist){
							dist = distance;
							newMatrix.hole = i;
						}
					}
				}else{
					return;
				}
			}else{
				return;
			}
			break;
		default:
			return;
		}
		// Lowers the cost of targeting whoever last hit this player, but never this player itself.
		if(playerID == playerController.lastHit && playerID != playerController.playerID)
			currentScore *= aiVariables[powerUp].lastHitHateFactor;
		// Example: a cost of 448 gives a score of about 2.23.
		newMatrix.score = 1000/currentScore;
		if(aiControllerPrime.debugCheck){
			Debug.Log ("Decision by "+playerController.playerID+" on "+playerID+" using "+powerUp+" is "+currentScore+" translated to: "+newMatrix.score);
		}
		decisionMatrix.Add(newMatrix);
		// The strict comparison keeps the earlier entry when costs tie.
		if(currentScore < targetScore){
			targetScore = currentScore;
			correctChoice = decisionMatrix.Count - 1;
		}
	}

	/// <summary>
	/// Schedules ShootTarget after the delayToShoot field plus up to half a second either way.
	/// </summary>
	public void TurnBegin(){
		if(playerController.gamePrime.gameWon) // showed up sometimes when the ai done killed everyone. It doesnt fire but it can come up with a decision matrix O.o
			return;
		float invoker = delayToShoot + Random.Range(-0.5f, 0.5f);
		Invoke ("ShootTarget", invoker);
	}

	//Non-immediately begin firing
	void ShootBegin(){
		playerController.audio.Stop();
		playerController.audio.volume = 1;
		rotating = false;
		float playerDelay = delayToShoot + Random.Range(-0.5f, 0.5f);
		if(delay && playerDelay < .6f){
			playerDelay = .6f;
			// delay is cleared only when the 0.6 s floor applies.
			delay = false;
		}
		Invoke("Shoot", playerDelay); //ai controls the shot, chosen after a delay
	}

	/// <summary>
	/// Fires, then schedules Detonate after the travel time plus the same difficulty-scaled jitter
	/// as the turn. Clearing shooting lets Update start the next turn once the ball is gone.
	/// </summary>
	void Shoot(){
		playerController.Fire();
		float timeAddition = Random.Range((-1 * timeError), timeError) * (1-(playerController.aiDifficulty/(GameLobby.maxLevelAI + 1.0f))) * (1-(playerController.aiDifficulty/(GameLobby.maxLevelAI + 1.0f)));
		timeToDetonate += timeAddition;
		Invoke("Detonate", timeToDetonate);
		shooting = false;
	}
	
	void Detonate(){
		playerController.DetonateBall();
	}
}
