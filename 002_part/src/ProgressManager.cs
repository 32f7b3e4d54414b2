using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progress rules over the current profile's save, for the episode selected with
/// SetCurrentEpisode. Level numbers are the episode's own (EpisodesManager.AdjustLevelWithEpisodes).
/// Each episode is read from its world-map files Configs/Episode_&lt;save slot&gt;/*OnWorldmap:
/// sections with an ID and, where a level unlocks the entry, that LEVEL.
/// </summary>
public static class ProgressManager
{
    public class Episode
    {
        public readonly string ProductIdentifier;
        public readonly int SaveGameIndex;
        /// <summary>
        /// Highest regular level; bonus levels are numbered after it.
        /// </summary>
        public readonly int MaxLevel;
        public readonly int MaxCinematics;
        /// <summary>
        /// Bonus level number to the level that must be completed to unlock it.
        /// </summary>
        public readonly Dictionary<int, int> BonusLevels;
        public readonly int[] CinematicLevels;
        public readonly int[] SpecialBuildingLevels;
        public readonly int[] RoadLevels;
        public readonly int[] CityNames;

        public Episode(EpisodesManager.GameContent content)
        {
            ProductIdentifier = content.ProductIdentifier;
            SaveGameIndex = content.SaveGameIndex;
            foreach (int level in ReadLevels("LevelOnWorldmap").Keys)
            {
                MaxLevel = Mathf.Max(MaxLevel, level);
            }
            BonusLevels = ReadLevels("LevelBonusOnWorldmap");
            CinematicLevels = ReadList("CinematicOnWorldmap");
            MaxCinematics = CinematicLevels.Length;
            SpecialBuildingLevels = ReadList("SpecialBuildingsOnWorldmap");
            RoadLevels = ReadList("RoadOnWorldmap");
            CityNames = ReadList("CityNameOnWorldmap");
        }

        /// <summary>
        /// ID to LEVEL (0 when absent) of every section of the file.
        /// </summary>
        private Dictionary<int, int> ReadLevels(string file)
        {
            Dictionary<int, int> levels = new Dictionary<int, int>();
            TextAsset text = AssetLoader.Load<TextAsset>("Configs/Episode_" + SaveGameIndex + "/" + file);
            if (text == null)
            {
                return levels;
            }
            int id = 0;
            int level = 0;
            foreach (Node node in ConfigManager.getConfig(text))
            {
                if (node is EndSectionNode)
                {
                    levels[id] = level;
                    level = 0;
                }
                else if (node is IntNode && node.name == "ID")
                {
                    id = (node as IntNode).intValue;
                }
                else if (node is IntNode && node.name == "LEVEL")
                {
                    level = (node as IntNode).intValue;
                }
            }
            return levels;
        }

        /// <summary>
        /// The LEVEL of IDs 1 to N, at index ID - 1.
        /// </summary>
        private int[] ReadList(string file)
        {
            Dictionary<int, int> levels = ReadLevels(file);
            int[] list = new int[levels.Count];
            foreach (KeyValuePair<int, int> entry in levels)
            {
                list[entry.Key - 1] = entry.Value;
            }
            return list;
        }
    }

    /// <summary>
    /// The selected episode and the current profile's progress in it.
    /// </summary>
    public class EpisodeProgress
    {
        public readonly Episode episode;

        public EpisodeProgress(Episode episode)
        {
            this.episode = episode;
        }

        /// <summary>
        /// Cinematics are unlocked in order, each once its LEVEL is completed (0: from the start).
        /// </summary>
        public int HighestCinematicPlayable
        {
            get
            {
                int count = 0;
                while (count < episode.MaxCinematics && episode.CinematicLevels[count] <= HighestLevelCompleted)
                {
                    ++count;
                }
                return count;
            }
        }

        public bool IsCinematicPlayed(int cinematic)
        {
            return Current.CinematicPlayed[cinematic] == 1;
        }

        public void OnCinematicPlayed(int cinematic)
        {
            Current.CinematicPlayed[cinematic] = 1;
            Current.Save();
        }

        public bool LastLevelGoldJustUnlocked
        {
            get { return Current.LastLevelGoldJustUnlocked; }
        }
    }

    public static class Progress
    {
        public static bool IsLevelCompleted(int level)
        {
            return Current.LevelCompleted[level] == 1;
        }

        public static bool IsLevelNeverSeenOnWorldMap(int level)
        {
            return Current.LevelSeenOnWorldMap[level] == 0;
        }

        public static bool IsLevelWonWithGold(int level)
        {
            return Current.Medal[level] == (int)MedalEnum.Gold;
        }

        public static bool IsLevelWonWithSilver(int level)
        {
            return Current.Medal[level] == (int)MedalEnum.Silver;
        }

        public static bool IsLevelWonWithBronze(int level)
        {
            return Current.Medal[level] == (int)MedalEnum.Bronze;
        }
    }

    private static Dictionary<string, Episode> mEpisodes;

    /// <summary>
    /// Every content of EpisodesManager by product identifier, read on first use.
    /// </summary>
    public static Dictionary<string, Episode> Episodes
    {
        get
        {
            if (mEpisodes == null)
            {
                mEpisodes = new Dictionary<string, Episode>();
                foreach (EpisodesManager.GameContent content in EpisodesManager.Instance.ContentList)
                {
                    mEpisodes[content.ProductIdentifier] = new Episode(content);
                }
            }
            return mEpisodes;
        }
    }

    /// <summary>
    /// Size of the per-level save arrays: every level number of every episode, counted on from
    /// one episode to the next as EpisodesManager does.
    /// </summary>
    internal static int LevelSlots
    {
        get
        {
            int slots = 1;
            foreach (Episode episode in Episodes.Values)
            {
                slots += episode.MaxLevel + episode.BonusLevels.Count;
            }
            return slots;
        }
    }

    public static EpisodeProgress CurrentProgress { get; private set; }

    public static string DefaultEpisodeProductIdentifier
    {
        get { return EpisodesManager.Instance.ContentList[0].ProductIdentifier; }
    }

    private static SaveGameProfileEpisode Current
    {
        get { return SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode; }
    }

    /// <summary>
    /// Starts on the first content, so a level can be played before any menu picks one.
    /// </summary>
    public static void Init()
    {
        EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
        SetCurrentEpisode(DefaultEpisodeProductIdentifier);
    }

    public static void SetCurrentEpisode(string productIdentifier)
    {
        CurrentProgress = new EpisodeProgress(Episodes[productIdentifier]);
    }

    public static int HighestLevelCompleted
    {
        get { return Current.HighestLevelCompleted; }
    }

    /// <summary>
    /// The level after the highest one completed, up to the last regular level.
    /// </summary>
    public static int HighestLevelPlayable
    {
        get { return Mathf.Min(HighestLevelCompleted + 1, CurrentProgress.episode.MaxLevel); }
    }

    public static int LastLevelCompleted
    {
        get { return Current.LastLevelCompleted; }
    }

    /// <summary>
    /// Best time in seconds, 0 if the level was never completed.
    /// </summary>
    public static int GetBetterTime(int level)
    {
        return Current.levelTime[level];
    }

    /// <summary>
    /// Records the result; a medal or time only replaces a worse one. Returns true when the level
    /// is won with gold for the first time (a new building for My City).
    /// </summary>
    public static bool OnLevelCompleted(int level, MedalEnum medal, int time)
    {
        SaveGameProfileEpisode save = Current;
        bool newGold = medal == MedalEnum.Gold && save.Medal[level] != (int)MedalEnum.Gold;
        save.LevelCompleted[level] = 1;
        save.LastLevelCompleted = level;
        save.lastTime[level] = time;
        if (save.levelTime[level] == 0 || time < save.levelTime[level])
        {
            save.levelTime[level] = time;
        }
        save.Medal[level] = Mathf.Max(save.Medal[level], (int)medal);
        if (!IsBonusLevel(level))
        {
            save.HighestLevelCompleted = Mathf.Max(save.HighestLevelCompleted, level);
        }
        if (newGold)
        {
            save.LastLevelGoldJustUnlocked = true;
        }
        save.Save();
        return newGold;
    }

    public static bool IsBonusLevel(int level)
    {
        return CurrentProgress.episode.BonusLevels.ContainsKey(level);
    }

    public static bool HasUnlockedBonusLevel(int level)
    {
        return HighestLevelCompleted >= CurrentProgress.episode.BonusLevels[level];
    }

    /// <summary>
    /// The level a bonus level needs, 0 for a regular level.
    /// </summary>
    public static int GetLevelRequiredForBonus(int level)
    {
        int required;
        CurrentProgress.episode.BonusLevels.TryGetValue(level, out required);
        return required;
    }

    /// <summary>
    /// 1-based chapter of the level being played: the number of cinematics unlocked before it (a
    /// bonus level belongs to the chapter of the level it needs).
    /// </summary>
    public static int GetCurrentChapter()
    {
        int level = EpisodesManager.AdjustLevelWithEpisodes(LevelLoader.Instance.GetCurrentLevel());
        int required;
        if (CurrentProgress.episode.BonusLevels.TryGetValue(level, out required))
        {
            level = required;
        }
        int chapter = 0;
        foreach (int unlock in CurrentProgress.episode.CinematicLevels)
        {
            if (unlock < level)
            {
                ++chapter;
            }
        }
        return Mathf.Max(1, chapter);
    }

    /// <summary>
    /// Cheat: completes every regular level of every episode of the current profile.
    /// </summary>
    public static void UnlockAll()
    {
        foreach (KeyValuePair<string, SaveGameProfileEpisode> entry in SaveGameGlobals.Instance.CurrentProfile.Episodes)
        {
            int maxLevel = Episodes[entry.Key].MaxLevel;
            for (int level = 1; level <= maxLevel; ++level)
            {
                entry.Value.LevelCompleted[level] = 1;
                entry.Value.LevelSeenOnWorldMap[level] = 1;
            }
            entry.Value.HighestLevelCompleted = maxLevel;
            entry.Value.Save();
        }
    }

    public static int SpecialBuildingCount
    {
        get { return CurrentProgress.episode.SpecialBuildingLevels.Length; }
    }

    public static int GetSpecialBuildingLevel(int index)
    {
        return CurrentProgress.episode.SpecialBuildingLevels[index];
    }

    public static bool IsSpecialBuildingCompleted(int index)
    {
        return HighestLevelCompleted >= GetSpecialBuildingLevel(index);
    }

    public static int RoadCount
    {
        get { return CurrentProgress.episode.RoadLevels.Length; }
    }

    public static int GetRoadLevel(int index)
    {
        return CurrentProgress.episode.RoadLevels[index];
    }

    public static bool IsRoadCompleted(int index)
    {
        return HighestLevelCompleted >= GetRoadLevel(index);
    }

    /// <summary>
    /// Medals won out of all golds, in whole percent (rounded down), for the content in that save
    /// slot.
    /// </summary>
    public static string GetEpisodePercent(SaveGameProfile profile, int saveGameIndex)
    {
        int medals = 0;
        int total = 0;
        foreach (Episode episode in Episodes.Values)
        {
            if (episode.SaveGameIndex == saveGameIndex)
            {
                CountMedals(profile, episode, ref medals, ref total);
            }
        }
        return (total == 0 ? 0 : 100 * medals / total).ToString();
    }

    /// <summary>
    /// Medals won out of all golds over every episode; 0 without a profile.
    /// </summary>
    public static float GetProfileProgressPercent(SaveGameProfile profile)
    {
        int medals = 0;
        int total = 0;
        if (profile != null)
        {
            foreach (Episode episode in Episodes.Values)
            {
                CountMedals(profile, episode, ref medals, ref total);
            }
        }
        return total == 0 ? 0f : 100f * medals / total;
    }

    /// <summary>
    /// Adds the medal values (gold 3, silver 2, bronze 1) of the episode's regular and bonus levels,
    /// and 3 per level to the total.
    /// </summary>
    private static void CountMedals(SaveGameProfile profile, Episode episode, ref int medals, ref int total)
    {
        int levels = episode.MaxLevel + episode.BonusLevels.Count;
        for (int level = 1; level <= levels; ++level)
        {
            medals += profile.Episodes[episode.ProductIdentifier].Medal[level];
        }
        total += levels * (int)MedalEnum.Gold;
    }
}
