/*
 * Sets off the linked magnet's explosion when a Player-tagged collider enters.
 */
using UnityEngine;

public class MagnetTrigger : MonoBehaviour
{
    public Magnet magnet;

    //On trigger enter
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
            magnet.ExplosiveDamage();
    }
}
