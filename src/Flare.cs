/*
 * Serializable record pairing a name with a texture and colour.
 */
using UnityEngine;

[System.Serializable]
public class flare {
	public string			name;
	public Texture			texture;
	public Color			colour;
}
