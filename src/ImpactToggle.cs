/*
 * Activates the linked UniversalSwitch whenever an object tagged Player collides with it.
 */
using UnityEngine;

public class ImpactToggle : MonoBehaviour
{
	public UniversalSwitch linkedSwitch;

	public void Start ()
	{
	}

	public void Update ()
	{
	}

	public void OnCollisionEnter(Collision objectHit)
	{
		if(objectHit.transform.CompareTag("Player"))
		{
			linkedSwitch.Activate(Vector3.zero);
		}
	}
}
