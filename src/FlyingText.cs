/*
 * Singleton that shows fixed round messages on a display screen; Awake publishes the instance so
 * the score display can reach it.
 */
using UnityEngine;

public class FlyingText : MonoBehaviour
{

	public static FlyingText instance;
	
	public DisplayScreen displayScreen;
	public Animator animator;

    void Awake()
    {
		instance = this;
    }

	void Start()
	{
		GetReady();
	}
	public void DontFallInTheHole()
	{
		displayScreen.NewText("DON'T FALL IN THE HOLE");
	}
	
	public void GetReady()
	{
		displayScreen.NewText("GET READY ");
	}
	
	public void Fight()
	{
		displayScreen.NewText("BEGIN!");
	}
	
	public void PlayerWins(int pID)
	{
		// A player ID of -1 shows a draw instead of indexing the name list.
		if (pID == -1) displayScreen.NewText("DRAW");
		else displayScreen.NewText(GameLobby.playerNames[pID] + " WINS");
	}
	
}
