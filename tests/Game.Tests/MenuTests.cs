/*
 * Plays the main menu's Play with no profile. The name screen refuses an empty name and an
 * over-long one, then accepts a shorter one. A second run on the same data folder finds that name
 * as the current profile.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	private static string Label(string name) { return GameObject.Find(name).GetComponent<TextLabel>().Text; }

	[Fact]
	public void PlayWithNoProfileAsksANameAndKeepsTheProfile()
	{
		string data;
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			// Kept so that the second run starts on the same saved files.
			data = run.DataPath;
			run.Until(() => BootTests.Title() == "Main Menu", 600, "main menu");
			run.Click(820, 184);
			run.Until(() => BootTests.Title() == "Profiles", 30, "name screen");
			// The default name erased, then a name over 8 characters: both refused.
			Input.AddInputString("\b\b\b\b\b\b\b");
			run.Frames(2);
			Input.AddInputString("Annabelle12");
			run.Frames(2);
			Assert.Equal("The name cannot be empty.", Label("Error").Replace("\n", " "));
			Assert.Contains("OK (off)", BootTests.Buttons());
			Input.AddInputString("Ann!");
			run.Frames(2);
			run.Click(820, 376);
			// Only the three letters may appear before the line break, so the typed punctuation
			// mark must not reach the name.
			run.Until(() => Label("ProfileLabel").StartsWith("Ann\n"), 30, "profile Ann");
			Assert.DoesNotContain("[Exception]", run.Log);
		}
		using (GameRun run = new GameRun(data).Start("AppInit"))
		{
			run.Until(() => BootTests.Title() == "Main Menu", 600, "main menu after a restart");
			Assert.Equal("Ann", SaveGameGlobals.Instance.CurrentProfile.ProfileName);
			Assert.Contains("Change Profile", BootTests.Buttons());
			Assert.DoesNotContain("[Exception]", run.Log);
		}
	}
}
