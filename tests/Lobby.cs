/*
 * These tests boot the Menu scene and walk to the shuttle screen with "tap Start". From there they
 * type taps, touches and waits, and check the lobby's static state, the players array, which maps
 * are available, PlayerPrefs and the lines printed to Host.output. Most waits are 1.2 s, the time
 * each menu's camera move is given before the next input. Some tests load __GameLobby again
 * without World.Start, so the static player and store state carried over is part of what they
 * check.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static World;

// The lobby, run from the start on typed input, and the rules they rest on.
public class Lobby {
	// Boots into the lobby, goes to the players (the shuttle cameras) and carries out the typed lines.
	static void AtPlayers(params string[] lines) {
		Boot();
		Type("tap Start", "wait 1.2");
		// The caller's lines begin 1.2 s after Start, once the camera has reached the players.
		Type(lines);
	}
	static void Boot(int playCount = 0) {
		World.Start();
		// The count is written only when it is positive, so Boot() keeps whatever count
		// World.Start left.
		if (playCount > 0) PlayerPrefs.SetInt("playCount", playCount);
		Host.Start("Menu");
		Host.Run(1.2f);
	}
	/// <summary>
	/// This hides the imported World.P, so here the index picks the lobby's Player record.
	/// </summary>
	static Player P(int i) { return GameLobby.players[i]; }
	/// <summary>
	/// First throws when no map has the given name.
	/// </summary>
	static MapData Map(string name) { return GameData.gd.maps.First(m => m.mapName == name); }
	// Browses with Forward to the map, as a player would.
	static void BrowseTo(string name) { for (int i = 0; i < 9 && GameData.gd.maps[GameLobby.instance.mapID].mapName != name; i++) Type("tap Forward"); }

	[Fact]
	public void PlayersJoinLeaveSwitchSkinAndCpuLevel() {
		// The AILevel taps go around the levels: three taps pass through MEDIUM and HARD and come
		// back to EASY.
		AtPlayers("touch 0 press Shuttle0/Join", "touch 0 release", "tap Shuttle1/JoinAI", "tap Shuttle1/AILevel", "tap Shuttle1/AILevel", "tap Shuttle1/AILevel", "wait 1.2");
		Assert.True(Saw("[text] LblLaunch0: RED") && Saw("[text] LblAI1: MEDIUM CPU") && Saw("[text] LblAI1: HARD CPU"));
		Assert.Equal("EASY CPU", GameLobby.instance.lobbyShuttles[1].lblAI.text);
		Assert.True(P(0).active && !P(0).ai && P(1).active && P(1).ai);
		int skin = P(0).skin;
		Type("tap Player0");
		// Switching skin must also free the old skin.
		Assert.NotEqual(skin, P(0).skin);
		Assert.False(GameData.gd.playerSkins[skin].used);
		Type("tap Shuttle0/Unjoin", "tap Shuttle1/UnjoinAI");
		Assert.True(Saw("[text] LblLaunch0: PLAY RED") && Saw("[text] LblAI1: ADD COMPUTER"));
		Assert.False(P(0).active || P(1).active || P(1).ai);
		Assert.Null(GameObject.Find("Player0"));
		Assert.DoesNotContain(GameData.gd.playerSkins, s => s.used);
		NoErrors();
	}

	[Fact]
	public void SkinsAreNeverShared() {
		AtPlayers("tap Shuttle0/Join", "tap Shuttle1/Join", "tap Shuttle2/JoinAI", "tap Shuttle3/JoinAI", "wait 1.2");
		for (int tap = 0; tap < 6; tap++) {
			Type("tap Player" + tap % 2);
			// After each tap the four skins are still distinct, so a switch passes over any skin
			// another player holds.
			Assert.Equal(4, GameLobby.players.Select(p => p.skin).Distinct().Count());
		}
		// A freed skin can be taken again.
		int freed = P(3).skin;
		Type("tap Shuttle3/UnjoinAI");
		for (int tap = 0; tap < 3 && P(0).skin != freed; tap++) Type("tap Player0");
		Assert.Equal(freed, P(0).skin);
	}

	[Fact]
	public void LaunchIsDisabledUnderTwoPlayersAndJoinWaitsForTheLift() {
		AtPlayers("tap Shuttle0/Join", "tap ForceLaunch");
		// With a single player, ForceLaunch never moves the camera to the rear players.
		Assert.False(Saw("[animator] Main Camera: SetToRearPlayers"));
		// Leaving while the lift still rises is ignored.
		Type("tap Shuttle0/Unjoin");
		Assert.True(P(0).active);
		Type("wait 1.2", "tap Shuttle1/JoinAI", "tap ForceLaunch", "wait 1.2");
		Assert.True(Saw("[animator] Main Camera: SetToRearPlayers"));
		Type("tap ReturnToPlayers", "wait 1.2", "tap Shuttle1/UnjoinAI");
		// Going back down to one player disables launch again.
		Assert.True(GameLobby.instance.launchButton.disabled);
	}

	[Fact]
	public void KeptPlayersComeBackWhenTheLobbyLoadsAgain() {
		AtPlayers("tap Shuttle0/Join", "tap Shuttle1/JoinAI", "tap Shuttle1/AILevel", "wait 1.2", "tap Player0");
		int skin = P(0).skin;
		// The scene loads again without World.Start, so the static players stay: the same skin,
		// MEDIUM CPU, both skins still marked used, and no join buttons.
		Host.Start("__GameLobby");
		Host.Step(2);
		Assert.True(GameObject.Find("Player0") && GameObject.Find("Player1"));
		Assert.Equal("MEDIUM CPU", GameLobby.instance.lobbyShuttles[1].lblAI.text);
		Assert.Equal(skin, P(0).skin);
		Assert.True(GameData.gd.playerSkins[skin].used && GameData.gd.playerSkins[P(1).skin].used);
		Assert.False(GameLobby.instance.launchButton.disabled);
		Assert.False(GameObject.Find("Shuttle0/Join") || GameObject.Find("Shuttle1/JoinAI"));
		NoErrors();
	}

	[Fact]
	public void MatchSettingsReachTheMatch() {
		Boot();
		// The option toggles are set before Start, and the party toggles after Arenas.
		Type("tap Options", "tap Music", "tap Instructions", "tap Realtime", "tap Chaotic", "tap CloseOptions", "tap Start", "wait 1.2",
			"tap Shuttle0/Join", "tap Shuttle1/Join", "tap Shuttle2/JoinAI", "tap Shuttle3/JoinAI", "tap Arenas", "wait 1.2", "tap TeamParty", "tap PowerUpParty");
		Assert.True(Saw("[text] Music: OFF") && Saw("[text] Realtime: ON") && Saw("[text] TeamParty: TEAMS") && Saw("[text] PowerUpParty: ON"));
		// Teams alternate by slot: slots 0 and 2 are on team 0, and slots 1 and 3 on team 1.
		Assert.Equal(new[] { 0, 1, 0, 1 }, GameLobby.players.Select(p => p.team));
		// In teams, shuttle 2 takes its team's colour, RED, and not its own YELLOW.
		Assert.Equal("REDSaucer", GameLobby.instance.lobbyShuttles[2].saucerModel.renderer.material.name);
		BrowseTo("TheDice");
		Type("tap Play", "wait 1.2");
		Assert.True(Saw("[scene] The Dice"));
		Assert.False(GameLobby.ffa || Settings.music || Settings.instructions);
		Assert.True(GameLobby.realTime && GameLobby.disableEnvironmental && GameLobby.partyOn && GameLobby.noPickUp);
		Assert.Contains(GameLobby.debugPowerup, GameLobby.validPowerUps);
		Assert.Contains(GA.events, e => e.eventName == "Settings:Realtime:True");
		// Players:Count counts the humans only, two here next to two CPUs.
		Assert.Contains(GA.events, e => e.eventName == "Players:Count:2");
	}

	[Fact]
	public void TeamsNeedFourPlayersButFreeForAllIsAlwaysAllowed() {
		AtPlayers("tap Shuttle0/Join", "tap Shuttle1/JoinAI", "tap Shuttle2/JoinAI", "tap Arenas", "wait 1.2", "tap TeamParty");
		// With three players, TeamParty stays on free for all.
		Assert.True(GameLobby.ffa);
		Assert.Equal("FREE FOR ALL", GameLobby.instance.menuController.buttons[0].label.text);
		// Teams are turned on with four players, then one player leaves, and TeamParty is tapped
		// again with three players left.
		Type("tap ReturnToPlayers", "wait 1.2", "tap Shuttle3/JoinAI", "tap Arenas", "wait 1.2", "tap TeamParty", "tap ReturnToPlayers", "wait 1.2", "tap Shuttle3/UnjoinAI", "tap Arenas", "wait 1.2", "tap TeamParty");
		Assert.True(GameLobby.ffa);
		// Back in free for all, each player's team is their slot number and shuttle 2 is YELLOW
		// again.
		Assert.Equal(new[] { 0, 1, 2, 3 }, GameLobby.players.Select(p => p.team));
		Assert.Equal("FREE FOR ALL", GameLobby.instance.menuController.buttons[0].label.text);
		Assert.Equal("YELLOWSaucer", GameLobby.instance.lobbyShuttles[2].saucerModel.renderer.material.name);
	}

	[Fact]
	public void ArenasBrowseWithWrapAroundAndPlayLoadsTheMap() {
		AtPlayers("tap Shuttle0/Join", "tap Shuttle1/JoinAI", "tap Arenas", "wait 1.2");
		BrowseTo("Random");
		// Random is entry 0, so Backward wraps to the last entry, the locked Hockey, and Forward
		// wraps back to 0.
		Type("tap Backward");
		Assert.True(Saw("[text] LblArenaName: [LOCKED] HOCKEY"));
		Type("tap Forward");
		Assert.Equal(0, GameLobby.instance.mapID);
		Type("tap Play");
		Assert.True(Saw("[sound] sfx_Begin"));
		// The GUI camera is gone as soon as Play is tapped, before the scene loads.
		Assert.False(GameObject.Find("GUI Camera"));
		Type("wait 1.2");
		// The random entry loads one of the available maps.
		string scene = Application.loadedLevelName;
		Assert.Contains(GameData.gd.maps.Skip(1), m => m.available && m.sceneName == scene);
		// One launched match counts as one play in PlayerPrefs.
		Assert.Equal(1, PlayerPrefs.GetInt("playCount"));
	}

	[Fact]
	public void PlayOnALockedMapOpensTheStoreAndUnderTwoPlayersIsRefused() {
		AtPlayers("tap Arenas", "wait 1.2");
		BrowseTo("TimeBattle");
		Assert.True(Saw("[text] LblArenaName: [LOCKED] TIME BATTLE"));
		Type("tap Play");
		// Play on a locked map sends the lobby to the store, opened at that map's pack.
		Assert.Equal(GameLobby.MenuLocations.Store, GameLobby.menuLoc);
		Assert.True(Saw("[text] LblMapPack: Clockwork Pack"));
		Type("tap Cancel");
		BrowseTo("TheDice");
		// With no players joined, Play only sounds TurnOver: no scene loads and no play is
		// counted.
		Type("tap Play", "wait 1.2");
		Assert.True(Saw("[sound] sfx_TurnOver"));
		Assert.Equal("__GameLobby", Application.loadedLevelName);
		Assert.Equal(0, GameLobby.playCount);
	}

	[Fact]
	public void PlayCountStopsAtFive() {
		// The count is seeded at 5, and a launch leaves it at 5.
		Boot(5);
		Type("tap Start", "wait 1.2", "tap Shuttle0/JoinAI", "tap Shuttle1/JoinAI", "tap Arenas", "wait 1.2");
		BrowseTo("BoomSumo");
		Type("tap Play", "wait 1.2");
		Assert.True(Saw("[scene] Boom Sumo"));
		Assert.Equal(5, PlayerPrefs.GetInt("playCount"));
	}

	[Fact]
	public void StoreAsksBillingWhichAnswersUnpaid() {
		AtPlayers("tap Arenas", "wait 1.2", "tap Store");
		Assert.Equal(GameLobby.MenuLocations.Store, GameLobby.menuLoc);
		Type("tap OpenMapPackStore", "tap BackwardMapPack", "tap BuyMapPack", "tap UnlockAllArenas", "tap RestorePurchases", "tap ForwardMapPack", "tap ReturnToLevelSelection");
		Assert.True(Saw("[text] LblMapPack: Arcade Pack") && Saw("[text] LblMapPack: Clockwork Pack"));
		// Billing answers unpaid by default, and restoring finds nothing to restore.
		Assert.True(Saw("[log] Purchase of pack_arcade was not paid") && Saw("[log] Purchase of all_arenas was not paid") && Saw("[log] No purchases to restore"));
		// Unpaid purchases leave the maps locked, and returning to the level selection closes the
		// pack store.
		Assert.False(Map("Pinball").available || Map("TimeBattle").available);
		Assert.False(GameObject.Find("MapPackStore"));
		Type("tap Cancel");
		Assert.Equal(GameLobby.MenuLocations.Lobby, GameLobby.menuLoc);
		Assert.False(GameObject.Find("StoreMenu"));
		NoErrors();
	}

	[Fact]
	public void ApprovedPurchasesUnlockTheirMapsAndStayUnlocked() {
		AtPlayers("tap Arenas", "wait 1.2", "tap Store", "tap OpenMapPackStore", "tap ForwardMapPack");
		// The arcade purchase is approved before the tap, so BuyMapPack succeeds; the pack unlocks
		// Pinball and Hockey but not TimeBattle.
		Billing.Approve("pack_arcade");
		Type("tap BuyMapPack");
		Assert.True(Saw("[text] LblMapPack: [OWNED] Arcade Pack"));
		Assert.True(Map("Pinball").available && Map("Hockey").available);
		Assert.False(Map("TimeBattle").available);
		// The lobby built again (after a match) unlocks what billing owns.
		Host.Start("__GameLobby");
		Host.Step(2);
		Assert.True(Map("Hockey").available);
		Assert.False(Map("TimeBattle").available);
		Billing.Approve("all_arenas");
		Type("tap Store", "tap UnlockAllArenas");
		// The all-arenas purchase unlocks every map and counts one purchase.
		Assert.All(GameData.gd.maps, m => Assert.True(m.available));
		Assert.Equal(1, GameStore.gs.allArenas.purchased);
	}

	[Fact]
	public void CameraMovesBetweenMenusThroughClipEvents() {
		Boot();
		Type("tap Options", "tap CloseOptions", "tap Start");
		Assert.True(Saw("[animator] Main Camera: StartToOptions") && Saw("[animator] Main Camera: OptionsToStart") && Saw("[animator] DoorLeft: DoorLeftClose"));
		Assert.True(Saw("[animator] Main Camera: StartToPlayers") && Saw("[animator] DoorRight: DoorRight") && Saw("[sound] Doors"));
		// The shuttle views stay off until 2.2 s later, when the move to the players has ended.
		Assert.False(CameraManager.instance.displayShuttles);
		Type("wait 2.2");
		Assert.True(Saw("[animator] Cam3: Shuttle3StartToPlayers") && Saw("[animator] ShuttlesStage: FadeOut"));
		Assert.True(CameraManager.instance.displayShuttles && CameraManager.instance.shuttleCam[3].enabled);
		Type("tap Arenas", "wait 1.2");
		Assert.True(Saw("[animator] ShuttlesStage: FadeIn") && Saw("[animator] Main Camera: RearPlayersToArena"));
		// Arenas turns the shuttle views off again, including shuttle 0's camera.
		Assert.False(CameraManager.instance.displayShuttles || CameraManager.instance.shuttleCam[0].enabled);
		Type("tap ReturnToPlayers", "wait 1.2", "tap ReturnToMenu", "wait 1.2");
		Assert.True(Saw("[animator] Cam0: Shuttle0ArenaToRearPlayers") && Saw("[animator] Main Camera: SetToPlayers") && Saw("[animator] Main Camera: PlayersToStart"));
		// Over the whole walk the left door closes exactly twice.
		Assert.Equal(2, Host.output.Count(l => l == "[animator] DoorLeft: DoorLeftClose"));
		Type("tap QuitApp");
		Assert.True(Saw("[quit]"));
		Application.quit = false;
		NoErrors();
	}
}
