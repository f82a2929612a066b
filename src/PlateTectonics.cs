/*
 * Moves pairs of floor plates between stored positions each round and scrolls lava textures. Next
 * picks a random layout for each piece, retrying until some plate must move, and shifts that
 * piece's hole to match. Update then lerps every plate from its current to its next position and
 * checks each plate in when it arrives. Movement needs StartGame first, and halts after EndGame or
 * once the game is won.
 */
using UnityEngine;

public class PlateTectonics : MonoBehaviour
{
	public float tectonicSpeed = 5.0f;
	private bool movementEnabled;
	private bool stopped = false;
	public Renderer[] lavaMaterial;

	private float startTime;
	private float journeyLength;

	private GamePrime gamePrime;

	[System.Serializable]
	public class Pieces
	{
		public string location;
		public TectonicPlate[] plates;
		public Transform hole;	//moving section of the floor
	}
	public Pieces[] pieces;
	public float[] holeXValue;
	public Vector2[] uvAnimationRate;
	public Vector2[] uvOffset;

	public void Awake()
	{
		// Starting stopped keeps plates still until the first Next.
		stopped = true;
		GameObject gamePrimeObject = GameObject.Find("GamePrime");
		transform.parent = gamePrimeObject.transform;
		gamePrime = gamePrimeObject.GetComponent<GamePrime>();
	}

	public void AnimateLava ()
	{
		for(int i = 0; i < lavaMaterial.Length; i++)
		{
			uvOffset[i].x += uvAnimationRate[i].x * Time.deltaTime;
			uvOffset[i].y += uvAnimationRate[i].y * Time.deltaTime;
			uvOffset[i].x = uvOffset[i].x % 1;
			uvOffset[i].y = uvOffset[i].y % 1;
			lavaMaterial[i].material.SetTextureOffset ("_MainTex", uvOffset[i]);
		}
	}

	public void StartGame ()
	{
		movementEnabled = true;
		Vector3 myPos = transform.position;
		Collider[] nearPlayers = Physics.OverlapSphere(myPos, 100);
		foreach(Collider player in nearPlayers)
		{
			if(player != collider)
			{
				if(!player) continue;
				if(player.collider.CompareTag("Player"))
				{
					// Gives each Player collider within 100 units, except this object's own, a
					// tiny upward force.
					player.rigidbody.AddForce(1 * Vector3.up);
				}
			}
		}
	}

	public void Update()
	{
		if(gamePrime.gameWon)return;

		if(stopped)
		{
			return;
		}

		if(!movementEnabled)
		{
			return;
		}

		// With journeyLength 10 and tectonicSpeed 5, fracJourney is 0.5 after one second, and
		// plates snap into place after two.
		float distCovered = (Time.time - startTime) * tectonicSpeed;
		float fracJourney = distCovered / journeyLength;

		bool hasStopped = false;

		for(int i = 0; i < pieces.Length; i++)
		{
			for(int j = 0; j < pieces[i].plates.Length; j++)
			{
				// Every plate uses the same fraction, so all of them arrive in the same frame.
				if(fracJourney < 1)
				{
					pieces[i].plates[j].transform.position = Vector3.Lerp(pieces[i].plates[j].movementPositions[pieces[i].plates[j].currentPosition], pieces[i].plates[j].movementPositions[pieces[i].plates[j].nextPosition], fracJourney);
				}
				else
				{
					pieces[i].plates[j].currentPosition = pieces[i].plates[j].nextPosition;
					pieces[i].plates[j].transform.position = pieces[i].plates[j].movementPositions[pieces[i].plates[j].currentPosition];
					pieces[i].plates[j].CheckIn();
					hasStopped = true;
				}
			}
		}
		if(hasStopped)
		{
			// Stays stopped until the next Next call.
			stopped = true;
		}
	}

	public void LateUpdate()
	{
		AnimateLava();
	}

	public void EndGame ()
	{
		movementEnabled = false;
	}

	public void Next ()
	{
		bool move = false;
		// Repeats the random layout for every piece until at least one plate's next position
		// differs from its current one.
		while(!move)
		{
			Vector3 holeMovement;
			for(int i = 0; i < pieces.Length; i++)
			{
				// Rounding Random.value gives 0 or 1.
				float customIndex = Mathf.RoundToInt(Random.value);
				holeMovement = pieces[i].hole.position;
				// Layout 0 puts plate 0 at position 0, plate 1 at a random position, and the hole
				// at holeXValue[2] or [1]. Layout 1 puts both plates at position 1 and the hole at
				// holeXValue[0]. So each piece needs two plates and holeXValue needs three
				// entries.
				if(customIndex == 0)
				{
					pieces[i].plates[0].nextPosition = 0;
					if(pieces[i].plates[0].currentPosition != 0)
					{
						move = true;
					}
					
					customIndex = Mathf.RoundToInt(Random.value);
					pieces[i].plates[1].nextPosition = (int)customIndex;
					if(pieces[i].plates[1].currentPosition != (int)customIndex)
					{
						move = true;
					}
					
					if(customIndex == 0)
					{
						holeMovement.x = holeXValue[2];
					}
					else
					{
						holeMovement.x = holeXValue[1];
					}
				}
				else
				{
					pieces[i].plates[0].nextPosition = 1;
					if(pieces[i].plates[0].currentPosition != 1)
					{
						move = true;
					}
					
					pieces[i].plates[1].nextPosition = 1;
					if(pieces[i].plates[1].currentPosition != 1)
					{
						move = true;
					}
					holeMovement.x = holeXValue[0];
				}
				pieces[i].hole.position = holeMovement;

				// Both plates start the move unchecked; Update calls CheckIn on them when they
				// arrive.
				pieces[i].plates[0].checkedIn = false;
				pieces[i].plates[1].checkedIn = false;
			}
		}
		stopped = false;

		startTime = Time.time;
		// The duration comes from the first piece's first plate, so every plate takes that same
		// time.
		journeyLength = Vector3.Distance(pieces[0].plates[0].movementPositions[0], pieces[0].plates[0].movementPositions[1]);
	}
}
