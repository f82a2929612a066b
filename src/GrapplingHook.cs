/*
 * Drives a grapple shot from launch to teardown. Each frame the player's projectile display slides
 * from the cannon tip toward this hook, timed by startTime and journeyLength, which are set by
 * other code; on arrival the display snaps to the hook, the spring is tightened and the hook
 * switches to a stopped state. While stopped it watches objectToWatch, and once that object nears
 * targetPosition or slows down, it has the player detonate its ball and destroys itself.
 */
using UnityEngine;

public class GrapplingHook : MonoBehaviour
{
    public float sqrSpeedToDestroy = 10; //Speed to destroy object bc it's probably not attached
    public float sqrRangeToDestroy; // range to destroy bc the missile is probably attached on target or mapped
    public float projectileSpeed = 10; //extend speed
    public Transform objectToWatch;

    public PlayerController playerController;

    public float startTime;
    public float journeyLength;
    public SpringJoint grappleSpring;
    public Vector3 hitNormal;
    public AudioClip impact;

    /// <summary>
    /// Set once on arrival and never cleared, so the arrival block runs a single time.
    /// </summary>
    bool stopped = false;

    /// <summary>
    /// Projectile's ending position
    /// </summary>
    public Vector3 targetPosition;

    /// <summary>
    /// Line Renderer
    /// </summary>
    public LineRenderer lineRenderer;
    private float timer;

    public void Start()
    {
        lineRenderer = gameObject.GetComponent<LineRenderer>();
        lineRenderer.SetVertexCount(2);
        lineRenderer.SetPosition(0, transform.position);
        lineRenderer.SetPosition(1, transform.position);
        timer = Time.time;
    }

    public void Update()
    {
        // Losing the watched object or the display ends the grapple at once, even mid-flight.
        if (objectToWatch == null || playerController.projectileDisplay == null)
        {
            playerController.DetonateBall();
            Destroy(gameObject);
            return;
        }
        
        Debug.DrawRay(transform.position, hitNormal, Color.red, 100f);
        // Example: projectileSpeed 10 and journeyLength 20 give a fraction of 0.5 one second after
        // startTime, which puts the display halfway from the cannon tip to the hook.
        float distCovered = (Time.time - startTime) * projectileSpeed;
        float fracJourney = distCovered / journeyLength;

        if (!stopped)
        {
            if (fracJourney < 1f)
            {
                playerController.projectileDisplay.transform.position = Vector3.Lerp(playerController.cannonTip.position, transform.position, fracJourney);
                lineRenderer.SetPosition(0, playerController.projectileDisplay.transform.position);
            }
            else
            {
                playerController.gamePrime.utility.PlaySound("Plunger", 1f);
                
                //Adjust the rotation of the display so that it lines up well with the game floor.
                float angle = Vector3.Angle(playerController.projectileDisplay.transform.forward, hitNormal);
                // Vector3.Angle is unsigned, so the sign of the cross product's y part picks which
                // way to turn about the vertical axis.
                if (Vector3.Cross(playerController.projectileDisplay.transform.forward, hitNormal).y > 0)
                {
                    playerController.projectileDisplay.transform.Rotate(0 ,angle, 0);
                }
                else
                {
                    playerController.projectileDisplay.transform.Rotate(0, -angle, 0);
                }

                playerController.projectileDisplay.transform.position = transform.position;

                if (grappleSpring)
                {
                    grappleSpring.spring = playerController.grappleForce;
                }

                // When a player is hooked, the anchor hook is moved onto this player, the target
                // becomes the cannon tip, and the display is parented to the anchor spring's
                // connected body so it follows that body.
                if (playerController.hookedPlayer)
                {
                    playerController.anchorHook.transform.position = playerController.transform.position;
                    playerController.anchorHook.transform.rotation = playerController.transform.rotation;
                    targetPosition = playerController.cannonTip.transform.position;
                    playerController.projectileDisplay.transform.parent = playerController.anchorHook.GetComponent<SpringJoint>().connectedBody.transform;
                }
                else
                {
                    targetPosition = transform.position;   
                }


                timer = Time.time;
                stopped = true;
            }
        }
        else
        {
            if (playerController.hookedPlayer)
                lineRenderer.SetPosition(0, playerController.projectileDisplay.transform.position);
               

            // The hook is removed when the object is within the square root of sqrRangeToDestroy
            // of the target. It is also removed when the object's squared speed is under
            // sqrSpeedToDestroy more than two seconds after timer was reset on arrival; the
            // default of 10 means a speed below about 3.16.
            if ((objectToWatch.position - targetPosition).sqrMagnitude < sqrRangeToDestroy || (objectToWatch.rigidbody.velocity.sqrMagnitude < sqrSpeedToDestroy && Time.time - timer > 2))
            {

                playerController.DetonateBall();
                Destroy(gameObject);
            }
        }

        lineRenderer.SetPosition(1, playerController.cannonTip.position);

    }
}
