/*
 * Holds compile and signing options as inspector strings and flags. Both steps are enabled by
 * default, and the signing identity and provisioning profile default to empty.
 */
using UnityEngine;

public class iOSCompile : MonoBehaviour
{
	public bool compileProject = true;
	public string compileLocation = "/Builds";
	public string compileOutput = "build/Game.app";
	public string compileTarget = "Unity-iPhone";
	public string compileConfig = "Release";
	
	public bool signProject = true;
	public string signLocation = "/Builds";
	public string signOutput = "Game.ipa";
	public string signSDK = "iphoneos";
	public string signIdentity = "";
	public string signProvisioningProfile = "";
}
