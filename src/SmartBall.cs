/*
 * A fired cannonball whose behaviour depends on the SmartBallClass entry chosen by SetupBall and
 * keyed by its special string. Awake schedules Decay for timeToLife seconds later, and Decay
 * either detonates or just removes the ball. Detonate, reached from Decay or from hitting a player
 * or puck, runs the type's effect, which is usually ExplosiveDamage plus removal and clearing the
 * owner's myCurrentCannonBall; it then always fires the owner's OpenSmartballEvent. OnDestroy
 * hands the turn back when the game is not real-time.
 */
using UnityEngine;

public class SmartBall : MonoBehaviour
{
    public GameObject bombModel;

    public PlayerController playerController;
    private float startTime;
    public SmartBallClass[] smartBalls;
    public SmartBallClass thisBall;
    public Utility utility;
    public int timeToLife = 6;
    public SmartBallSounds ballSounds;
    public int giantCannonballScale = 1;
    public PhysicMaterial giantCannonballPhysics;
    /// <summary>
    /// Seconds a GiantCannonball survives after its detonation impulse before GiantCannonBallDeath
    /// removes it.
    /// </summary>
    public float giantCannonBallLastDitchLife = 1.0f;
    public float teleportScale = 4.5f;
    public GameObject specialModel;
    public GameObject shadowWidget;

    void Awake()
    {
        utility = GetComponent<Utility>();
        // Decay reads thisBall when it fires, so SetupBall has to run within timeToLife seconds of
        // Awake.
        Invoke("Decay", timeToLife);
    }

    //Setup this ball with a given loadout/type
    public void SetupBall(int ballID)
    {
        // Only IDs beyond the last index fall back to entry 0; for example, ID 5 with three
        // entries uses entry 0.
        if (ballID > smartBalls.Length - 1)
            ballID = 0;

        thisBall = smartBalls[ballID];

        // An empty special and any unlisted value behave alike here, only playing the fire sound.
        switch (thisBall.special)
        {
            case "":
                playerController.gamePrime.utility.PlaySoundAtSource("Fire", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                break;
            case "Magnet":
                playerController.gamePrime.utility.PlaySoundAtSource("Fire", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                // Special types hide the default bomb, drop the player's projectile display if one
                // exists, and show the type's projectile prefab as a child so it moves with the
                // ball.
                bombModel.SetActive(false);
                if(playerController.projectileDisplay)
                    Destroy(playerController.projectileDisplay);
                specialModel = (GameObject)Instantiate(thisBall.projectile, transform.position, transform.rotation);
                specialModel.transform.parent = transform;
                break;
            case "Teleport":
                bombModel.SetActive(false);
                gameObject.layer = LayerMask.NameToLayer("OnlyCollideMap");
                playerController.gamePrime.utility.PlaySoundAtSource("Fire", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                if (playerController.projectileDisplay)
                    Destroy(playerController.projectileDisplay);
                specialModel = (GameObject)Instantiate(thisBall.projectile, transform.position, transform.rotation);
                specialModel.transform.parent = transform;
                // Widening the collider to teleportScale, 4.5 by default, makes the ball register
                // contacts farther from its centre.
                transform.GetComponent<SphereCollider>().radius = teleportScale; 
                break;
            case "GiantCannonball":
                // Recorded so that Detonate can scale its impulse by how long the ball has been
                // flying.
                startTime = Time.time;
                playerController.gamePrime.utility.PlaySoundAtSource("Fire", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                shadowWidget.SetActive(false);
                bombModel.SetActive(false);
                if (playerController.projectileDisplay)
                    Destroy(playerController.projectileDisplay);
                specialModel = (GameObject)Instantiate(thisBall.projectile, transform.position, transform.rotation);
                specialModel.transform.parent = transform;
                // Layer 0, a mass of 100, gravity and no constraints turn the ball into a
                // free-rolling physics body.
                gameObject.layer = 0;
                SphereCollider ball = transform.GetComponent<SphereCollider>();
                ball.radius = giantCannonballScale;
                ball.material = giantCannonballPhysics;
                rigidbody.mass = 100.0f;
                rigidbody.useGravity = true;
                rigidbody.constraints = RigidbodyConstraints.None;
                break;
            case "Grappling":
                // Hands the bomb package to the player, then parks the ball at a fixed point and
                // makes it kinematic so physics no longer moves it.
                playerController.Grappling(thisBall.bombPackage);
                playerController.gamePrime.utility.PlaySoundAtSource("Fire", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                transform.position = new Vector3(0, 9000, 0);
                rigidbody.isKinematic = true;
                break;
            case "Hairdryer":
                // The blast runs at the firing position before the ball is moved away;
                // ExplosiveDamage skips floor breaking for this type.
                ExplosiveDamage();
                transform.position = new Vector3(0, 9000, 0);
                rigidbody.isKinematic = true;
                playerController.Hairdryer(thisBall.bombPackage);
                break;
            default:
                playerController.gamePrime.utility.PlaySoundAtSource("Fire", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                break;
        }
    }

    //Open up spaces in the segments -- uses the balls' props and defined package
    public void Detonate()
    {
        // Destroy takes effect at the end of the frame, so the code after it in each case and the
        // OpenSmartballEvent call below still run.
        switch (thisBall.special)
        {
            case "":
                ExplosiveDamage();
                Effects.instance.PlayDetonation(transform.position, playerController.gamePrime.randomAudio[playerController.playerID]);
                playerController.myCurrentCannonBall = null;
                Destroy(gameObject);
                break;
            case "GiantCannonball":
                utility.SpawnEffect("BowlingBall");
                // The impulse grows with speed and flight time: a velocity of 20 along its path,
                // power 2 and 1.5 seconds since SetupBall give an impulse of 60 in the same
                // direction. The ball is not destroyed here, and myCurrentCannonBall stays set.
                rigidbody.AddForce(rigidbody.velocity * thisBall.power * (Time.time - startTime), ForceMode.Impulse);
                Invoke("GiantCannonBallDeath", giantCannonBallLastDitchLife);
                break;
            case "Grappling":
                playerController.Severe();
                playerController.myCurrentCannonBall = null;
                Destroy(gameObject);
                break;
            case "Teleport":
                // Area damage here is handled by gamePrime under the owner's ID before the player
                // is moved to the ball's position.
                playerController.gamePrime.ExplosiveDamage(transform.position, playerController.playerID, 1.5f);
                playerController.SetTeleport(transform.position);
                utility.SpawnEffect("TeleportDetonation");
                playerController.gamePrime.utility.PlaySoundAtSource("Teleport", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                playerController.myCurrentCannonBall = null;
                Destroy(gameObject);
                break;
            case "Magnet":
                ExplosiveDamage();
                // The spawned package is unparented, and its Magnet child gets the owner's ID and
                // game reference before Opened is called; the magnet calls Closed when it
                // explodes.
                GameObject magnet = (GameObject)Instantiate(thisBall.bombPackage, transform.position, Quaternion.identity);
                magnet.transform.parent = null;
                magnet.GetComponentInChildren<Magnet>().playerID = playerController.playerID;
                magnet.GetComponentInChildren<Magnet>().gamePrime = playerController.gamePrime;
                utility.SpawnEffect("MagnetStart");
                playerController.gamePrime.utility.PlaySoundAtSource("MagnetDetonate", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                playerController.gamePrime.Opened();
                playerController.myCurrentCannonBall = null;
                Destroy(gameObject);
                break;
            case "Hairdryer":
                // Cancels the player's scheduled EndHairdryer and runs it at once; this ball is
                // neither destroyed nor cleared from myCurrentCannonBall.
                playerController.CancelInvoke("EndHairdryer");
                playerController.EndHairdryer();
                break;
            default:
                ExplosiveDamage();
                Effects.instance.PlayDetonation(transform.position, playerController.gamePrime.randomAudio[playerController.playerID]);
                playerController.myCurrentCannonBall = null;
                Destroy(gameObject);
                break;
        }

        playerController.OpenSmartballEvent();
    }
    
    //Provide effect to nearby players, attempt to hurt or destroy nearby balls
    public void ExplosiveDamage()
    {
        Vector3 explosionPos = transform.position;

        // Only colliders on explosiveLayer within thisBall.radius are considered, and the ball's
        // own collider is skipped below.
        Collider[] colliders = Physics.OverlapSphere(explosionPos, thisBall.radius, explosiveLayer);
        foreach (Collider collider in colliders)
        {
            if(collider != GetComponent<Collider>())
            {
                if (collider != null)
                {
                    switch (collider.collider.tag)
                    {
                        //Knockback nearby players, damage them, and give them "credit" for the death
                        case "Player":
                        case "AI":
                            // Both points use the target's y, so the knockback is horizontal and
                            // points away from the blast, with thisBall.power as its force.
                            Vector3 dirVector = new Vector3(collider.transform.position.x, collider.transform.position.y, collider.transform.position.z) - new Vector3(transform.position.x, collider.transform.position.y, transform.position.z);
                            PlayerController cp = (PlayerController)collider.GetComponent(typeof(PlayerController));
                            cp.TakeHit(playerController.playerID);
                            collider.rigidbody.AddForce(dirVector.normalized * thisBall.power);
                            break;

                        //Make nearby cannonballs receive a hit
                        case "CannonBall":
                            SmartBall sb = (SmartBall)collider.collider.GetComponent(typeof(SmartBall));
                            // The other ball shows its death effect, clears its own owner's
                            // current ball and is destroyed.
                            sb.ReceiveDamage();
                            break;

                        //Allow powerups to be picked up from the explosion
                        case "PowerUp":
                            // With a power of 1 or less, the blast still hits players and other
                            // balls but skips power-ups, pucks and switches.
                            if (thisBall.power > 1)
                                collider.GetComponent<PowerUp>().PickUp(playerController);
                            break;

                        //Push pucks
                        case "Puck":
                            if (thisBall.power > 1)
                            {
                                Puck puckScript = collider.GetComponent<Puck>();
                                puckScript.lastPlayerPush = playerController.playerID;
                                puckScript.Activate(transform.position);
                            }
                            break;

                        //Hit switches
                        case "Switch":
                            if (thisBall.power > 1)
                            {
                                collider.SendMessage("Activate", transform.position, SendMessageOptions.RequireReceiver);
                                // The AI controller's CheckHoles runs after every switch
                                // activation and every floor break.
                                AIControllerPrime.Instance.CheckHoles();
                            }
                            break;

                        //Break open segments!
                        case "ground":
                            if (thisBall.special == "Teleport" || thisBall.special == "Magnet" || thisBall.special == "Hairdryer")
                                break;

                            if (collider.collider.name == "Break")
                            {
                                BreakFloor floorScript = (BreakFloor)collider.GetComponent(typeof(BreakFloor));
                                RaycastHit hit;
                                // Only the Break segment directly below the blast breaks. A ray
                                // cast straight down up to 100 units on breakLayer must hit this
                                // same collider, so segments that are merely inside the radius
                                // stay intact.
                                Physics.Raycast(explosionPos, -1 * Vector3.up, out hit, 100.0f, breakLayer);
                                if (hit.collider == null)
                                    break;

                                if (hit.collider.Equals(collider))
                                {
                                    floorScript.Break();
                                    AIControllerPrime.Instance.CheckHoles();
                                    playerController.gamePrime.utility.PlaySound("BreakFloor", 0.2f); 
                                }
                            }
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filters for the explosion's overlap test and for the downward floor ray.
    /// </summary>
    public LayerMask explosiveLayer;
    public LayerMask breakLayer;
    
    //OPEN the god darn thing up already!
    public void Decay()
    {
        // Balls whose type does not detonate simply vanish when their time runs out.
        if (thisBall.detonates)
            Detonate();
        else
            Destroy(gameObject);
    }

    public void GiantCannonBallDeath()
    {
        utility.SpawnEffect("BowlingBallDeath");
        Destroy(gameObject);
    }

    public void ReceiveDamage()
    {
        utility.SpawnEffect("BallDeath");
        playerController.myCurrentCannonBall = null;
        Destroy(gameObject);
    }

    //Collision detection
    public void OnCollisionEnter(Collision objectHit)
    {
        //If we hit a player, swap ownership of the ball, apply damage, and detonate (for the moment)
        if (objectHit.collider.CompareTag("Player") || objectHit.collider.CompareTag("Puck"))
        {
            // A giant ball rolls on through players and pucks: it plays the bowling sound unless
            // it hit its own player's object, and only players take a hit.
            if(thisBall.special == "GiantCannonball")
            {
                if(objectHit.collider.gameObject != playerController.gameObject)
                {
                    playerController.gamePrime.utility.PlaySoundAtSource("Bowling", 1.0f, playerController.gamePrime.randomAudio[playerController.playerID]);
                }

                if (objectHit.collider.CompareTag("Player"))
                {
                    objectHit.collider.GetComponent<PlayerController>().TakeHit(playerController.playerID);
                }
            }
            else if(thisBall.special == "Teleport")
            {
                //Do nothing lol
            }
            else
            {
                Detonate();
            }
        }
        //If we hit terrain, make an "impact" sound
        else if (!objectHit.collider.CompareTag("ground"))
        {
            playerController.gamePrime.utility.PlaySoundAtSource("Hit_2", 1f, playerController.gamePrime.randomAudio[playerController.playerID]);
            utility.SpawnEffect("PlayerCollision");
        }

        // Checked separately from the branches above, so a Death hit decays the ball whatever else
        // ran.
        if (objectHit.collider.CompareTag("Death"))
        {
            Decay();
        }        
    }

    public void OnDestroy()
    {
        // Runs on every removal path, so when GameLobby.realTime is off the owner's turn ends
        // however the ball is destroyed.
        if (playerController.turn && !GameLobby.realTime)
            playerController.Turn(false);
    }
}
