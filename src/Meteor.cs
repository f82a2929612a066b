/*
 * A meteor that flies toward a random point on the field and explodes on impact. Start aims it and
 * schedules Decay after timeToLife seconds. Touching a Death-tagged collider only decays it; any
 * other collision runs ExplosiveDamage, which knocks back and flags nearby objects and then
 * decays. Decay calls gamePrime.Closed and destroys the meteor.
 */
using UnityEngine;

public class Meteor : MonoBehaviour
{
    public float meteorSpeed = 2.0f;
    public int timeToLife = 10;
    public int radius = 10;
    public int power = 35000;
    public GamePrime gamePrime;
    public AudioClip explosionSound;

    private Utility utility;

    void Start()
    {
        // The integer Range overload excludes its maximum, so x runs from -80 to 79 and z from -40
        // to 39.
        Vector3 randPos = new Vector3(Random.Range(-80, 80), 0, Random.Range(-40, 40));
        // Velocity is the offset scaled by meteorSpeed, so at the default 2 the target is reached
        // in about half a second whatever the distance, if nothing else acts on it; for example,
        // 50 units away gives 100 units per second.
        rigidbody.velocity = (randPos - transform.position) * meteorSpeed;
        rigidbody.AddTorque(randPos, ForceMode.Impulse);
        utility = GetComponent<Utility>();
        Invoke("Decay", timeToLife);
    }

    public void Decay()
    {
        gamePrime.Closed();
        Destroy(gameObject);
    }

    void OnCollisionEnter(Collision objectHit)
    {
        if (objectHit.collider.tag == "Death")
        {
            Decay();
        }
        else
        {
            ExplosiveDamage();
        }
    }

    public void ExplosiveDamage()
    {
        utility.SpawnEffect("MeteorExplosion");
        Vector3 explosionPos = transform.position;
        Collider[] colliders = Physics.OverlapSphere(explosionPos, radius);

        if (explosionSound)
        {
            gamePrime.utility.PlaySound("MeteorStrike", 0.8f);
        }

        foreach (Collider collider in colliders)
        {
            if(collider != GetComponent<Collider>())
            {
                if (collider != null)
                {
                    //Knockback nearby players, damage them, and give them "credit" for the death
                    if (collider.collider.tag == "Player")
                    {
                        // The target's own y is used on both sides, so the push is horizontal and
                        // points away from the impact.
                        Vector3 dirVector = new Vector3(collider.transform.position.x, collider.transform.position.y, collider.transform.position.z) - new Vector3(transform.position.x, collider.transform.position.y, transform.position.z);
                        collider.rigidbody.AddForce(dirVector.normalized * power);
                        PlayerController cp = (PlayerController)collider.GetComponent(typeof(PlayerController));
                        cp.lastHit = 99;
                    }
                    else if (collider.collider.tag == "Switch")
                    {
                        collider.SendMessage("Activate", transform.position, SendMessageOptions.RequireReceiver);
                    }
                    else if (collider.collider.tag == "Puck")
                    {
                        Puck puckScript = collider.GetComponent<Puck>();
                        puckScript.lastPlayerPush = 99;
                        puckScript.Activate(transform.position);
                    }
                }
            }
        }

        // Every explosion ends the meteor, so a meteor explodes at most once.
        Decay();
    }
}
