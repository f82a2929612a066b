/*
 * Tracks a pinball score and shows it with a counting-up display and a row of ball markers.
 * UpdateScore adds 100, and PlayerDied adds 1000 and redraws the markers. A coroutine started in
 * Start steps displayedScore toward score once a frame, or every scoreDelay seconds when
 * frameScore is off.
 */
using UnityEngine;
using System.Collections;

public class PinballScore : MonoBehaviour
{
	#region Singleton
	private static PinballScore instance;
	public static PinballScore Instance
	{
		get{ return instance; }
	}
	#endregion

	public TextMesh scoreText;
	public TextMesh ballText;
	private string ball;

	public int score;
	public int displayedScore;

	public bool frameScore = true;
	public float scoreDelay = 0.5f;
	
	/// <summary>
	/// Instance is set in Awake, so it is already available when other scripts' Start runs.
	/// </summary>
	void Awake ()
	{
		instance = this;
		score = 0;
		displayedScore = 0;
		scoreText.text = score.ToString();

		ball = "•";
		ballText.text = string.Empty;
	}

	void Start ()
	{
		transform.parent = GamePrime.instance.transform;
		StartCoroutine(UpdateDisplayScore());
		// Draws one marker for each count returned by PlayersLeftAlive(false).
		for(int i = 0; i < GamePrime.instance.PlayersLeftAlive(false); i++)
		{
			ballText.text += ball;
		}
	}

	void Update ()
	{
	}

	//called from game prime
	public void PlayerDied ()
	{
		score += 1000;
		ballText.text = string.Empty;
		for(int i = 0; i < GamePrime.instance.PlayersLeftAlive(false); i++)
		{
			ballText.text += ball;
		}
	}

	public void UpdateScore ()
	{
		score += 100;
	}

	void UpdateDisplayScoreFix ()
	{
		displayedScore = score;
		scoreText.text = displayedScore.ToString();
	}
	
	private IEnumerator UpdateDisplayScore ()
	{
		while(true)
		{
			if(score != displayedScore)
			{
				// The step shrinks as the gap closes: with score 1200 and display 0 the display
				// goes 500, 600, 700, 800, 850, and so on.
				if(score >= displayedScore+1000)
				{
					displayedScore+= 500;
				}
				else if(score >= displayedScore+500)
				{
					displayedScore += 100;
				}
				else if(score >= displayedScore+100)
				{
					displayedScore += 50;
				}
				else if(score >= displayedScore+50)
				{
					displayedScore += 10;
				}
				else if(score >= displayedScore+10)
				{
					displayedScore += 5;
				}
				else
				{
					displayedScore++;
				}

				// Keeps the display from passing score or going below zero.
				displayedScore = Mathf.Clamp(displayedScore, 0, score);

				scoreText.text = displayedScore.ToString();
				if(frameScore)
				{
					yield return null;
				}
				else
				{
					yield return new WaitForSeconds(scoreDelay);
				}
			}
			else
			{
				yield return null;
			}
		}
	}
}
