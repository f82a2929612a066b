/*
 * Serializable player skin: materials, accessory and ID, name and used flag.
 */
using UnityEngine;

[System.Serializable]
public class Skin {
	public Material 			baseSkin;
	public Material 			secondSkin;
	public GameObject			accessory;
	public int					accessoryID;
	public string				name = "Not Set";
	public bool					used;
}
