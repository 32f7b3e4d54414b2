/*
 * Maps each Platform to an ordered list of resource root folders, running from the most
 * platform-specific folder to Platform/Common. The desktop and tool entries share the PC folders,
 * and Android lists its own folder first and then reuses the iOS high-definition set.
 */
using System.Collections.Generic;

public static class ResourceRootFolders
{
    /// <summary>
    /// Shared by the three mobile entries, so one change switches all their audio folders together.
    /// It is declared before Folders, so it is already assigned when the arrays are built, and
    /// later changes do not alter those arrays.
    /// </summary>
    private static string iOSAudioUsed = "Platform/Stereo";

    /// <summary>
    /// Platform.None maps to null rather than an empty array, so a lookup for it yields null. The
    /// indexer throws KeyNotFoundException for a Platform missing from the dictionary.
    /// </summary>
    public static readonly Dictionary<Platform, string[]> Folders = new Dictionary<Platform, string[]>
    {
        { Platform.Mac, new string[] { 
            "Platform/OSX",
            "Platform/PC",
            "SpriteSets/PC",
            "SVN",
            "Platform/Stereo",
            "Platform/Common"
        } },
        { Platform.PC, new string[] { 
            "Platform/Windows", 
            "Platform/PC",
            "SpriteSets/PC",
            "SVN",
            "Platform/Stereo",
            "Platform/Common"
        } },
        { Platform.WindowsTool, new string[] { 
            "Tool",
            "Platform/Windows", 
            "Platform/PC",
            "SpriteSets/PC",
            "SVN",
            "Platform/Stereo",
            "Platform/Common"
        } },
        { Platform.Web, new string[] { 
            "Platform/Web", 
            "Platform/Windows", 
            "Platform/PC",
            "SpriteSets/PC",
            "SVN",
            "Platform/Stereo",
            "Platform/Common"
        } },
        { Platform.iPhone_HD, new string[] { 
            "Platform/iOS_HiDef", 
            "Platform/iOS", 
            "SpriteSets/iOS_HiDef",
            "Platform/Mobile",
            "SVN",
            iOSAudioUsed,
            "Platform/Common"
        } },
        { Platform.iPhone_LD, new string[] { 
            "Platform/iOS_LowDef", 
            "Platform/iOS", 
            "SpriteSets/iOS_LowDef",
            "Platform/Mobile",
            "SVN",
            iOSAudioUsed,
            "Platform/Common"
        } },
        { Platform.Android, new string[] { 
            "Platform/Android", 
            "Platform/iOS_HiDef",
            "Platform/iOS", 
            "SpriteSets/iOS_HiDef",
            "Platform/Mobile",
            "SVN",
            iOSAudioUsed,
            "Platform/Common"
        } },
        { Platform.None, null }
    };
}
