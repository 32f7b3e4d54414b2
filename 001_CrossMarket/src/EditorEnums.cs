using UnityEngine;
using System;

/// <summary>
/// Mirrors editor build-setting enums as plain ints, so member values must stay as written, not
/// renumbered.
/// </summary>
public static class EditorEnums
{
	public enum AndroidSdkVersions
	{
		AndroidApiLevel6      =  6,
		AndroidApiLevel7      =  7,
		AndroidApiLevel8      =  8,
		AndroidApiLevel9      =  9,
		AndroidApiLevel10     = 10,
		AndroidApiLevel11     = 11,
		AndroidApiLevel12     = 12,
		AndroidApiLevel13     = 13,
		AndroidApiLevel14     = 14
	}

	// This enum has to match the one in EditorUserBuildSettings (BuildTargetPlatform)
	public enum BuildTarget
	{
		WebPlayer           = 6,
		WebPlayerStreamed   = 7,
		StandaloneWindows   = 5,
		StandaloneWindows64 = 19,
		StandaloneOSXIntel  = 4,
		Android = 13,
		StandaloneGLESEmu   = 14,
		NaCl				= 16,
		StandaloneLinux     = 17,
		FlashPlayer         = 18,
		Wii = 8,
		iPhone = 9,
		PS3 = 10,
		XBOX360 = 11,
	}

	/// <summary>
	/// Wii is 3 although declared after 7; declaration order carries no meaning here.
	/// </summary>
	public enum BuildTargetGroup
	{
		Unknown       = 0,
		Standalone    = 1,
		WebPlayer     = 2,
		iPhone        = 4,
		PS3           = 5,
		XBOX360       = 6,
		Android       = 7,
		Wii           = 3,
		GLESEmu       = 9, // used for requesting ShaderGenerator for Android emulation on windows
		FlashPlayer   = 12,
	}
	public enum NETVersion
	{
		NET_1_1 = 0, // .Net framework 1.1
		NET_2_1 = 1, // .Net framework 2.1 compatible
	}

	// set bits to pass multiple flags, eg. BuildOptions.AutoRunPlayer and BuildOptions.Development
	[Flags]
	public enum BuildOptions
	{
		/// <summary>
		/// Bit 1 (value 2) is unused, so Development (1) and AutoRunPlayer (4) do not overlap.
		/// </summary>
		StripDebugSymbols                  = 0,
		Development                        = 1,
		AutoRunPlayer                      = (1 << 2),
		ShowBuiltPlayer                    = (1 << 3),
		BuildAdditionalStreamedScenes      = (1 << 4),            // automatically add scenes and resources which are not part of the build yet (only available for projects with Pro and above license)
		AcceptExternalModificationsToPlayer = (1 << 5),           // Ignore subsequent custom/build_number changes
		InstallInBuildFolder               = (1 << 6),            // Install to "xcodeprojectpath/build" in the build location (iOS only)
		WebPlayerOfflineDeployment         = (1 << 7),            // DEPRECATED: This used option used for UnityLite, but obsolete in Unity 2.0
		ConnectWithProfiler                = (1 << 8),            // DEPRECATED: This used option is renamed in Unity 3.0 to ConnectToHost
		AllowDebugging                     = (1 << 9),            // When used in conjunction with ConnectToHost, script debugger will listen on ip / port
		SymlinkLibraries                   = (1 << 10),           // Symlink native libs in the build to make iteration faster
		UncompressedAssetBundle            = (1 << 11),           // Don't compress the data when creating the asset bundle
		ConnectToHost                      = (1 << 12),           // Connect to previously built player using host ip that is passed to the build
		DeployOnline                       = (1 << 13),           // Used internally only. If set, the build resources won't be copied. Note that the parameter Environment Variables is ignored as well.
		StripPhysics                       = (1 << 14),           // Strips out physics code and creates null interfaces when called
	};

	public enum StrippingLevel
	{
		Disabled = 0,
		StripAssemblies = 1,
		StripByteCode = 2,
		UseMicroMSCorlib = 3,
	}

	public enum ScriptCallOptimizationLevel
	{
		SlowAndSafe = 0,
		FastButNoExceptions = 1,
	}

	public enum ApiCompatibilityLevel
	{
		NET_2_0 = 1,
		NET_2_0_Subset = 2
	}

	public enum AndroidTargetDevice
	{
		ARMv7 = 0,
		ARMv6WithVFP = 1
	}

	public enum AndroidTargetGraphics
	{
		OpenGLES_1_x = 0,
		OpenGLES_2_0 = 1
	}

	public enum UIOrientation
	{
		Portrait = 0,
		PortraitUpsideDown = 1,
		LandscapeRight = 2,
		LandscapeLeft = 3,
		AutoRotation = 4,
	}

	public enum AspectRatio
	{
		AspectOthers = 0,
		Aspect4by3 = 1,
		Aspect5by4 = 2,
		Aspect16by10 = 3,
		Aspect16by9 = 4,
	}

	public enum iOSTargetDevice
	{
		iPhoneOnly = 0,
		iPadOnly = 1,
		iPhoneAndiPad = 2
	}

	/// <summary>
	/// Numbers skip (9, 11, 13, 15 absent), so a value between two members may be cast but has no
	/// name; Unknown sits far above them at 999.
	/// </summary>
	public enum iOSTargetOSVersion
	{
		Unknown = 999,
		iOS_3_0 = 4,
		iOS_3_1 = 5,
		iOS_3_1_2 = 6,
		iOS_3_1_3 = 7,
		iOS_3_2 = 8,
		iOS_4_0 = 10,
		iOS_4_1 = 12,
		iOS_4_2 = 14,
		iOS_4_3 = 16
	}

	/// <summary>
	/// Even numbers are device SDKs and the following odd number is the matching simulator SDK,
	/// e.g. iOS_4_2 = 14, iOSSimulator_4_2 = 15.
	/// </summary>
	public enum iOSSdkVersion
	{
		Unknown = 999,
		iOSLatest = 988,
		iOSSimulatorLatest = 989,
		iOS_4_0 = 10,
		iOSSimulator_4_0 = 11,
		iOS_4_1 = 12,
		iOSSimulator_4_1 = 13,
		iOS_4_2 = 14,
		iOSSimulator_4_2 = 15,
		iOS_4_3 = 16,
		iOSSimulator_4_3 = 17,
	}

	public enum iOSTargetPlatform
	{
		ARMv6 = 0,
		ARMv6AndARMv7 = 1,
		ARMv7 = 2
	}

	public enum iOSTargetResolution
	{
		Native = 0,
		Standard = 1,
		HD = 2,
	}

}
