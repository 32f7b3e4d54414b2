/*
 * Holds the list of purchasable episodes and the one currently selected, and converts level
 * numbers between a global count and a count local to the selected episode by skipping the levels
 * of earlier episodes. The list has a single entry at index 0 and is reached through a lazily
 * created shared instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class EpisodesManager
{
    /// <summary>
    /// Pairs a store product identifier with the index of its purchase flag in the save data.
    /// Purchased reads that flag again on every access.
    /// </summary>
    public class GameContent
    {
        public GameContent(string productidentifier, int index, string metagoal)
        {
            ProductIdentifier = productidentifier;
            SaveGameIndex = index;
            MetaGoalName = metagoal;
        }

        public string ProductIdentifier { get; private set; }
        public int SaveGameIndex { get; private set; }
        public bool Purchased
        {
            get
            {
                return SaveGameGlobals.Instance.DLCPurchased[SaveGameIndex] == 1;
            }
        }
        public string MetaGoalName { get; private set; }

        public override string ToString()
        {
            return ProductIdentifier;
        }
    }

    public List<GameContent> ContentList = new List<GameContent>
    {
        new GameContent(ConfigSwitcher.BuildConfig.FreemiumProductIdentifier, 0, "Normal"),
    };

    private GameContent mSelectedContent;
    public GameContent SelectedContent
    {
        get
        {
            return mSelectedContent;
        }
        private set
        {
            mSelectedContent = value;
        }
    }

    private static EpisodesManager mInstance = null;
    public static EpisodesManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new EpisodesManager();
            }
            return mInstance;
        }
    }

    public void SelectContent(GameContent content)
    {
        mSelectedContent = content;
    }

    public static int AdjustLevelWithEpisodes(int level)
    {
        return AdjustLevelWithEpisodes(level, false);
    }

    public static int RevertLevelAdjustment(int level)
    {
        return AdjustLevelWithEpisodes(level, true);
    }

    /// <summary>
    /// Level editor and viewer builds return the level unchanged. Otherwise, for each episode
    /// before the selected one, that episode's MaxLevel plus its bonus level count is subtracted,
    /// or added back when reverting. For example, with selected index 1 and episode 0 having
    /// MaxLevel 30 and 2 bonus levels, 35 becomes 3, and reverting 3 gives 35. SelectedContent must
    /// be set first.
    /// </summary>
    static int AdjustLevelWithEpisodes(int level, bool RevertAdujting)
    {
        if (ConfigSwitcher.IsLevelEditor || ConfigSwitcher.IsLevelViewer)
        {
            return level;
        }

        int weight = 1;
        if (RevertAdujting)
        {
            weight = -1;
        }

        int i = Instance.SelectedContent.SaveGameIndex;
        for (int j = 0; j < i; j++) {
            level -= ProgressManager.Episodes[Instance.ContentList[j].ProductIdentifier].MaxLevel * weight;
            level -= ProgressManager.Episodes[Instance.ContentList[j].ProductIdentifier].BonusLevels.Count * weight;
        }

        return level;
    }
}
