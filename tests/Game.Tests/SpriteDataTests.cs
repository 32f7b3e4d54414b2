using Xunit;

// The sprite sheets hold the names the code asks for: the magnifying glass bought before level 7 puts its
// bouncing arrow over the treasure once the level clock starts (a priest sent to the house's rent).
public class SpriteDataTests
{
	[Fact]
	public void MagnifyingGlassPutsItsArrowOverTheTreasure()
	{
		GameRun run = LevelRestTests.Play(7);
		run.Until(() => ConsumablesManager.IsVisible, 300, "bonus screen");
		run.Frames(60);
		run.Click(512, 394);
		run.Click(512, 581);
		Building treasure = System.Linq.Enumerable.First(BuildingManager.Instance().GetBuildings(), b => b.GetBuildingInfo().isTreasure);
		run.Until(() => LevelRestTests.At(46, 45).CurrentState is Building.WaitRentState, 900, "rent ready");
		LevelRestTests.ClickAt(run, 46, 45);
		run.Until(() => treasure.MagnifyingGlass != null || run.Log.Contains("[Exception]"), 300, "glass used");
		Assert.DoesNotContain("[Exception]", run.Log);
		Assert.Equal("tuto1_arrow_double", treasure.MagnifyingGlass.Name);
		LevelRestTests.Done(run);
	}
}
