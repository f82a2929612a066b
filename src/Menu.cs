/*
 * Boot step that sets the frame-rate target to 60, counts app launches in PlayerPrefs and then
 * loads the lobby scene, asynchronously by default.
 */
using UnityEngine;
using System.Collections;

public class Menu : MonoBehaviour {
	
	public int runCount;
     
	// Asynchronous loading variables.
	AsyncOperation loading;
	private bool loadAsynch = true;

	public void Awake() 
	{
		Application.targetFrameRate = 60;
	}
	
	public void Start()
	{
		runCount = PlayerPrefs.GetInt("RunCount");
		// On a first launch the missing key reads as 0, so 1 is stored.
		runCount = runCount + 1;
		PlayerPrefs.SetInt("RunCount", runCount);
		LoadLobby();
	}

	public void LoadLobby()
	{
		if (loadAsynch) 
		{
            loading = Application.LoadLevelAsync("__GameLobby");
            this.StartCoroutine("LoadGameLobby");
		} 
		else 
		{
	        Application.LoadLevel("__GameLobby");
		}
	}

	
	IEnumerator LoadGameLobby()
		{
 		while (loading != null)
		{
			// Wait a frame and check again, until level is loaded.
			yield return true;
 		}
	}

}
