/*
 * Starts the Menu scene, runs two steps, and checks that the saved RunCount grows by one and the
 * loaded level becomes __GameLobby.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Boot {
	[Fact]
	public void MenuCountsTheRunAndLoadsTheLobby() {
		World.Start();
		int before = PlayerPrefs.GetInt("RunCount");
		Host.Start("Menu");
		Host.Step(2);
		Assert.Equal(before + 1, PlayerPrefs.GetInt("RunCount"));
		Assert.Equal("__GameLobby", Application.loadedLevelName);
	}
}
