/*
 * On Start, fills the assigned TextMesh with the localized survey message in red, wraps it to 250
 * units, and builds a button from a loaded prefab whose label carries the localized button text.
 * Clicking the button quits the application, so `text` must be set before Start runs.
 */
using UnityEngine;

public class Survey : MonoBehaviour
{
    public TextMesh text;

    // Use this for initialization
    void Start()
    {
        text.text = LocalizationManager.GetLocalizedText("LORVOZA_SURVEY_MESSAGE").str;
        text.renderer.material.color = GUIConstant.RED_CONTINUE;
        // Runs after the text is set, since wrapping works on the TextMesh's current content.
        InsertCarriageReturn(250f);
        
        GameObject buttonObj = Object.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;

        var button = buttonObj.GetComponent<Button>();

        var textLabel = CreateTextLabelForButton(LocalizationManager.GetLocalizedText("LORVOZA_SURVEY_BUTTON"));
        textLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";

        Vector2 position = new Vector2(205, 535);

        button.Init(
        "button_buy_normal",
        "button_buy_down",
        "button_buy_normal",
        "button_buy_disable",
        position,
        string.Empty,
        0,
        true, false, false,
        string.Empty, string.Empty,
        textLabel);

        // Clicking quits; where a SurveyWatchDog is active, quitting then opens the survey link.
        button.OnButtonClicked += OnButtonClick;
    }

    void OnButtonClick(Button button)
    {
        Application.Quit();
    }

    void InsertCarriageReturn(float maxWidth)
    {
        StringUtils.WrapText(text, maxWidth);
    }

    private static Button.TextLabel CreateTextLabelForButton(StringSizePair locale)
    {
        // Character size and text come straight from the looked-up StringSizePair.
        var label = new Button.TextLabel();
        label.characterSize = locale.fontSize;
        label.text = locale.str;
        label.color = new Color(0.490196078f, 0.019607844f, 0.0f);
        label.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        label.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        label.position = new Vector2(0, 0);
        label.pressedPositionScale = 0.9f;
        label.pressedScale = 0.9f;
        label.textFromLocal = false;

        return label;
    }
}
