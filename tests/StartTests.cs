using System.Linq;
using UnityEngine;
using Xunit;

// The start: boot scene, logo movie, banner, title screen, main menu, exit prompt.
public class StartTests
{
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
		Assert.Contains("text \"" + Data.Instance.Text.misc["play-game"] + "\"", lines);
		Assert.Empty(Player.Errors);
	}
}
