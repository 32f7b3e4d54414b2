using UnityEngine;

/// <summary>
/// A profile's progress in one episode. Arrays are indexed by level number (cinematic number for
/// CinematicPlayed) and sized for every level of every episode, so absolute numbers fit too.
/// Public fields are what Save writes to Profile&lt;i&gt;.Episode.&lt;product&gt;.txt (see SaveGames).
/// </summary>
public class SaveGameProfileEpisode
{
    public int[] LevelCompleted;
    /// <summary>
    /// A MedalEnum value: 3 gold, 2 silver, 1 bronze, 0 none.
    /// </summary>
    public int[] Medal;
    /// <summary>
    /// Best time in seconds, 0 while never completed.
    /// </summary>
    public int[] levelTime;
    public int[] lastTime;
    public int[] LevelSeenOnWorldMap;
    public int[] CinematicPlayed;
    public int HighestLevelCompleted;
    public int LastLevelCompleted;
    public int LastLevelPlayed = 1;
    public bool LastLevelGoldJustUnlocked;
    public bool CreditsShownAfterLastCinematic;
    public bool PyramidAlreadyUnlocked;

    private readonly SaveGameProfile mProfile;
    private readonly string mProductIdentifier;

    public SaveGameProfileEpisode(SaveGameProfile profile, string productIdentifier)
    {
        mProfile = profile;
        mProductIdentifier = productIdentifier;
        int size = ProgressManager.LevelSlots;
        LevelCompleted = new int[size];
        Medal = new int[size];
        levelTime = new int[size];
        lastTime = new int[size];
        LevelSeenOnWorldMap = new int[size];
        CinematicPlayed = new int[size];
    }

    public int GetGoldCount()
    {
        int count = 0;
        foreach (int medal in Medal)
        {
            if (medal == (int)MedalEnum.Gold)
            {
                ++count;
            }
        }
        return count;
    }

    public bool IsCorrupted { get; internal set; }

    public void Save()
    {
        SaveGames.Write(this, mProfile.FileName(".Episode." + mProductIdentifier));
        IsCorrupted = false;
    }
}
