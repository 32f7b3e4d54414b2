using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game's achievements: registers them with the AchievementManager and keeps their state in
/// the current profile (SaveGameProfile.Achievements). Registration runs when the save is loaded
/// and again whenever the current profile changes.
/// </summary>
public static class GameAchievements
{
    /// <summary>
    /// Serializer over one profile; without a profile it gives the defaults and keeps nothing.
    /// </summary>
    private class ProfileSerializer : AchievementSerializer
    {
        public SaveGameProfile Profile;

        private void Save(string id, object value)
        {
            string text = System.Convert.ToString(value, CultureInfo.InvariantCulture), old;
            // Written through, as the achievement manager's last save comes from its OnDestroy when the player closes.
            if (Profile != null && (!Profile.Achievements.TryGetValue(id, out old) || old != text))
            {
                Profile.Achievements[id] = text;
                Profile.Save();
            }
        }

        private string Load(string id)
        {
            string value = null;
            if (Profile != null)
            {
                Profile.Achievements.TryGetValue(id, out value);
            }
            return value;
        }

        public void SaveLong(string ID, long value) { Save(ID, value); }
        public void SaveInt(string ID, int value) { Save(ID, value); }
        public void SaveFloat(string ID, float value) { Save(ID, value); }
        public void SaveBool(string ID, bool value) { Save(ID, value); }

        public long LoadLong(string ID, long defaultValue)
        {
            string value = Load(ID);
            return value == null ? defaultValue : long.Parse(value, CultureInfo.InvariantCulture);
        }

        public int LoadInt(string ID, int defaultValue)
        {
            string value = Load(ID);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public float LoadFloat(string ID, float defaultValue)
        {
            string value = Load(ID);
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }

        public bool LoadBool(string ID, bool defaultValue)
        {
            string value = Load(ID);
            return value == null ? defaultValue : bool.Parse(value);
        }
    }

    private static readonly ProfileSerializer mSerializer = new ProfileSerializer();
    private static Dictionary<string, Achievement> mAchievements;

    /// <summary>
    /// (Re)builds every achievement from the current profile's stored state. Does nothing until
    /// the AchievementManager object has woken.
    /// </summary>
    public static void Init()
    {
        if (AchievementManager.Instance == null)
        {
            Debug.LogWarning("GameAchievements: no AchievementManager yet");
            return;
        }
        if (AchievementManager.Instance.Serializer == null)
        {
            AchievementManager.Instance.Init(mSerializer);
            AchievementManager.Instance.SetLeaderboards(new Dictionary<string, Leaderboard>());
        }
        mSerializer.Profile = SaveGameGlobals.Instance.CurrentProfile;
        mAchievements = new Dictionary<string, Achievement>();
        Add(new CountAchievement("BonusUsed", 10, false));
        Add(new CountAchievement("EmptyMine", 10, false));
        Add(new CountAchievement("GoldFromTrees", 1000, false));
        Add(new CountAchievement("GoldSpent", 10000, false));
        Add(new CountAchievement("HarvestLemon", 20, false));
        Add(new CountAchievement("PayTraders", 10, false));
        Add(new CountAchievement("StoneSpent", 10000, false));
        Add(new CountAchievement("TopJoy", 100, false));
        Add(new CountAchievement("TreasuresOpened", 10, false));
        Add(new CountAchievement("WorkerStunned", 10, false));
        Add(new SingleTrigger("BankMaxed", false));
        Add(new SingleTrigger("FirstBonusUsed", false));
        Add(new SingleTrigger("FirstSpecialBuilding", false));
        Add(new SingleTrigger("NoMedal", false));
        Add(new SingleTrigger("PostFacebook", false));
        // Both sprucing sets, over any number of levels.
        Add(new SetTrigger<SpruceType>("BothMounts", new SpruceType[] { SpruceType.SpruceType_FirstSet, SpruceType.SpruceType_SecondSet }, true, false));
        // The four houses at their top state at once; BuildingManager rebuilds the set each pass.
        Add(new SetTrigger<BuildingTypeID>("HaveFour", new BuildingTypeID[] { BuildingTypeID.House01_State4, BuildingTypeID.House02_State4, BuildingTypeID.House03_State4, BuildingTypeID.House04_State4 }, false, false));
        AchievementManager.Instance.SetAchievements(mAchievements);
    }

    private static void Add(Achievement achievement)
    {
        mAchievements[achievement.ID] = achievement;
    }

    /// <summary>
    /// Makes sure the achievements belong to the profile that plays the level.
    /// </summary>
    public static void OnLevelWasLoaded(int level)
    {
        if (mAchievements == null || mSerializer.Profile != SaveGameGlobals.Instance.CurrentProfile)
        {
            Init();
        }
    }

    /// <summary>
    /// Stores every achievement's state in its profile, writes the profile and reports the
    /// progress to the platform.
    /// </summary>
    public static void Save()
    {
        if (mAchievements == null)
        {
            return;
        }
        foreach (Achievement achievement in mAchievements.Values)
        {
            achievement.SaveToProfile();
            achievement.ReportProgress();
        }
        if (mSerializer.Profile != null)
        {
            mSerializer.Profile.Save();
        }
    }
}
