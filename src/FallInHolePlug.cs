using UnityEngine;
using System.Collections.Generic;

public class FallInHolePlug : MonoBehaviour
{
	//Which objects that has triggered the plug
	private List<GameObject> objectsStopped = new List<GameObject>();
	
	void Start ()
	{
		// Rebuilding the list in Start resets it when the level restarts.
		objectsStopped = new List<GameObject>();
		//Makes sure the objects that triggered the plug are removed, just in case this is the second or more try (important for restart)
		objectsStopped.Clear();
	}
	
	void Update ()
	{
	}
	
	//Only open the doors once per object
	private void OnCollisionEnter(Collision objectHit)
	{
		// Only the first hit from each object stops it and opens the doors. Later hits by the same
		// object return early.
		if(objectHit.collider.CompareTag("Player")||objectHit.collider.CompareTag("PlayerModel"))
		{
			//check through all the objects so far
			for(int i = 0; i < objectsStopped.Count; i++)
			{
				//if this one is already on the list
				if(objectsStopped[i] == objectHit.gameObject)
				{
					//end without starting
					return;
				}
			}
			
			//make sure this one isn't triggered again
			objectsStopped.Add(objectHit.gameObject);
			
			//stop this object too
			objectHit.rigidbody.velocity = Vector3.zero;

			//Open the doors
			FallInHoleController.Instance.ActivateDoors();
		}
	}
}
