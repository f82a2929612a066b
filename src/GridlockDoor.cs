/*
 * Door whose Activate plays a start sound and runs its Open or Close animation. Opening also wakes
 * the rigidbody of each Player collider within 8 units, so resting players react to the moving
 * door.
 */
using UnityEngine;

public class GridlockDoor : MonoBehaviour
{
	private Animation animation;
	private Transform thisTransform;
	
	void Start ()
	{
		animation = GetComponent<Animation>();
		thisTransform = transform;
	}
	
	void Update ()
	{
	}
	
	public void WakeUp ()
	{
		Collider[] nearPlayers = Physics.OverlapSphere(thisTransform.position, 8);
		foreach(Collider player in nearPlayers)
		{
			// Skips the door's own collider.
			if(player != collider)
			{
				if(!player) continue;
				if(player.collider.CompareTag("Player"))
				{
					player.rigidbody.WakeUp();
				}
			}
		}
	}
	
	public void Activate (bool active)
	{
		GamePrime.instance.utility.PlaySound("Begin", 1f);
		if(active)
		{
			animation.Play("Open");
			WakeUp();
		}
		else
		{
			animation.Play("Close");
		}
	}
}
