/*
 * Boots the game from AppInit and checks it settles on the main menu: the scene and title are
 * polled frame by frame, then the visible buttons and the captured log are checked.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BootTests
{
	// The menu's title and its buttons' labels, sorted ("(off)" when disabled), as MenuManager shows them.
	internal static string Title() { GameObject t = GameObject.Find("Title"); return t == null ? null : t.GetComponent<TextLabel>().Text; }

	internal static List<string> Buttons()
	{
		List<string> labels = new List<string>();
		foreach (Button b in Object.FindObjectsOfType(typeof(Button)))
			if (b.enabled) labels.Add(b.textLabel.Text + (b.ButtonIsEnable ? "" : " (off)"));
		labels.Sort();
		return labels;
	}

	[Fact]
	public void BootReachesTheMainMenu()
	{
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			run.Until(() => Application.loadedLevelName == "Menu" && Title() == "Main Menu", 600, "main menu");
			// The expected labels are in the order Buttons sorts them, with the disabled Change
			// Profile carrying its (off) suffix.
			Assert.Equal(new[] { "Change Profile (off)", "Play", "Quit", "Settings" }, Buttons());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}
}
