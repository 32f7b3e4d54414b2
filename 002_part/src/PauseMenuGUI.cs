/*
 * Builds a pause overlay when the component wakes: a column of four localized pause buttons, an
 * optional grid of seven cheat buttons when ConfigSwitcher.IsCheatEnabled is set, and a
 * translucent full-screen filter sprite behind them. Each button's action string is the name of an
 * enum member, and the enum value doubles as the array index, so the enums and these arrays must
 * stay aligned. The button objects are parented to this object and drawn in front of the filter.
 * FreeButton releases the sprite and every button, and it only works after Awake has run.
 */
using UnityEngine;

public class PauseMenuGUI : MonoBehaviour 
{
    private Button[] mCheatButtons;
    private string[] mCheatButtonsActionArray;

    private Button[] mPauseButtonArray;
    private string[] mPauseButtonActionArray;
    private string[] mPauseButtonTextArray;

    private Sprite mBackgroundSprite;
    
    private void Awake()
    {
        // Cheat buttons exist only when this flag is set, so mCheatButtons stays null otherwise.
        if (ConfigSwitcher.IsCheatEnabled)
        {
            mCheatButtons = new Button[7];
            // The action array must be filled before the loop, because each Init call and label
            // reads it by index.
            InitCheatButtons();
    		for(int i = 0; i < 7; ++i)
    		{
    			GameObject go = MonoBehaviour.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
    			go.AddComponent<InGamePauseMenuScript>();
    			mCheatButtons[i] = go.GetComponent<Button>();
                mCheatButtons[i].Init("button_pause_normal", "button_pause_down", "button_pause_rollover", "button_pause_normal",
                                   GetCheatButtonPosition(i), mCheatButtonsActionArray[i], 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton());
                // Cheat labels show the raw action name, and only pause buttons go through
                // localization.
                mCheatButtons[i].textLabel.Text = mCheatButtonsActionArray[i];
    			mCheatButtons[i].transform.parent = gameObject.transform;
    			// A Z of -900 is nearer than the filter's -890, which keeps the buttons in front
    			// of it.
    			mCheatButtons[i].SetZ(-900.0f);
            }
        }


        mPauseButtonArray = new Button[4];
        // Both arrays are read by index in the loop below, so they must be filled first.
        InitPauseButtonActionArray();
		InitPauseButtonTextArray();
		for(int j = 0; j < 4; ++j)
		{
			GameObject go = MonoBehaviour.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			go.AddComponent<InGamePauseMenuScript>();
			mPauseButtonArray[j] = go.GetComponent<Button>();
            mPauseButtonArray[j].Init("button_pause_normal", "button_pause_down", "button_pause_rollover", "button_pause_normal",
                               GetButtonPosition(j), mPauseButtonActionArray[j], 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton());
            // Each text key is looked up here, and the label shows the .str of the result.
            mPauseButtonArray[j].textLabel.Text = LocalizationManager.GetLocalizedText(mPauseButtonTextArray[j]).str;
			mPauseButtonArray[j].transform.parent = gameObject.transform;
			mPauseButtonArray[j].SetZ(-900.0f);
		}
		
		CreateBackgroundFilter();
    }

    private void InitCheatButtons()
    {
        mCheatButtonsActionArray = new string[7];
        // These slots depend on CheatButtonsItem values covering 0 to 6, or the indexing throws.
        mCheatButtonsActionArray[(int)CheatButtonsItem.IncrementTime] = CheatButtonsItem.IncrementTime.ToString();
        mCheatButtonsActionArray[(int)CheatButtonsItem.DecrementTime] = CheatButtonsItem.DecrementTime.ToString();
        mCheatButtonsActionArray[(int)CheatButtonsItem.PassGold] = CheatButtonsItem.PassGold.ToString();
        mCheatButtonsActionArray[(int)CheatButtonsItem.PassSilver] = CheatButtonsItem.PassSilver.ToString();
        mCheatButtonsActionArray[(int)CheatButtonsItem.PassBronze] = CheatButtonsItem.PassBronze.ToString();
        mCheatButtonsActionArray[(int)CheatButtonsItem.PassOK] = CheatButtonsItem.PassOK.ToString();
        mCheatButtonsActionArray[(int)CheatButtonsItem.MaxResources] = CheatButtonsItem.MaxResources.ToString();
    }

    
    /// <summary>
    /// Cheat buttons form two columns with 100 px between rows. Indices 0 to 3 go at x 137 with y
    /// 206, 306, 406 and 506, and indices 4 to 6 go at x 637 with y 206, 306 and 406.
    /// </summary>
    private static Vector2 GetCheatButtonPosition(int i)
    {
        Vector2 pos = Vector2.zero;
        Vector2 offset = Vector2.zero;
		
		pos = new Vector2(512.0f, 384.0f);
		// Because paquets is 4, the even branch applies and the rows shift down by 22.
		int paquets = 4;
		if(paquets % 2 == 1)
		{
			offset = new Vector2(0,-28.0f);
		}
		else
		{
			offset = new Vector2(0,22.0f);
		}
		int ligneBis = - (2 - i);
        if (i >= 4)
            ligneBis = -(2 - (i - 4));
        pos += new Vector2(-125.0f + offset.x, 100*ligneBis + offset.y);
		if (i < 4)
    		return pos - new Vector2(2.0f * 125.0f, 0.0f);
        else
            return pos + new Vector2(2.0f * 125.0f, 0.0f);
    }
    
    private void CreateBackgroundFilter()
    {
        mBackgroundSprite = SpriteSet.InstanciateSprite("filter_pause");
        // At 2048 square, centred at (512, 512), the sprite covers the whole 1024x768 layout.
        mBackgroundSprite.SetSizeXY(2048, 2048);
        mBackgroundSprite.SetCenterPosition(512, 512);
        mBackgroundSprite.SetZ(-890.0f);
        mBackgroundSprite.hidden = false;
		mBackgroundSprite.SetDrawLayer((int)FDrawLayerManager.EnumDrawLayerGUIMainMenu.PAUSE_BUTTON);
		mBackgroundSprite.SetColor(new Color(1, 1, 1, 0.36078431f));
    }
    
	private void InitPauseButtonTextArray()
	{
        mPauseButtonTextArray = new string[4];
        mPauseButtonTextArray[(int)PauseButtonItem.Resume] = "RESUME";
        mPauseButtonTextArray[(int)PauseButtonItem.Restart] = "RESTART";
        mPauseButtonTextArray[(int)PauseButtonItem.Main_Menu] = "MAIN_MENU";
        mPauseButtonTextArray[(int)PauseButtonItem.World_Map] = "WORLD_MAP";
	}

    /// <summary>
    /// A new label is built for each button, so no instance is shared between buttons.
    /// </summary>
    static private Button.TextLabel CreateTextLabelForButton()
    {
        Button.TextLabel textLabel = new Button.TextLabel();
        textLabel.characterSize = 28;
		textLabel.color = new Color(145.0f/255.0f, 16.0f/255.0f, 16.0f/255.0f);
        textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu");
        textLabel.position = new Vector2(0.0f, 0.0f);
        textLabel.pressedPositionScale = 0.9f;
        textLabel.pressedScale = 0.9f;
        textLabel.textFromLocal = false;
        return textLabel;
    }
    
    void InitPauseButtonActionArray()
	{
		mPauseButtonActionArray = new string[4];
		for(int i = 0; i < mPauseButtonActionArray.Length; ++i)
		{
			// Casting the index means PauseButtonItem must define values 0 to 3.
			mPauseButtonActionArray[i] = ((PauseButtonItem)i).ToString();
		}
	}
	
	/// <summary>
	/// Pause buttons are laid out in one column at x 387. With i = 0 to 3, y is 384 + 100·(i−2) +
	/// 22, which gives 206, 306, 406 and 506.
	/// </summary>
	static Vector2 GetButtonPosition(int i)
    {
        Vector2 pos = Vector2.zero;
        Vector2 offset = Vector2.zero;
		
		pos = new Vector2(512.0f, 384.0f);
		int paquets = 4;
		
		if(paquets % 2 == 1)
		{
			offset = new Vector2(0, -28.0f);
		}
		else
		{
			offset = new Vector2(0, 22.0f);
		}
		int ligneBis = -(2 - i);
		pos += new Vector2((-125.0f + offset.x), 100 * (ligneBis) + offset.y);
		
		return pos;
    }

    public void FreeButton()
    {
        mBackgroundSprite.FreeSprite();
        mBackgroundSprite = null;
        for (int i = 0; i < mPauseButtonArray.Length; ++i)
        {
            mPauseButtonArray[i].FreeButton();
        }

        // This must match the flag's value in Awake, because mCheatButtons is only allocated when
        // the flag is set.
        if (ConfigSwitcher.IsCheatEnabled)
        {
            for (int i = 0; i < mCheatButtons.Length; ++i)
            {
                mCheatButtons[i].FreeButton();
            }
        }
    }
}
