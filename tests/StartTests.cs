using UnityEngine;
using Xunit;

// The start: boot scene, logo movie, banner, title screen, tutorial or world map, exit prompt.
public class StartTests
{
	const string Play_button = "tap 736 246";

	[Fact]
	public void BootPlaysTheLogoMovieShowsTheBannerAndReachesTheTitle()
	{
		Play.Start();
		var lines = Play.Run("wait 360", "screen");
		Assert.Contains("[audio] RenneNix Intro", Player.Printed);
		Assert.Contains("[device] movie CNGamesLogo.m4v", lines);
		int shown = lines.IndexOf("[ads] banner shown"), hidden = lines.IndexOf("[ads] banner hidden");
		Assert.True(shown >= 0 && hidden > shown);
		Assert.Contains("scene Main", lines);
		Assert.Contains("button Skewed Button at 736 246", lines);
		Assert.Contains("text \"" + Data.Instance.Text.misc["play-game"] + "\"", lines);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void PlayWithNoSaveStartsTheTutorial()
	{
		Play.Start();
		Play.Run("wait 360", Play_button, "wait 100");
		Assert.Equal("Game", Player.ActiveScene);
		Assert.Equal(Game.Type.Tutorial, Data.game_type);
		Assert.Equal(0, Data.world_idx);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void PlayWithASaveOpensTheWorldMap()
	{
		Play.Start(Play.Save("A_exists 1"));
		var lines = Play.Run("wait 360", Play_button, "wait 60", "screen");
		Assert.Equal("Main", Player.ActiveScene);
		Assert.Contains("text \"WORLD SELECT\"", lines);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void EscapeOnTheMainMenuAsksBeforeQuitting()
	{
		Play.Start(Play.Save("A_exists 1"));
		var prompt = Play.Run("wait 360", Play_button, "wait 60", "key escape", "wait 20", "screen");
		Assert.Contains("text \"Are you sure you want to exit?\"", prompt);
		Assert.Contains("button Skewed Button at 1048 1106 \"" + Data.Instance.Text.misc["nevermind"] + "\"", prompt);
		var closed = Play.Run("tap 1048 1106", "wait 20", "screen");
		Assert.DoesNotContain("text \"Are you sure you want to exit?\"", closed);
		Assert.False(Player.Quit);
		Play.Run("key escape", "wait 20", "tap 423 1106", "wait 5");
		Assert.True(Player.Quit);
		Assert.Empty(Player.Errors);
	}
}
