using UnityEngine;

public class FallInHoleController : MonoBehaviour
{
	//instance
	private static FallInHoleController instance;
	public static FallInHoleController Instance
	{
		get{ return instance; }
	}

	private Animation animation;
	private Transform thisTransform;
	
	//Loads all neccessary data
	void Awake ()
	{
		// The plug reaches this object only through Instance, and the last Awake takes the slot.
		instance = this;

		animation = GetComponent<Animation>();
		thisTransform = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	//Wakes up all players
	void WakeUp ()
	{
		// Players within 100 units are woken so their sleeping rigidbodies respond to the doors
		// moving.
		Collider[] nearPlayers = Physics.OverlapSphere(thisTransform.position, 100);
		foreach(Collider player in nearPlayers)
		{
			// This object's own collider is skipped.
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

	//This function is called from the plug to activate the doors
	public void ActivateDoors ()
	{
		GamePrime.instance.utility.PlaySound("OpenDoor", 1f);

		Debug.Log ("Activated");
		WakeUp();
		
		animation.Play("Doors");
	}
}
