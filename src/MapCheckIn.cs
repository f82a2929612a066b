/*
 * Counts check-ins from map elements and marks the found GamePrime's map ready once the count
 * reaches numberOfElementsToCheckIn.
 */
using UnityEngine;

public class MapCheckIn : MonoBehaviour
{
	public int numberOfElementsToCheckIn;
	public int elementsCheckedIn;
	public GamePrime gamePrime;

	public void Start ()
	{
		if(GameObject.Find ("GamePrime"))
		{
			gamePrime = GameObject.Find ("GamePrime").GetComponent<GamePrime>();
			gamePrime.mapCheckIn = this;
			gamePrime.mapReady = false;
		}
	}

	public void Update ()
	{
	}

	public void CheckIn ()
	{
		elementsCheckedIn++;
		// With 4 expected, the fourth CheckIn sets mapReady and resets the counter to 0 for the
		// next round.
		if(elementsCheckedIn == numberOfElementsToCheckIn)
		{
			gamePrime.mapReady = true;
			elementsCheckedIn = 0;
		}
	}
}
