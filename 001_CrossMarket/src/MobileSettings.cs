/*
 * Holds shared mobile build data: a product name, a bundle identifier, a default orientation and
 * per-orientation autorotation flags, with only the two landscape flags enabled by default.
 */
using UnityEngine;

public class MobileSettings : MonoBehaviour {
	public string productName;
	public string bundleID = "com.Company.Product";
	public EditorEnums.UIOrientation defaultOrientation = EditorEnums.UIOrientation.AutoRotation;
	
	public bool allowedAutorotateToPortrait;	
	public bool allowedAutorotateToPortraitUpsideDown;
	public bool allowedAutorotateToLandscapeRight = true;
	public bool allowedAutorotateToLandscapeLeft = true;	
}
