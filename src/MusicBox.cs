/*
 * Drives one AudioSource from the global Settings. Start mirrors Settings.music onto the source
 * and schedules Play after startDelay; Play starts playback and fades the volume up to
 * Settings.volume. Update restarts playback when music is switched back on and, when
 * randomPitchChange is set, briefly drops the pitch, with ResetPitch and CanChangeAgain restoring
 * it and holding a cooldown.
 */
using UnityEngine;
using System;
using System.Collections;

public class MusicBox : MonoBehaviour {
	public AudioSource audioSource;
	
	public bool randomPitchChange = false;
	public float pitchChange = .8f;
	public float pitchChangeDuration = .5f;
	private float startingPitch = 1f;
	private bool pitchChanged = false;
	public float startDelay = 3f;
	
	public bool boxEnabled = true;	//set on app init

	public void Awake () {
		// Awake runs before Start, so audioSource is ready when Start and Update use it.
		audioSource = (AudioSource)GetComponent(typeof(AudioSource));
	}

	// Use this for initialization
	public void Start () {
		audioSource.enabled = Settings.music;
		// Captured before any random change, so ResetPitch restores the original pitch.
		startingPitch = audioSource.pitch;
		
		if (boxEnabled)
			Invoke("Play", startDelay);
	}
	
	public void Play() {
		if (Settings.music == false || boxEnabled == false)
			return;
		
		audioSource.Play();
		StartCoroutine(FadeIn(.1f));
	}
	/// <summary>
	/// Stop is a coroutine, so it only takes effect when run through StartCoroutine.
	/// </summary>
	public IEnumerator Stop () {
		if (Settings.music == false || boxEnabled == false)
			yield break;
		
		StartCoroutine(FadeOut(.2f));
		// Gives the 0.2 s fade time to finish before playback is cut off.
		yield return new WaitForSeconds(.5f);
		audioSource.Stop();
	}
	public void Pause () {
		if (Settings.music == false || boxEnabled == false)
			return;
		
		audioSource.Pause();
	}
	
	// Update is called once per frame
	public void Update () {
		// A mismatch means the music setting changed since the last frame.
		if (Settings.music != audioSource.enabled) {
			audioSource.enabled = Settings.music;
			
			if (Settings.music == true && boxEnabled)
				audioSource.Play ();
		}
		
		// Range(1, 10) on ints returns 1 to 9, so only a 1 passes: a one-in-nine chance per frame
		// while no change is active.
		if (randomPitchChange && UnityEngine.Random.Range(1, 10) < 2 && pitchChanged == false) {
			pitchChanged = true;
			audioSource.pitch = pitchChange;
			Invoke("ResetPitch", pitchChangeDuration);
		}
	}

	public IEnumerator FadeOut (float speed) {
		float velocity = 0f;
		while (audioSource.volume > 0) {
			audioSource.volume = Mathf.SmoothDamp(audioSource.volume, 0, ref velocity, speed);
			// SmoothDamp only approaches zero, so the volume is snapped to zero to let the loop
			// end.
			if (audioSource.volume < 0.01f) {
				audioSource.volume = 0;
			}
			yield return FadeOut(speed);
		}
	}
	
	public IEnumerator FadeIn (float speed) {
		float velocity = 0;
		while (audioSource.volume < Settings.volume){
			audioSource.volume = Mathf.SmoothDamp(audioSource.volume, Settings.volume, ref velocity, speed);
			// Snapped to the target for the same reason, since SmoothDamp never quite reaches it.
			if (audioSource.volume > Settings.volume - 0.01f) {
				audioSource.volume = Settings.volume;
			}
			yield return FadeIn(speed);
		}
	}
	
	public void ResetPitch () {
		audioSource.pitch = startingPitch;	
		// pitchChanged stays set for 10 more seconds, blocking another change until then.
		Invoke("CanChangeAgain", 10);
	}
	public void CanChangeAgain () {
		pitchChanged = false;
	}
}
