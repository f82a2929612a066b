/*
 * Serializable record of one touch: finger ID, start and current positions, frame counters, hit
 * transform, icon and cocked flag.
 */
using UnityEngine;

[System.Serializable]
public class RealTouch {
	public int					fingerId = -1;
	public Vector2				start = new Vector2(9000f, 9000f);
	public Vector2				position = new Vector2(9000f, 9000f);
	public int					storeFrame;
	public int					frame;
	public Transform			hit;
	public GameObject			touchIcon;
	public bool					cocked;
	
	public RealTouch()
	{
	}
}
