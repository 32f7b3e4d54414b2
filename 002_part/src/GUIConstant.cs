using UnityEngine;

/// <summary>
/// This class contains every GUI constant to ensure visual coherence
/// </summary>
public class GUIConstant
{
    /// <summary>
    /// More negative Z draws in front, so text (-730) sits over GUI sprites (-720) and buttons
    /// (-800) over both.
    /// </summary>
    public const int    GUI_TEXT_Z =                    -730;          // Sprite or gameObject -730 Z layer for GUI text
    public const int    GUI_SPRITE_Z =                  -720;          // Sprite or gameObject -720 Z layer for GUI sprite
    public const int    GUI_BUTTON_Z =                  -800;          // Button -800 Z layer for GUI button

    /// <summary>
    /// At -850 these pop up backgrounds sit in front of every other GUI layer listed here.
    /// </summary>
    public const float   RateAndPurchaseBackgroundZ =    -850f;         // Background Z position for the "Rate and Review", and "Purchase" pop ups.

    /// <summary>
    /// Channels are in the 0 to 1 range expected by Color.
    /// </summary>
    public static readonly Color DARK_GRAY = new Color(0.16862746f, 0.16862746f, 0.14901961f);
    public static readonly Color RED_CONTINUE = new Color(0.44313726f, 0.0f, 0.0f);
    public static readonly Color RED = new Color(0.7764706f, 0.047058824f, 0.03529412f);
    public static readonly Color GREEN = new Color(0.40392157f, 0.6431373f, 0.14901961f);
    public static readonly Color GOLDER = new Color(1f, 0.8392157f, 0.2627451f);
    public static readonly Color BROWN = new Color(0.42745098f, 0.2f, 0.007843138f);
    public static readonly Color GOLD = new Color(0.5686275f, 0.40784314f, 0.15294118f);
    public static readonly Color RED_WORLDMAP = new Color(0.39607844f, 0.023529412f, 0.007843138f);
    public static readonly Color RED_GOLD_TIME = new Color(0.49019608f, 0.019607844f, 0f);
    public static readonly Color MY_CITY_ROCK_TEXT = new Color(0.3882353f, 0.25490198f, 0.17254902f);
    public static readonly Color BUILD_TAG = new Color(0.78431374f, 0.78431374f, 0.78431374f);
    public static readonly Color ACHIEVEMENT_TEXT_COLOR = new Color(0.9137255f, 0.85490197f, 0.6862745f);

    /// <summary>
    /// Horizontal and vertical offsets between the iPad and iPod screen sizes: (1024 - 960) / 2 =
    /// 32 and (768 - 640) * 0.5 = 64.
    /// </summary>
    public const int    IPOD_OFFSET_X              =    32;
    public const int    IPOD_OFFSET_Y              =    64;
    public const int    IPAD_SCREEN_WIDTH          =    1024;
    public const int    IPAD_SCREEN_HEIGHT         =    768;

    public const int    IPOD_SCREEN_WIDTH          =    960;
    public const int    IPOD_SCREEN_HEIGHT         =    640;

    public const int    JOY_INDICATOR_UNLOCKED_LEVEL  =  6;         // Minimun level to get a JOY indicator
    public const int    EGG_INDICATOR_UNLOCKED_LEVEL  =  9;         // Minimun level to get a EGG indicator

    //POPUP
    public const int    POPUP_WIDTH                           =     288;
    /// <summary>
    /// Negative value from the popup center.
    /// </summary>
    public const int    POPUP_BUTTON_OFFSET                   =     -122; // offset of the button from the center of the popup

    //Spruce
    public const float SPRUCE_CROSSFADE_TIME = 0.5f;

    //Trader
    public const float TRADER_FADE_TIME = 0.5f;

    //GUIPauseSceneElement
    public const int    PAUSE_BUTTON_SPACING = 100;     // The spacing between "Resume" and "End" buttons. Since both buttons have and fixed height of 57
    /// <summary>
    /// Used with PAUSE_BUTTON_SPACING to lay out the two pause buttons; height matches the 57 noted
    /// there.
    /// </summary>
    public const int    PAUSE_BUTTON_WIDTH   = 250;
    public const int    PAUSE_BUTTON_HEIGHT  = 57;

    //CinematicTransition
    public const float LETTERBOX_PIXEL_HEIGHT = 50.0f;
}
