using UnityEngine;
using Xunit;
public class ZzScratch {
	[Fact]
	public void NextAfterUltra() {
		World.Match(new[] { "human", "human" });
		GameLobby.players[0].wins = 1;
		GameLobby.players[1].controller.transform.position = GameObject.Find("DeathZone/Hole2").transform.position;
		World.Type("wait 5", "tap PauseMenu/Next", "wait 3");
		System.IO.File.WriteAllLines("/tmp/arena/next.txt", Host.output);
	}
}
