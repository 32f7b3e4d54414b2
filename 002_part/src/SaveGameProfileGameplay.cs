using UnityEngine;

/// <summary>
/// The level in progress, written by SceneSerializer and restored by LevelLoader. The record
/// arrays are filled in place (passed by ref), so they are sized ahead for the most objects a
/// level holds; only the first ...Count entries are read back. Public fields are what Save writes
/// to Profile&lt;i&gt;.Gameplay.txt (see SaveGames).
/// </summary>
public class SaveGameProfileGameplay
{
    private const int MaxRecords = 512;

    public float GameStateCurrentTime;
    public int GameStateGold;
    public int GameStateStone;
    public int GameStateAvailableWorkers;
    public int GameStateTotalWorkers;
    public int GameStateAvailablePriests;
    public int GameStateTotalPriests;
    public int GameStateJoy;
    public int GameStateFoodEgg;
    public int GameStateStoneEgg;
    public int GameStateFastEgg;
    public int GameStateSlowEgg;
    public int GameStateBuildingCount;
    public int GameStateCharacterCount;
    public int GameStateCollectableCount;
    public string[] GameStateBuildings;
    public string[] GameStateCharacters;
    public string[] GameStateCollectables;
    public string GameStateUsedBonus;
    /// <summary>
    /// The selected bonus index as text, "-1" for none.
    /// </summary>
    public string GameStateSelectedBonus;
    public string GameStateScenarios;
    public string GameStateObjectiveEvent;
    public string GameStateSpruceUp;
    public string GameStateTimerStarted;

    private readonly SaveGameProfile mProfile;

    public SaveGameProfileGameplay(SaveGameProfile profile)
    {
        mProfile = profile;
        Erase();
    }

    /// <summary>
    /// Forgets the level in progress (in memory; the next Save writes it).
    /// </summary>
    public void Erase()
    {
        GameStateCurrentTime = 0f;
        GameStateGold = GameStateStone = GameStateJoy = 0;
        GameStateAvailableWorkers = GameStateTotalWorkers = GameStateAvailablePriests = GameStateTotalPriests = 0;
        GameStateFoodEgg = GameStateStoneEgg = GameStateFastEgg = GameStateSlowEgg = 0;
        GameStateBuildingCount = GameStateCharacterCount = GameStateCollectableCount = 0;
        GameStateBuildings = new string[MaxRecords];
        GameStateCharacters = new string[MaxRecords];
        GameStateCollectables = new string[MaxRecords];
        GameStateUsedBonus = string.Empty;
        GameStateSelectedBonus = "-1";
        GameStateScenarios = string.Empty;
        GameStateObjectiveEvent = string.Empty;
        GameStateSpruceUp = string.Empty;
        GameStateTimerStarted = false.ToString();
    }

    public void Save()
    {
        SaveGames.Write(this, mProfile.FileName(".Gameplay"));
    }
}
