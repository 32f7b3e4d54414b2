using Xunit;

public class BootTests
{
	[Fact]
	public void BootReachesTheMainMenu()
	{
		using (GameRun run = new GameRun().Start("AppInit"))
		{
			run.Until(() => UnityEngine.Application.loadedLevelName == "Menu", 600, "scene Menu");
		}
	}
}
