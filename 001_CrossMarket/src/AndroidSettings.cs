/*
 * Extends MobileSettings with Android graphics, SDK and device enum choices, a loader flag that
 * defaults to false, and two manifest asset references, all of them inspector-set data.
 */
using UnityEngine;

public class AndroidSettings : MobileSettings {
	public EditorEnums.AndroidTargetGraphics targetGraphics;
	public EditorEnums.AndroidSdkVersions sdkVersions; 
	public EditorEnums.AndroidTargetDevice targetDevice;
	public bool useLoader = false;
	public Object loaderManifest;
	public Object standaloneManifest;
}
