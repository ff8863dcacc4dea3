using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;

// Widget scripts whose own rule runs on its own.
public class WidgetTests
{
	// The prompt's options slide in; tapping one calls its action with the menu's MotionActive,
	// so "nevermind" (count = 2, as Options and PauseMenu pass) closes the menu; the unused third option stays hidden.
	[Fact]
	public void ChoiceMenuCallsTheTappedOptionsActionWithItsMotionActive()
	{
		Player.Reset();
		Player.Out = TextWriter.Null;
		new GameObject("EventSystem").AddComponent<EventSystem>();
		GameObject canvas = new GameObject("Canvas");
		canvas.AddComponent<RectTransform>();
		canvas.AddComponent<Canvas>();
		ChoiceMenu menu = ChoiceMenu.New(canvas.transform);
		List<MotionActive> yes = new List<MotionActive>();
		menu.Reset("Delete?", new List<KeyValuePair<string, UnityAction<MotionActive>>> {
			new KeyValuePair<string, UnityAction<MotionActive>>("Yes", m => yes.Add(m)),
			new KeyValuePair<string, UnityAction<MotionActive>>("Nevermind", m => m.count = 2) });
		Play.Run("wait 60");

		List<string> buttons = Play.Run("screen").Where(l => l.StartsWith("button ")).ToList();
		Assert.Equal(2, buttons.Count);
		string At(string label)
		{
			string[] w = buttons.Single(l => l.EndsWith("\"" + label + "\"")).Split(' ');
			return "tap " + w[4] + " " + w[5];
		}

		Play.Run(At("Yes"));
		Assert.Equal(new[] { menu.GetComponent<MotionActive>() }, yes);
		Assert.True(menu.gameObject.activeSelf);

		Play.Run(At("Nevermind"), "wait 2");
		Assert.False(menu.gameObject.activeSelf);
		Assert.Single(yes);
		Assert.Empty(Player.Errors);
	}
}
