using UnityEngine;

/// <summary>
/// Makes the label's text open url when clicked. The collider and LabelClick component are added
/// only in Recreate, so Awake alone does not make it clickable.
/// </summary>
public class TextLabelClickable : TextLabel
{
	public string url = string.Empty;
	
	public override void Recreate ()
	{
		base.Recreate();
		
		buttonText.AddComponent<BoxCollider>();
    	LabelClick links = buttonText.AddComponent<LabelClick>();
        links.url = url;
	}
}
