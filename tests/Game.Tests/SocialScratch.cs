using UnityEngine;
using Xunit;

public class SocialScratch
{
	[Fact]
	public void Scratch()
	{
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			try {
			run.UntilLog("[Screen] Main Menu", 600);
			ModalScreen.CreateRewardScreen("REWARD_STARTING_BOOST", 20);
			run.UntilLog("[Dialog]", 10);
			run.Frames(60);
			run.Click(512, 589);
			run.UntilLog("[Dialog] closed", 30);
			ModalScreen.CreateModalScreen(ModalScreen.ScreenType.AskForGCConnect);
			run.Frames(20);
			run.Click(362, 544);
			run.Frames(20);
			} finally { System.IO.File.WriteAllText("/tmp/social/scratch.log", run.Log); }
		}
	}
}
