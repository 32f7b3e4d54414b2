/*
 * Extends MobileSettings with iOS platform, device and OS version enums plus a version TextAsset.
 */
using UnityEngine;

public class iOSSettings : MobileSettings {
	public EditorEnums.iOSTargetPlatform targetPlatform;
	public EditorEnums.iOSTargetDevice targetDevice;
	public EditorEnums.iOSTargetOSVersion targetOSVersion;
	
	public TextAsset versionFile;
}
