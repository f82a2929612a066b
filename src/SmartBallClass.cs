/*
 * Serializable settings for one cannonball type: radius, detonation, prefabs and power.
 */
using UnityEngine;

[System.Serializable]
public class SmartBallClass {
	public string				special;
	public float				radius;
	public bool					detonates;
	public GameObject			bombPackage;
	public GameObject			projectile;
	public int					power;
}
