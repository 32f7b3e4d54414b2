using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player profile: name, scarabs, the level in progress (Gameplay) and the progress in each
/// episode. Public fields are what Save writes to Profile&lt;Index&gt;.txt (see SaveGames).
/// </summary>
public class SaveGameProfile
{
    public string ProfileName;
    public int Index;
    public int InGameMoney;
    /// <summary>
    /// 1 once the starting money boost has been given.
    /// </summary>
    public int HasReceiveBoost;
    public bool WentToPurchaseScreen;
    /// <summary>
    /// "None" (nothing to resume), "Started" (a save that did not finish) or "Completed".
    /// </summary>
    public string GameSaved = "None";
    public string GameSavedEpisode = string.Empty;
    public int GameStateLevelToLoad;
    public int GameStateEpisodeToLoad;
    /// <summary>
    /// Achievement states, kept by GameAchievements.
    /// </summary>
    public Dictionary<string, string> Achievements = new Dictionary<string, string>();

    public readonly Dictionary<string, SaveGameProfileEpisode> Episodes = new Dictionary<string, SaveGameProfileEpisode>();
    public readonly SaveGameProfileGameplay Gameplay;

    public SaveGameProfile(string name)
    {
        ProfileName = name;
        foreach (string productIdentifier in ProgressManager.Episodes.Keys)
        {
            Episodes[productIdentifier] = new SaveGameProfileEpisode(this, productIdentifier);
        }
        Gameplay = new SaveGameProfileGameplay(this);
    }

    /// <summary>
    /// The progress in the episode ProgressManager has selected.
    /// </summary>
    public SaveGameProfileEpisode CurrentEpisode
    {
        get { return Episodes[ProgressManager.CurrentProgress.episode.ProductIdentifier]; }
    }

    /// <summary>
    /// Only a save that ran to its end, for a level of a known episode, can be continued.
    /// </summary>
    public bool IsValidResume
    {
        get
        {
            return GameSaved == "Completed" && GameStateLevelToLoad > 0
                && GameStateEpisodeToLoad < EpisodesManager.Instance.ContentList.Count;
        }
    }

    public bool IsCorrupted { get; internal set; }

    internal string FileName(string part)
    {
        return "Profile" + Index + part + ".txt";
    }

    public void Save()
    {
        SaveGames.Write(this, FileName(string.Empty));
        IsCorrupted = false;
    }
}
