using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CameraAnimate : MonoBehaviour 
{
	//Transition the two cameras for start transition
	public Camera camera1;
	public Camera camera2;
	
	//Fake the spell effect with a curve
	public AnimationCurve curve;
	
	//Black screen for fading the begin transision
	public GUITexture blackScreen;
	
	// Properties for movement based on input
	public int speed = 100;
	
	// Tilt properties
	public bool tiltCameraOn;
	
	// Tilt algorithm
	private Vector3[] filter;
	private int posFilter;
	private int sizeFilter = 10;
    private int qSamples;
	private Vector3 filterSum = Vector3.zero;
	
	// Time for CrossFade with Black
	public float fadeInTime = 0.25f;
	
	// Time to complete fade to black
	public float fadeTime = 1.0f;
	
	//Scene setup
	
	public void Start()
	{
		// Starts fully black, then fades to clear over fadeInTime.
		Opacity(1.0f);
		StartCoroutine(FadeIn(fadeInTime));
	}
	
	public void Awake(){
	}
	
	
	public void Opacity( float targetOpacity ){
		blackScreen.color = new Color(0, 0, 0, targetOpacity);
	}
	
	public void StartFadeOut(float speed)
	{
		StartCoroutine(FadeOut(speed));
	}
	
	//Sceen transition coroutines
	public IEnumerator FadeOut(float speed)
	{
		float alpha = 0;
		float velocity = 0;
		
		while (alpha < 1)
		{
			// SmoothDamp only approaches its target, so alpha is snapped at 0.99 to let the loop
			// end. speed is the smoothing time.
			alpha = Mathf.SmoothDamp(alpha, 1, ref velocity, speed);
			
			if (alpha > 0.99f)
			{
				
				alpha = 1;
			}
			
			Opacity(alpha);
			
			yield return FadeOut(speed);
		}
	}
	
	public IEnumerator FadeIn(float speed)
	{
		float alpha = 1;
		float velocity = 0;
		
		while (alpha > 0)
		{
			alpha = Mathf.SmoothDamp(alpha, 0, ref velocity, speed);
			
			if (alpha < 0.01f)
			{
				alpha = 0;
			}
			
			Opacity(alpha);
			
			yield return FadeIn(speed);
		}
	}
	
	/// <summary>
	/// Moving average over the last sizeFilter samples in a ring buffer. After 3 samples it returns
	/// sum/3; from the tenth on, sum/10. The buffer is created only on the first call.
	/// </summary>
	public Vector3 MovAverage(Vector3 sample) {
        if (qSamples == 0) 
			filter = new Vector3[sizeFilter];
			
		filterSum += sample - filter[posFilter];
		filter[posFilter++] = sample;
		
		if (posFilter > qSamples) 
			qSamples = posFilter;
		
		posFilter = posFilter % sizeFilter;
		
		return filterSum / qSamples;
	}
	
	/// <summary>
	/// Angles in (10, 359) become 359 and those in (1, 10] become 1. For example, 45 gives 359, 5
	/// gives 1, and 0.5 is unchanged.
	/// </summary>
	public float Clamp(float angle) {
		if (angle < 359 && angle > 10)
			angle = 359;
		else if (angle > 1 && angle < 350)
			angle = 1;
			
		return angle;
	}
	
	public void DoFade()
	{
		camera1.gameObject.SetActive(false);
		camera2.gameObject.SetActive(true);	
	}
}
