using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings and purchases shared by every profile, and the profiles themselves. Public fields are
/// what Save writes to Globals.txt (see SaveGames).
/// </summary>
public class SaveGameGlobals
{
    private static SaveGameGlobals mInstance;
    // Loaded on first use where no AppInit ran before (the level editor's LevelEditorInit).
    public static SaveGameGlobals Instance { get { if (mInstance == null) SaveGames.Init(); return mInstance; } internal set { mInstance = value; } }

    public int MusicVolume = 10;
    public int SoundVolume = 10;
    /// <summary>
    /// Empty until LocalizationManager stores the device language.
    /// </summary>
    public string Language = string.Empty;
    public bool Fullscreen;
    /// <summary>
    /// 1 for each content save slot (EpisodesManager.GameContent.SaveGameIndex) bought.
    /// </summary>
    public int[] DLCPurchased;
    /// <summary>
    /// 0 not asked yet, 1 rated, -1 refused.
    /// </summary>
    public int HasRatedGame;
    /// <summary>
    /// Indexed like GlobalConfig.FacebookChapterPictures; slot 0 is also the connection post.
    /// </summary>
    public int[] HasPostedOnFacebook = new int[GlobalConfig.FacebookChapterPictures.Length];
    public int PlayerWantsGameCenter = 1;
    public int HasEnteredEmailGame;
    public int TotalSoftCashBought;
    public int SoftCashReward;
    public bool ShowDiscountInMarket = true;
    public int CurrentProfileIndex;

    public readonly Dictionary<int, SaveGameProfile> Profiles = new Dictionary<int, SaveGameProfile>();

    public SaveGameGlobals()
    {
        int slots = 0;
        foreach (EpisodesManager.GameContent content in EpisodesManager.Instance.ContentList)
        {
            slots = Mathf.Max(slots, content.SaveGameIndex + 1);
        }
        DLCPurchased = new int[slots];
    }

    /// <summary>
    /// The build decides: a freemium build stays freemium whatever is bought (1 or 0).
    /// </summary>
    public int isFreemium
    {
        get { return ConfigSwitcher.BuildConfig.isFreemium ? 1 : 0; }
    }

    public SaveGameProfile CurrentProfile { get; set; }

    public bool IsCorrupted { get; internal set; }

    public void Save()
    {
        SaveGames.Write(this, "Globals.txt");
        IsCorrupted = false;
    }
}
