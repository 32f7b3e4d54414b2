/*
 * Opens the label's url when a raycast hit is reported.
 */
using UnityEngine;

public class LabelClick : TextLabel
{
	public string url = string.Empty;

	public void OnHitByRayCast(int nbHits)
	{
		Application.OpenURL(url);
	}
}
