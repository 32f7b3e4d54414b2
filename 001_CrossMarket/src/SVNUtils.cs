using UnityEngine;
using System;
#if !(UNITY_EDITOR)
#endif

#if (UNITY_EDITOR)
using UnityEditor;
#endif

using System.Diagnostics;
using Debug = System.Diagnostics.Debug;

public class SVNUtils
{
    public static readonly string CinematicEditor_repository = "https://svn.example/svn/SqueletteRising/trunk/Tools/CinematicEditor/bin/Release";
    public const string ResourcesSpriteSetConfigs_repository = "https://svn.example/svn/PyramidRising2/trunk/dev/UnityResources/SpriteSets";
    public const string ResourcesSpriteSetGraphics_repository = "https://svn.example/svn/PyramidRising2/trunk/dev/UnityResources/Graphics";
    public const string Tools_repository = "https://svn.example/svn/SqueletteRising/trunk/Tools/TextureImporter/Tools";
    public const string SpriteSheetImport_repository = "https://svn.example/svn/PyramidRising2/trunk/graphic/SpriteSheets";
    public static string LevelAndConfigs_repository { get { return Environment.GetEnvironmentVariable("SVN_LEVELS_URL") ?? "https://svn.example/svn/PyramidRising2/trunk/dev/LevelEditor_Structure"; } }
    public const string SpriteSetTool_repository = "https://svn.example/svn/SqueletteRising/trunk/Tools/SpritesetViewer/SpriteSetMaker/bin/Release";

    public const string LevelsLocalSvnDirectory = "/SVN/Levels/";
    public const string RoadsLocalSvnDirectory = "/SVN/RoadMasks/";

    // Commands permitted.
    private enum SVN_Command
    {
        Checkout = 0,
        Update,
        CommitLevel,
        LockLevel,
        ForceLockLevel,
        UnlockLevel,
        AddLevel,
        DeleteLevel,
        RevertLevel,
        GetLockedFiles,
        MoveFile,
        CommitRoad,
        AddRoad,
        DeleteRoad
    };

    /// <summary>
    /// Checkout the latest SVN datas in the "SVN" directory.
    /// </summary>
    /// <param name="message">Message.</param>
    public static bool CheckoutSvnDatas(out string message)
    {
        return LaunchSvnClient(SVN_Command.Checkout, 0, out message, string.Empty, string.Empty);
    }

#if (UNITY_EDITOR)
	[MenuItem("Level Editor/0 - SVN/SVN_Checkout")]
    private static void CheckoutSvnDatasMenu()
    {
        string message;
        CheckoutSvnDatas(out message);
    }
#endif

    /// <summary>
    /// Update the SVN datas in the "SVN" directory.
    /// </summary>
    /// <param name="message">Message.</param>
    public static bool UpdateSvnDatas(out string message)
    {
        return LaunchSvnClient(SVN_Command.Update, 0, out message, string.Empty, string.Empty);
    }

#if (UNITY_EDITOR)
	[MenuItem("Level Editor/0 - SVN/SVN_Update")]
    private static void UpdateSvnDatasMenu()
    {
        string message;
        UpdateSvnDatas(out message);
    }
#endif

    /// <summary>
    /// Commit level changes.
    /// </summary>
    /// <returns><c>true</c>, if level was committed, <c>false</c>, otherwise.</returns>
    /// <param name="level">Level.</param>
    /// <param name="message">Message.</param>
    /// <param name="comment">Comment.</param>
    public static bool CommitLevel(int level, out string message, string comment)
    {
        return LaunchSvnClient(SVN_Command.CommitLevel, level, out message, comment, string.Empty);
    }

    /// <summary>
    /// Locks the level.
    /// </summary>
    /// <returns><c>true</c>, if level was locked, <c>false</c> otherwise.</returns>
    /// <param name="level">Level.</param>
    /// <param name="message">Message.</param>
    public static bool LockLevel(int level, bool steal, out string message)
    {
        if (steal)
            return LaunchSvnClient(SVN_Command.ForceLockLevel, level, out message, string.Empty, string.Empty);
        else
            return LaunchSvnClient(SVN_Command.LockLevel, level, out message, string.Empty, string.Empty);
    }

    /// <summary>
    /// Adds the level.
    /// </summary>
    /// <returns><c>true</c>, if level was added, <c>false</c> otherwise.</returns>
    /// <param name="level">Level.</param>
    /// <param name="message">Message.</param>
    public static bool AddLevel(int level, out string message)
    {
        return LaunchSvnClient(SVN_Command.AddLevel, level, out message, string.Empty, string.Empty);
    }

    /// <summary>
    /// Deletes the level.
    /// </summary>
    /// <returns><c>true</c>, if level was deleted, <c>false</c> otherwise.</returns>
    /// <param name="level">Level.</param>
    /// <param name="message">Message.</param>
    public static bool DeleteLevel(int level, out string message)
    {
        return LaunchSvnClient(SVN_Command.DeleteLevel, level, out message, string.Empty, string.Empty);
    }

    /// <summary>
    /// Gets the locked files.
    /// </summary>
    /// <returns><c>true</c>, if locked files was gotten, <c>false</c> otherwise.</returns>
    /// <param name="message">Message.</param>
    public static bool GetLockedFiles(out string message)
    {
        return LaunchSvnClient(SVN_Command.GetLockedFiles, 0, out message, string.Empty, string.Empty);
    }

    /// <summary>
    /// Unlocks the level.
    /// </summary>
    /// <returns><c>true</c>, if level was unlocked, <c>false</c> otherwise.</returns>
    /// <param name="level">Level.</param>
    /// <param name="message">Message.</param>
    public static bool UnlockLevel(int level, out string message)
    {
        return LaunchSvnClient(SVN_Command.UnlockLevel, level, out message, string.Empty, string.Empty);
    }

    /// <summary>
    /// Revert changes for the level.
    /// </summary>
    /// <returns><c>true</c>, if level was reverted, <c>false</c> otherwise.</returns>
    /// <param name="level">Level.</param>
    /// <param name="message">Message.</param>
    public static bool RevertLevel(int level, out string message)
    {
        return LaunchSvnClient(SVN_Command.RevertLevel, level, out message, string.Empty, string.Empty);
    }

    /// <summary>
    /// Move a file.
    /// </summary>
    /// <param name="from">From.</param>
    /// <param name="to">To.</param>
    /// <param name="message">Message.</param>
    public static bool MoveFile(string from, string to, out string message)
    {
        return LaunchSvnClient(SVN_Command.MoveFile, 0, out message, string.Empty, from + "|" + to);
    }
    /// <summary>
    /// Commit the level's road texture 
    /// </summary>
    public static bool CommitRoad(int level, out string message, string comment)
    {
        return LaunchSvnClient(SVN_Command.CommitRoad, level, out message, comment, string.Empty);

    }

    /// <summary>
    /// adds the level's road 
    /// </summary>
    public static bool AddRoad(int level, out string message)
    {
        return LaunchSvnClient(SVN_Command.AddRoad, level, out message, string.Empty, string.Empty);

    }

    /// <summary>
    /// Deletes he level's road texture 
    /// </summary>
    public static bool DeleteRoad(int level, out string message)
    {
        return LaunchSvnClient(SVN_Command.DeleteRoad, level, out message, string.Empty, string.Empty);
    }

    /// <summary>
    /// Runs the SVN command.
    /// </summary>
    /// <returns><c>true</c> if the SVN command succeeded; otherwise, <c>false</c>.</returns>
    /// <param name="command">SVN command.</param>
    /// <param name="level">Level number.</param>
    /// <param name="message">Output message.</param>
    /// <param name="comment">Comment.</param>
    private static bool LaunchSvnClient(SVN_Command command, int level, out string message, string comment , string arg)
    {
        message = string.Empty;

        switch (command)
        {
            case SVN_Command.Checkout:
                return RCS.Checkout(LevelAndConfigs_repository,Environment.CurrentDirectory+"/SVN");

            case SVN_Command.Update:
                return RCS.Update(Environment.CurrentDirectory + "/SVN");

            case SVN_Command.CommitLevel:
                return RCS.Commit(Environment.CurrentDirectory + LevelsLocalSvnDirectory + level.ToString() + ".txt", comment);

            case SVN_Command.LockLevel:
                return RCS.Lock(Environment.CurrentDirectory + LevelsLocalSvnDirectory + level.ToString() + ".txt");

            case SVN_Command.RevertLevel:
                return RCS.Revert(Environment.CurrentDirectory + LevelsLocalSvnDirectory + level.ToString() + ".txt");

            case SVN_Command.ForceLockLevel:
                return RCS.Lock(Environment.CurrentDirectory + LevelsLocalSvnDirectory + level.ToString() + ".txt", true);

            case SVN_Command.UnlockLevel:
                return RCS.Unlock(Environment.CurrentDirectory + LevelsLocalSvnDirectory + level.ToString() + ".txt");

            case SVN_Command.AddLevel:
                return RCS.Add(Environment.CurrentDirectory + LevelsLocalSvnDirectory + level.ToString() + ".txt");
			
			case SVN_Command.DeleteLevel:
				return RCS.Delete(Environment.CurrentDirectory + LevelsLocalSvnDirectory + level.ToString() + ".txt");

            case SVN_Command.GetLockedFiles:
                message = string.Join("\n", RCS.GetLockedFiles(LevelAndConfigs_repository+"/Levels").ToArray());
                return true;

            case SVN_Command.MoveFile:
                string[] args = arg.Split('|');
                return RCS.Move(args[0], args[1]);

            case SVN_Command.CommitRoad:
                return RCS.Commit(Environment.CurrentDirectory + RoadsLocalSvnDirectory + level.ToString() + ".png", comment);

            case SVN_Command.AddRoad:
                return RCS.Add(Environment.CurrentDirectory + RoadsLocalSvnDirectory + level.ToString() + ".png");

            case SVN_Command.DeleteRoad:
                return RCS.Delete(Environment.CurrentDirectory + RoadsLocalSvnDirectory + level.ToString() + ".png");

            default:
                return false;
        }
    }
}
