/*
 * Crumbles the floor in turns. Each Next call first sinks the tiles marked on the previous turn. A
 * coroutine then waits a frame, shakes the camera and marks every ground tile inside a sphere
 * around each crumble point. Each sphere grows by radiusIncrease every turn. Tiles read the shared
 * tuning values and material through the static Instance, which Start sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrumblingFloorManager : MonoBehaviour
{
	public Material toBeDestroyedMaterial;

	public CrumbleStats crumbleStats;

	/// <summary>
	/// Only colliders on these layers are found by the sphere searches.
	/// </summary>
	public LayerMask targettingLayer;

	[System.Serializable]
	public class CrumbleStats
	{
		public float shrinkSize = 0.05f;
		public float downSpeedStart = 5.0f;
		public float downSpeedIncrease = 0.1f;
		public float rotateSpeed = 20.0f;
	}

	public CrumblePoint[] crumblePoints;

	[System.Serializable]
	public class CrumblePoint
	{
		public Vector3 location;
		/// <summary>
		/// Counts the turns this point has already crumbled. The search radius is startRadius +
		/// radiusIncrease × counter, so with 3 and 2 the third turn searches 3 + 2 × 2 = 7 units.
		/// </summary>
		public int counter;
		public float startRadius = 3;
		public float radiusIncrease = 2;
	}

	public float tileDeathTorque = 100;

	private Utility utility;

	#region PrepToDestroy
	/// <summary>
	/// Holds the tiles marked last turn; Next sinks each one and then clears the list.
	/// </summary>
	public List<CrumblingFloorTile> destroyOnNext = new List<CrumblingFloorTile>();
	#endregion

	#region Singleton
	private static CrumblingFloorManager instance = null;
	public static CrumblingFloorManager Instance
	{
		get{ return instance; }
	}
	#endregion

	void Start ()
	{
		//Singleton
		instance = this;

		//set as child of GamePrime
		transform.parent = GamePrime.instance.transform;

		GamePrime.instance.powerUpPrime.powerUpsSleep = false;

		//Find my Utilty Script
		utility = GetComponent<Utility>();
	}

	void Update ()
	{
	}
	
	//Our next turn
	public void Next ()
	{
		//Destroy the previous level
		if(destroyOnNext.Count > 0)
		{
			for(int i = 0; i < destroyOnNext.Count; i++)
			{
				// A destroyed Unity object compares equal to null, so tiles removed since marking
				// are skipped.
				if(destroyOnNext[i] != null)
				{
					destroyOnNext[i].DestroyTile();
				}
			}
			destroyOnNext.Clear();
		}
		//Get the new floors to destroy, +top level sets them to destroy
		StartCoroutine (GettingNewCrumbles());

		utility.PlaySound("Crumble", 1);
	}

	private IEnumerator GettingNewCrumbles ()
	{
		//Prep to possibly break other floors during this time
		yield return null;

		//Shake Screen
		GamePrime.instance.cameraShake.Shake(0.5f, 0.2f);

		for(int i = 0; i < crumblePoints.Length; i++)
		{
			Collider[] newCrumbleTiles = Physics.OverlapSphere(crumblePoints[i].location, crumblePoints[i].startRadius + (crumblePoints[i].radiusIncrease * crumblePoints[i].counter), targettingLayer);
			foreach(Collider newTile in newCrumbleTiles)
			{
				if(newTile.CompareTag ("ground"))
				{
					CrumblingFloorTile newTileScript = newTile.GetComponent<CrumblingFloorTile>();
					// Tiles lower than -0.5 on y are never marked.
					if(newTileScript.thisTransform.position.y < -0.5f) continue;
					newTileScript.PrepareToDie();
					destroyOnNext.Add(newTileScript);
				}
			}
			// Grows this point's radius for the next turn.
			crumblePoints[i].counter++;
		}
	}
}
