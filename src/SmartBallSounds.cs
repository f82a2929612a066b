/*
 * Serializable set of audio clips for cannonball specials and instant power-ups.
 */
using UnityEngine;

[System.Serializable]
public class SmartBallSounds {
	public AudioClip			detonate;
	public AudioClip			magnet;
	public AudioClip			bowl;
	public AudioClip			grappling;
	public AudioClip			hairDryer;
	public AudioClip			shockwave;
	public AudioClip			earthquake;
	public AudioClip			hellfire;
}
