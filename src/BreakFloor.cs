using UnityEngine;

public class BreakFloor : MonoBehaviour
{
	public GameObject hole;
	public Utility utility;
	public GameObject backUpHole;

	public string particleEffect = string.Empty;

	public void Start ()
	{
		utility = GetComponent<Utility>();
	}
	
	//Break the floor, once the break function is called
	public void Break ()
	{
		//Play make Particle effect
		utility.SpawnEffect(particleEffect);
		// The hole is optional. When it is set, backUpHole must be assigned too, because it is
		// read without a check.
		if(hole)
		{
			hole.SetActive(true);
			
			if(backUpHole.activeSelf)
			{
				backUpHole.SetActive(false);
			}
		}
		
		//Destroy Yourself
		Destroy(gameObject, 0.1f);
	}
}
