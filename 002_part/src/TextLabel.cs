/*
 * A text label that instantiates a TextMesh prefab as a child on Awake and keeps its text, scale,
 * position and colour in step with its public fields. When textFromLocal is set, the assigned text
 * is a locale ID whose localized string and font scale are used. Otherwise characterSize sets the
 * scale. Disabled shows a grey version of the colour, and Recreate rebuilds the mesh from the
 * current fields.
 */
using UnityEngine;

public class TextLabel : MonoBehaviour {
	public string text = string.Empty;
	public int characterSize = 28;
	public Vector2 position = new Vector2(0,0);
    public string textMeshPrefab = "Prefabs/ButtonText";
	public Color color = new Color(1,1,1,1);
	public bool textFromLocal = false;
	public Material material;
	public Font font;
	public bool WrapText = false;
	public float MaxWidth;
	
	protected GameObject buttonText;
	
	StringSizePair local;

	public TextMesh textMesh
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Example: a characterSize of 28 gives a scale of 0.28. Localized text ignores characterSize
	/// and uses the entry's own scale.
	/// </summary>
	float LocalizationSize()
	{
		if(textFromLocal)
		{
			return local.FontScale();
		}
		else
		{
			return characterSize / 100f;
		}
	}

	void InvalidateTextWrapping()
	{
		if(WrapText == true)
		{
			StringUtils.WrapText(textMesh,MaxWidth);
		}
	}
	
	void RepositionAndResize()
	{
		float scale = LocalizationSize();
        buttonText.transform.localScale = new Vector3(scale, scale, 1);
		buttonText.transform.localPosition = new Vector3(position.x, position.y, 0);
		InvalidateTextWrapping();
	}

	public string Text
	{
		get
		{
			return textMesh.text;
		}
		set
		{
		    if(textFromLocal)
			{
				// The value is a locale ID here. Any "PROFILENAME" in the result is replaced by
				// the current profile's name.
				local = LocalizationManager.GetLocalizedText(value);
				textMesh.text = local.str;
				if (textMesh.text.Contains ("PROFILENAME")) {
					textMesh.text = textMesh.text.Replace("PROFILENAME",SaveGameGlobals.Instance.CurrentProfile.ProfileName);
				}
			}
			else
			{
            	    textMesh.text = value;
			}
			// Runs after each text change, because wrapping and scale depend on the new string.
			RepositionAndResize();
		}
	}

	public Color Color
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
			textMesh.renderer.material.color = color;
		}
	}

	public bool TextFromLocal
	{
		get
		{
			return textFromLocal;
		}
		set
		{
			// Takes effect only on the next assignment to Text.
			textFromLocal = value;
		}
	}

	public bool Disabled
	{
		set
		{
			if (textMesh != null)
			{
				// Ghost the text
				if (value)
				{
					// Grey is the dot product of RGB with the weights 0.3, 0.59 and 0.11, keeping
					// alpha. Pure red gives 0.3 grey. The stored color is kept so re-enabling can
					// restore it.
					Vector3 rgbColor = new Vector3(color.r, color.g, color.b);
					Vector3 vecLumi =  new Vector3(0.3f, 0.59f, 0.11f);
					float fGray = Vector3.Dot(rgbColor, vecLumi);
					
					textMesh.renderer.material.color = new Color(fGray, fGray, fGray, color.a);
				}
				else
				{
		       		textMesh.renderer.material.color = color;
				}
			}
		}
	}

	public bool Visible
	{
		set
		{
			textMesh.gameObject.active = value;
		}
	}

	// Use this for initialization
	void Awake ()
	{
		Init();
	}

	protected virtual void Init()
	{
        buttonText = GameObject.Instantiate(AssetLoader.Load<GameObject>(textMeshPrefab)) as GameObject;
        textMesh = buttonText.GetComponent<TextMesh>();
        textMesh.renderer.material = material;
        textMesh.renderer.material.color = color;
        textMesh.font = font;
        buttonText.transform.parent = gameObject.transform;
        buttonText.transform.localPosition = new Vector3(0, 0, 0);
        textMesh.gameObject.layer = buttonText.layer;
		// Goes through the Text setter, so the initial text is localized and laid out like any
		// later change.
		Text = text;
	}
	
	public virtual void Recreate()
	{
		if(buttonText != null){
			GameObject.Destroy(buttonText);
		}
		Init();
	}
}
