/*
 * Spawns a short-lived icon with a caption that rises and fades, then removes itself.
 * CreateFeedback builds a new GameObject, adds this component, stores the position and calls
 * Activate. Activate creates the sprite with a movement tween and an alpha tween, plus a child
 * text mesh with its own alpha tween, all lasting mEffectTime. Update polls the sprite's tween
 * each frame and, once it reports completion, frees the sprite and destroys the owning GameObject.
 */
using UnityEngine;

public class ResourceAddedFeedback : MonoBehaviour 
{
    private Sprite  mSprite;
    private UnityTween mTweenComponent;
    private TextMesh mResourceTextMesh;
    private Vector3 mPosition = new Vector3();    
    /// <summary>
    /// Duration shared by the movement tween and both fade tweens, so all three end together.
    /// </summary>
    private float mEffectTime = 2f;
    private Timer mTimer = new Timer();

    /// <summary>
    /// text defaults to empty, which gives an icon with a blank caption.
    /// </summary>
    public static void CreateFeedback(Vector3 position, string spriteName, string text = "")
    {
        GameObject gameObj = new GameObject("ResourceAddedFeedback");
        ResourceAddedFeedback feedback = gameObj.AddComponent<ResourceAddedFeedback>();
        // SetPosition must run before Activate, because Activate reads mPosition for the sprite
        // placement and the tween target.
        feedback.SetPosition(position);
        feedback.Activate(spriteName, text);
    }

    private void SetPosition(Vector3 position)
    {
        mPosition = position;        
    }

    private void Activate(string spriteName, string text)
    {
        mTimer.resetTime();
        mTimer.startTime();
        // Create the sprite
        mSprite = SpriteSet.InstanciateSprite(spriteName);
        // The sprite starts 18 units below the given position; for example, a position of (100,
        // 200) centers it at (100, 182).
        mSprite.SetCenterPosition(mPosition + new Vector3(0f, -18f));
        mSprite.SetZ(-719f);
        mSprite.SetDrawLayer(1);
        
        // Add tween to the sprite
        mTweenComponent = mSprite.GetGameObject().AddComponent<UnityTween>();
        mTweenComponent.positions = new TweenPositionObject[1];
        
        TweenPositionObject positionObject = new TweenPositionObject();
        positionObject.delay = 0.0f;
        positionObject.ease = Ease.Linear;
        positionObject.totalTime = mEffectTime;
        positionObject.tweenValue.x = mPosition.x;
        // Target y is the negated position y plus 150; for a position y of 200 the tween ends at
        // -50.
        positionObject.tweenValue.y = -mPosition.y + 150;
        positionObject.tweenValue.z = -719f;
        positionObject.tweenUpdateDelegate = mSprite.Transform;
        mTweenComponent.positions[0] = positionObject;

        mTweenComponent.spriteAlphas = new TweenSpriteAlphaObject[1];
        TweenSpriteAlphaObject alphaObject = new TweenSpriteAlphaObject(mSprite);
        alphaObject.delay = 0.0f;
        alphaObject.ease = Ease.Linear;
        alphaObject.totalTime = mEffectTime;
        // Fades the sprite to fully transparent over the same duration as the movement.
        alphaObject.tweenValue = 0f;
        mTweenComponent.spriteAlphas[0] = alphaObject;
        
        // Each tween entry plays only once, so IsTweenCompleted can become true and Update can
        // tear the object down.
        mTweenComponent.loopArray = false;

        // Create the Text
        GameObject textGameObj = Object.Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlackCentered")) as GameObject;
        textGameObj.transform.localScale = new Vector3(0.22f, 0.22f, 1f);
        textGameObj.name = "ResourceText";
        mResourceTextMesh = textGameObj.GetComponent<TextMesh>();
        mResourceTextMesh.text = text;
        mResourceTextMesh.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackInGame");
        mResourceTextMesh.renderer.material.color = new Color(255f, 255f, 255f);
        // Parenting the text under the sprite's GameObject makes it follow the moving sprite,
        // offset by (10, 10).
        mResourceTextMesh.transform.parent = mSprite.GetGameObject().transform;
        mResourceTextMesh.transform.localPosition = new Vector3(10f, 10f, 0f);

        UnityTween tweenText = textGameObj.AddComponent<UnityTween>();
        tweenText.alphas = new TweenAlphaObject[1];
        TweenAlphaObject text_alphaObject = new TweenAlphaObject();
        text_alphaObject.delay = 0.0f;
        text_alphaObject.ease = Ease.Linear;
        text_alphaObject.totalTime = mEffectTime;
        text_alphaObject.tweenValue = 0f;
        tweenText.alphas[0] = text_alphaObject;
        
        mSprite.drawLayer = 0;
    }
	
	void Update () 
    {
        // Only the sprite's tween is checked for completion; the text fade has the same duration,
        // so it finishes at the same moment.
        mTimer.Update();
        // If the tween is completed, delete the unity gameobject
        if (mTweenComponent.IsTweenCompleted())
        {
            mSprite.FreeSprite();
            mSprite = null;

            Object.Destroy(gameObject);
        }
	
    }
}
