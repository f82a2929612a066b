/*
 * A placed magnet that drags players and pucks in and then blows up. Start wakes bodies within 110
 * units, records playerID on them, and schedules ExplosiveDamage after durationUntilDestroy
 * seconds; a MagnetTrigger can call it sooner. ExplosiveDamage knocks back and hits nearby
 * objects, calls gamePrime.Closed to match the Opened call SmartBall makes when it spawns a
 * magnet, and destroys the parent object.
 */
using UnityEngine;

public class Magnet : MonoBehaviour {

	public GamePrime gamePrime;
	public float pullForce = 200.0f;
    public int playerID = -1;
	public int durationUntilDestroy = 5;
	public int radius = 10;
	public Utility utility;
    public int power = 30000;

    void Start()
    {
        utility = GetComponent<Utility>();
        WakeUp();
        Invoke("ExplosiveDamage", durationUntilDestroy);
    }

    void OnTriggerEnter(Collider objectHit)
	{
        if (objectHit.tag == "Player" || objectHit.tag == "AI")
        {
            // Assumes each Player or AI collider entering carries its own rigidbody.
            objectHit.rigidbody.WakeUp();
        }
    }

    public void WakeUp()
    {
        // The wake radius of 110 is fixed and independent of the radius field used by the
        // explosion.
        Collider[] colliders = Physics.OverlapSphere(transform.position, 110.0f);
        foreach (Collider collider in colliders)
        {
            if (collider != GetComponent<Collider>())
            {
                if (collider != null)
                {
                    if (collider.collider.tag == "Player")
                    {
                        collider.rigidbody.WakeUp();
                        PlayerController cp = (PlayerController)collider.GetComponent(typeof(PlayerController));
                        cp.lastHit = playerID;
                    }

                    if (collider.collider.tag == "Puck")
                    {
                        collider.rigidbody.WakeUp();
                        Puck puckRef = collider.GetComponent<Puck>();
                        puckRef.lastPlayerPush = playerID;
                    }
                }
            }
        }
    }

    void OnTriggerStay(Collider objectHit)
	{
		if(objectHit.CompareTag("Player") || objectHit.CompareTag("Puck"))
		{
			Vector3 dist = objectHit.transform.position - transform.position;
			float sqrDist = dist.sqrMagnitude;
			// The pull shrinks with distance: at 3 units, 3 × 200 / (1 + 9) gives 60 toward the
			// magnet, and at 10 units, 2000 / 101 gives about 19.8. The added 1 keeps the divisor
			// above zero at the centre.
			Vector3 pullVel = -dist * pullForce /(1 + sqrDist);

			objectHit.rigidbody.AddForce(pullVel);
		}
	}

	public void ExplosiveDamage()
	{
		Vector3 explosionPos = transform.position;
		Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);
		foreach (Collider collider in colliders)
		{
            if(collider != GetComponent<Collider>())
            {
                if (collider != null)
                {
                    switch (collider.collider.tag)
                    {
                        case "Player":
                        case "AI":
                            // Both points share the target's y, so the knockback is purely
                            // horizontal, pointing away from the magnet.
                            Vector3 dirVector = new Vector3(collider.transform.position.x, collider.transform.position.y, collider.transform.position.z) - new Vector3(transform.position.x, collider.transform.position.y, transform.position.z);
                            collider.rigidbody.AddForce(dirVector.normalized * power);
                            PlayerController cp = (PlayerController)collider.GetComponent(typeof(PlayerController));
                            cp.TakeHit(playerID);
                            break;
                        case "CannonBall":
                            SmartBall sb = (SmartBall)collider.collider.GetComponent(typeof(SmartBall));
                            sb.ReceiveDamage();
                            break;
                        case "Switch":
                            // With the default power of 30000, switches and pucks are always
                            // triggered; a power of 1 or less skips them.
                            if (power > 1)
                                collider.SendMessage("Activate", transform.position, SendMessageOptions.RequireReceiver);
                            break;
                        case "Puck":
                            if (power > 1)
                            {
                                Puck puckScript = collider.GetComponent<Puck>();
                                puckScript.lastPlayerPush = playerID;
                                puckScript.Activate(transform.position);
                            }
                            break;
                    }
                }
            }
		}

        utility.SpawnEffect("MagnetStart");
        gamePrime.Closed();
        // Removes the parent object, taking this component with it.
        Destroy(transform.parent.gameObject);
	}
}
