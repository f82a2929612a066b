/*
 * Start links each listed door back to this object. When called, Switch plays a door effect,
 * activates every door, flips each hole between active and inactive, and blocks further switches
 * for one second. Every LateUpdate it also scrolls the main texture offset of each lava renderer.
 */
using UnityEngine;

public class BoomSumo : MonoBehaviour
{
	public bool recentSwitch;
	public Renderer[] lavaMaterial;
	public BoomDoor[] boomDoors;			//all the doors that will open and close
	public GameObject[] holes;
	public Vector2[] uvAnimationRate;
	public Vector2[] uvOffset;

	void Start ()
	{
		for(int i = 0; i < boomDoors.Length; i++)
		{
			boomDoors[i].boomSumo = this;
		}
	}

	//Our switch
	public void Switch ()
	{
		recentSwitch = true;
		Effects.instance.PlayDoorsClose(new Vector3(0, 138, 0));
		// ResetRecent clears the flag after one second, so door collisions can trigger Switch
		// again.
		Invoke ("ResetRecent", 1);
		for(int i = 0; i < boomDoors.Length; i++)
		{
			boomDoors[i].Activate();
		}
		for(int i = 0; i < holes.Length; i++)
		{
			holes[i].SetActive(!holes[i].activeSelf);
		}
	}

	//Don't enter the class twice with the recent switch
	void ResetRecent ()
	{
		recentSwitch = false;
	}

	public void AnimateLava ()
	{
		// uvOffset and uvAnimationRate need at least as many entries as lavaMaterial.
		for(int i = 0; i < lavaMaterial.Length; i++)
		{
			uvOffset[i].x += uvAnimationRate[i].x * Time.deltaTime;
			uvOffset[i].y += uvAnimationRate[i].y * Time.deltaTime;
			// Modulo 1 keeps the offset inside (-1, 1): 0.95 + 0.1 = 1.05 becomes 0.05.
			uvOffset[i].x = uvOffset[i].x % 1;
			uvOffset[i].y = uvOffset[i].y % 1;
			lavaMaterial[i].material.SetTextureOffset ("_MainTex", uvOffset[i]);
		}
	}
	
	public void LateUpdate ()
	{
		AnimateLava();
	}
}
