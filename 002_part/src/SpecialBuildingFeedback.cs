/*
 * Shows a resource icon and a double arrow next to a building, both bobbing in a loop, and
 * rebuilds them only when the resource type changes. PlayFeedback stores the y-negated position,
 * frees any existing sprites and calls Init. Init creates both sprites and gives each one a
 * looping two-step position tween. The class has no Unity lifecycle, so its owner must call Update
 * every frame to apply the sprite transforms, and can call ShowFeedback to hide or reveal both
 * sprites together.
 */
using UnityEngine;

public class SpecialBuildingFeedback
{
    private Sprite mResourceSprite;
    private Sprite mArrowSprite;
    private ResourceType mCurrentType;
    private Vector3 mPosition = new Vector3();

    public void PlayFeedback(Vector3 position, ResourceType type)
    {
        // Repeated calls with the same type are ignored even if the position differs, and a first
        // call whose type equals ResourceType's default (zero) value shows nothing.
        if(mCurrentType != type)
        {
            mPosition = position;
            // The position is stored with y negated, and Init applies its offsets to this negated
            // value.
            mPosition.y = -mPosition.y;

            mCurrentType = type;
            // Old sprites are freed before Init replaces the references, so earlier icons don't
            // linger.
            FreeSprite();
            Init();
        }
    }

    private void FreeSprite()
    {
        if (mResourceSprite != null)
        {
            mResourceSprite.FreeSprite();
            mResourceSprite = null;
        }
        if (mArrowSprite != null)
        {
            mArrowSprite.FreeSprite();
            mArrowSprite = null;
        }
    }

    private void Init()
    {
        // Create the sprite
        mResourceSprite = SpriteSet.InstanciateSprite(GetResourceSpriteName(mCurrentType));
        // The resource icon sits at (+20, -21) and the arrow at (+50, -19) from the stored
        // position, so they appear side by side.
        mResourceSprite.SetCenterPosition(mPosition + new Vector3(20f, -21f));
        mResourceSprite.SetZ(-720f);

        mArrowSprite = SpriteSet.InstanciateSprite("tuto1_arrow_double");
        mArrowSprite.SetCenterPosition(mPosition + new Vector3(50f, -19f));
        mArrowSprite.SetZ(-720f);

        // Each tween is anchored on the sprite's current center.
        AddTween(mResourceSprite, mResourceSprite.GetCenterPosition());
        AddTween(mArrowSprite, mArrowSprite.GetCenterPosition());
    }

    /// <summary>
    /// Builds two tween steps of 0.25 each: the first eases in to the anchor with y negated into
    /// tween space, and the second, delayed by 0.25, eases out to 10 units higher in tween y, which
    /// produces a 10-unit bob.
    /// </summary>
    private static void  AddTween(Sprite sp, Vector2 position)
    {
        UnityTween playTween = sp.GetGameObject().AddComponent<UnityTween>();
        playTween.positions = new TweenPositionObject[2];

        TweenPositionObject posObject = new TweenPositionObject();
        posObject.delay = 0f;
        posObject.ease = Ease.EaseInSine;
        posObject.totalTime = 0.25f;
        posObject.tweenValue.x = position.x;
        posObject.tweenValue.y = -position.y;
        posObject.tweenValue.z = -720f;
        playTween.positions[0] = posObject;

        posObject = new TweenPositionObject();
        posObject.delay = 0.25f;
        posObject.ease = Ease.EaseOutSine;
        posObject.totalTime = 0.25f;
        posObject.tweenValue.x = position.x;
        posObject.tweenValue.y = -position.y + 10f;
        posObject.tweenValue.z = -720f;
        playTween.positions[1] = posObject;

        // loopArray repeats both steps in sequence, so the bob never stops on its own; within this
        // class, FreeSprite is the only way to tear it down.
        playTween.loopArray = true;
    }

    private static string GetResourceSpriteName(ResourceType type)
    {
        switch (type)
        {
            case ResourceType.Food:
                return "top_icon_steak";
            case ResourceType.Stone:
                return "top_icon_rock";
            case ResourceType.SpruceFirstSet:
                return "top_icon_brown_mamoth";
            case ResourceType.SpruceSecondSet:
                return "top_icon_triceratops";                
        }
        // Any other resource type falls through to an empty sprite name.
        return string.Empty;
    }

    /// <summary>
    /// The owner must call this every frame; it skips sprites that have not been created yet.
    /// </summary>
    public void Update()
    {
        if (mResourceSprite != null)
        {
            mResourceSprite.Transform();
        }

        if (mArrowSprite != null)
        {
            mArrowSprite.Transform();
        }
    }

    public void ShowFeedback(bool show)
    {
        // Acts only when visibility would change, because hidden equal to show means the current
        // state is the opposite of the request. The arrow is not null-checked, since Init creates
        // both sprites and FreeSprite clears both.
        if (mResourceSprite != null && mResourceSprite.hidden == show)
        {
            mResourceSprite.hidden = !show;
            mArrowSprite.hidden = !show;
        }
    }
}
