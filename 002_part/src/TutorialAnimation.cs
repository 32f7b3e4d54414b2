/*
 * Shows and removes on-screen tutorial hints. DisplayTutorialAnimation turns a
 * TutorialAnimationType into one to four sprites; each is placed by CreateSprite, given a looping
 * UnityTween by CreateTweenAnimator, and recorded in mCurrentAnimations. That list is the only
 * state the component keeps. Update re-transforms every sprite in it each frame, DoPause toggles
 * the renderers of the sprite managers behind it, and RemoveTutorialAnimations hides, frees and
 * forgets all of it. Removal also runs whenever ScenarioManager raises a scenario end event, and
 * position tweens read the sprite's center when they are built, so a sprite must be placed before
 * its tween is created.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour that owns every tutorial sprite it creates until RemoveTutorialAnimations frees
/// them; mCurrentAnimations is private, so only the Unity callbacks and public methods of this
/// class change it.
/// </summary>
public class TutorialAnimation : MonoBehaviour
{



    /// <summary>
    /// Pairs a tutorial sprite with the tween component that drives it. Because this is a struct,
    /// List.Add stores a copy, so DisplayTutorialAnimation can reassign the fields of the same
    /// local after adding it without changing the entry already stored.
    /// </summary>
    struct SpriteAnimation
    {
        /// <summary>
        /// Sprite obtained through SpriteSet; RemoveTutorialAnimations hides and frees it.
        /// </summary>
        public Sprite sprite;
        /// <summary>
        /// UnityTween component added to the sprite's GameObject; it is stored here but no code in
        /// this class reads it back.
        /// </summary>
        public UnityTween tweenAnimator;
    }

    //Generic Animation List
    private List<SpriteAnimation> mCurrentAnimations = new List<SpriteAnimation>();

    void Start()
    {
        // Subscribes once when Unity starts the component, so any later scenario end clears
        // whatever hints are still showing.
        RegisterEvent();
    }

    public void RegisterEvent()
    {
        // Passes OnScenarioEvent to ScenarioManager as the end-event callback; nothing in this
        // class unregisters it, and a second call would hand over the same method again.
        ScenarioManager.RegisterEndEvent(this.OnScenarioEvent);
    }

    public void OnScenarioEvent(ScenarioManager.ScenarioEvent message)
    {
        // The message is ignored: every end event, whatever it carries, removes all current
        // animations.
        RemoveTutorialAnimations();
    }

    /// <summary>
    /// Remove tutorial animations.
    /// </summary>
    public void RemoveTutorialAnimations()
    {
        // Each sprite is hidden and then released through its own FreeSprite; the tweenAnimator
        // fields are not touched and are dropped along with the list entries. With an empty list
        // the loop does nothing.
        foreach (SpriteAnimation animation in mCurrentAnimations)
        {
            animation.sprite.hidden = true;
            animation.sprite.FreeSprite();
        }
        // Emptying the list is what lets the next DisplayTutorialAnimation call without
        // allowMultiple be accepted again.
        mCurrentAnimations.Clear();
    }

    /// <summary>
    /// Pause all tutorial animations.
    /// </summary>
    public void DoPause(bool pause)
    {
        // Several tutorial sprites can share one SpriteManager, so the set collects each manager
        // once before its renderer is switched.
        HashSet<SpriteManager> spriteManagers = new HashSet<SpriteManager>();
        foreach (SpriteAnimation animation in mCurrentAnimations)
        {
            spriteManagers.Add(animation.sprite.manager);
        }
        foreach (var manager in spriteManagers) {
            // Visibility is switched per manager renderer, not per sprite, and the tweens are not
            // stopped here. Calling with false re-enables the same managers, and an empty list
            // changes nothing.
            manager.renderer.enabled = !pause;
        }
    }

    /// <summary>
    /// Displaies the tutorial animation.
    /// </summary>
    /// <returns><c>true</c>, if tutorial animation was displayed, <c>false</c> otherwise.</returns>
    /// <param name="position">Position.</param>
    /// <param name="type">Animation type.</param>
    public bool DisplayTutorialAnimation(Vector2 position, TutorialAnimationType type)
    {
        // Single-batch form: it passes allowMultiple as false, so it refuses whenever any hint is
        // already listed.
        return DisplayTutorialAnimation(position, type, false);
    }

    /// <summary>
    /// Displaies the tutorial animation.
    /// </summary>
    /// <returns><c>true</c>, if tutorial animation was displayed, <c>false</c> otherwise.</returns>
    /// <param name="position">Position.</param>
    /// <param name="type">Animation type.</param>
    /// <param name="allowMultiple">Should we allow to display multiple tutorial animations ?</param>
    public bool DisplayTutorialAnimation(Vector2 position, TutorialAnimationType type, bool allowMultiple)
    {
        // With allowMultiple false, any existing entry makes the call return false without
        // creating anything, which keeps at most one batch on screen. With true, the new sprites
        // are appended to those already listed.
        if (mCurrentAnimations.Count > 0 && !allowMultiple)
        {
            return false;
        }

        // Each case creates its sprites in order and adds each one to mCurrentAnimations right
        // after its tween is built. A type without a case adds nothing but still reaches the final
        // return true.
        switch (type)
        {
            // All six of these arrow variants use the unrotated up-arrow sprite and the looping
            // arrow pulse, so they look identical; only the enum value differs.
            case TutorialAnimationType.arrow_up_left:
            case TutorialAnimationType.arrow_up_right:
            case TutorialAnimationType.arrow_down:
            case TutorialAnimationType.arrow_down_right:
            case TutorialAnimationType.arrow_on_top_up_left:
            case TutorialAnimationType.arrow_on_top_down_right:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // The sprite is centered on position before CreateTweenAnimator runs; the
                        // arrow tween only scales, so here the order matters less than for the bob
                        // and motion tweens.
                        animation.sprite = CreateSprite("tuto1_arrow_up", position);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.arrow_up:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        animation.sprite = CreateSprite("tuto1_arrow_up", position);
                        // Rotates the same up-arrow sprite by 315 degrees about z. The arrow tween
                        // only has scale steps, so it does not reset this angle.
                        animation.sprite.clientTransform.eulerAngles = new Vector3(0.0f, 0.0f, 315.0f);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.arrow_on_top_up_right:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Uses separate up-right artwork instead of rotating the up arrow.
                        animation.sprite = CreateSprite("tuto1_arrow_up_right", position);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.arrow_on_top_down:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Down-arrow artwork with no rotation, pulsing like the other arrows.
                        animation.sprite = CreateSprite("tuto1_arrow_down", position);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.arrow_on_top_right:
            case TutorialAnimationType.arrow_upgrade_indicator:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        animation.sprite = CreateSprite("tuto1_arrow_down", position);
                        // The down arrow is turned 90 degrees about z. arrow_on_top_right and
                        // arrow_upgrade_indicator share this result.
                        animation.sprite.clientTransform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.arrow_down_click:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        animation.sprite = CreateSprite("tuto1_arrow_down", position);
                        // Layer 10 is the same value thief_freeze gives its cursor and nork
                        // sprites; the item-and-arrow sets use layer 0.
                        animation.sprite.SetDrawLayer(10);
                        // arrow_click adds a vertical bob to the pulse. Its targets are read from
                        // the center set in CreateSprite, so this sprite must not be moved before
                        // this call.
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.arrow_click, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.firstSet:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Item sprite on the point, with a double arrow offset by (+30, +2) beside
                        // it; for example, position (200, 100) puts the arrow at (230, 102). Both
                        // bounce, each around its own center.
                        animation.sprite = CreateSprite("tuto1_mamoth", position);
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        animation = new SpriteAnimation();
                        // The double arrow gets its own layer and bounce, so its bob is computed
                        // from (230, 102) in the example, not from the item's center.
                        animation.sprite = CreateSprite("tuto1_arrow_double", position + new Vector2(30.0f, 2.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.secondSet:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Same item-plus-double-arrow layout as firstSet, with different item
                        // artwork.
                        animation.sprite = CreateSprite("tuto1_trice", position);
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        animation = new SpriteAnimation();
                        animation.sprite = CreateSprite("tuto1_arrow_double", position + new Vector2(30.0f, 2.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.destroy:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Logs this warning on every display of this case, then builds the same
                        // item-plus-arrow pair as firstSet.
                        Debug.LogWarning("Not the right icon Need to be changed when available");
                        animation.sprite = CreateSprite("icon_mini_house_broken", position);
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        animation = new SpriteAnimation();
                        animation.sprite = CreateSprite("tuto1_arrow_double", position + new Vector2(30.0f, 2.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.thief:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Here the item sits at (+60, +5) from position, beyond the double arrow
                        // at (+30, +2), instead of on the point itself; for (200, 100) that is
                        // (260, 105).
                        animation.sprite = CreateSprite("tuto1_kitten", position + new Vector2(60.0f, 5.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        animation = new SpriteAnimation();
                        animation.sprite = CreateSprite("tuto1_arrow_double", position + new Vector2(30.0f, 2.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.thief_freeze:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Shifts the anchor by (20, 120) before anything is placed, so every later
                        // offset is relative to the shifted point. For example, position (100,
                        // 100) becomes (120, 220); both kitten frames land at (55, 240), the
                        // pointer at (120, 220), nork_01 at (80, 250) and nork_02 at (45, 260).
                        position += new Vector2(20.0f, 120.0f);
                        animation.sprite = CreateSprite("tuto1_kitten_01", position + new Vector2(-65.0f, 20.0f));
                        animation.sprite.SetDrawLayer(0);
                        // thief_walking fades this first frame out at 1.2 s and back in at 2.0 s.
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.thief_walking, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        // Reuses the local after Add: the copy already in the list keeps kitten_01
                        // and its tween, and this second entry gets kitten_02 at the same spot.
                        animation.sprite = CreateSprite("tuto1_kitten_02", position + new Vector2(-65.0f, 20.0f));
                        // The all-zero color makes the second frame start fully transparent. Only
                        // kitten_01 shows until thief_caught fades this frame in at 1.2 s and out
                        // at 2.0 s, the mirror of kitten_01's fades, so the two frames cross-fade.
                        animation.sprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.thief_caught, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }

                    {
                        // New struct for the cursor; it is built at the shifted anchor itself,
                        // with no extra offset.
                        animation = new SpriteAnimation();
                        {
                            // The OSX player, the OSX web player and the OSX editor get the white
                            // pointer; every other platform, not only mobile ones, takes the black
                            // pointer.
                            if(Application.platform == RuntimePlatform.OSXPlayer|| Application.platform == RuntimePlatform.OSXWebPlayer|| Application.platform == RuntimePlatform.OSXEditor)
                            {
                                animation.sprite = CreateSprite("tuto1_mouse_pointeur_white", position);
                            }
                            else // Android/iOS
                            {
                                animation.sprite = CreateSprite("tuto1_mouse_pointeur_black", position);
                            }
                                
                            // Unit scale is set explicitly before cursor_click, whose scale steps
                            // dip to 0.8 and return to 1.0.
                            animation.sprite.clientTransform.localScale = new Vector3(1, 1, 1);
                            animation.sprite.SetDrawLayer(10);
                            animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.cursor_click, animation.sprite);
                            mCurrentAnimations.Add(animation);                            
                        }

                        // Starts the pair of nork sprites; both go on layer 10 with the cursor.
                        animation = new SpriteAnimation();
                        {
                            animation.sprite = CreateSprite("tuto1_nork_01", position + new Vector2(-40.0f, 30.0f));
                            animation.sprite.SetDrawLayer(10);
                            // The nork sprites start at zero scale, so they stay invisible until
                            // the mouse_click tween grows them to 1.2 at 1.2 s, the same delay as
                            // the cursor's 0.8 scale dip, and then shrinks them back to zero.
                            animation.sprite.clientTransform.localScale = new Vector3(0, 0, 0);
                            // mouse_click_right and mouse_click_left build identical tweens, so
                            // the two nork sprites differ only in artwork and offset.
                            animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.mouse_click_right, animation.sprite);
                            mCurrentAnimations.Add(animation);

                            // Second nork sprite, offset (-75, +40) from the shifted anchor
                            // instead of (-40, +30).
                            animation = new SpriteAnimation();
                            animation.sprite = CreateSprite("tuto1_nork_02", position + new Vector2(-75.0f, 40.0f));
                            animation.sprite.SetDrawLayer(10);
                            animation.sprite.clientTransform.localScale = new Vector3(0, 0, 0);
                            animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.mouse_click_left, animation.sprite);
                            mCurrentAnimations.Add(animation);
                        }
                    }
                }
                break;

            case TutorialAnimationType.thief_shake:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Same (20, 120) anchor shift as thief_freeze. For position (100, 100),
                        // both kitten frames go to (55, 245) and the cursor goes to (70, 275).
                        position += new Vector2(20.0f, 120.0f);
                        // kitten
                        animation.sprite = CreateSprite("tuto1_kitten_04", position + new Vector2(-65.0f, 25.0f));
                        animation.sprite.SetDrawLayer(0);
                        // thief_shake_left fades kitten_04 out at 0.5 s and back in at 1.1 s while
                        // moving it 50 units along x and back.
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.thief_shake_left, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        // As in thief_freeze, the local is reused after Add, and this second frame
                        // starts transparent. thief_shake_right fades it in at 0.5 s and out at
                        // 1.1 s, the reverse of kitten_04, while both frames move together.
                        animation.sprite = CreateSprite("tuto1_kitten_03", position + new Vector2(-65.0f, 25.0f));
                        animation.sprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.thief_shake_right, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        // cursor
                        if(Application.platform == RuntimePlatform.OSXPlayer|| Application.platform == RuntimePlatform.OSXWebPlayer || Application.platform == RuntimePlatform.OSXEditor)
                        {
                            // The cursor platform choice matches thief_freeze, but here the cursor
                            // is offset by (-50, +55) from the shifted anchor.
                            animation.sprite = CreateSprite("tuto1_mouse_pointeur_white", position + new Vector2(-50.0f, 55.0f));
                        }
                        else // Android/iOS
                        {
                            animation.sprite = CreateSprite("tuto1_mouse_pointeur_black", position + new Vector2(-50.0f, 55.0f));
                        }
                        // Layer 1 for the cursor, against layer 0 for both kitten frames.
                        animation.sprite.SetDrawLayer(1);
                        // tweenArrowThief moves the cursor along the same +50 x path with the same
                        // 0.5 s and 0.6 s timing as the kittens, so the cursor and the kittens
                        // shake together.
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.tweenArrowThief, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.joy:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Same item-plus-double-arrow pattern as firstSet, with its own item
                        // artwork.
                        animation.sprite = CreateSprite("tuto1_civ", position);
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        animation = new SpriteAnimation();
                        animation.sprite = CreateSprite("tuto1_arrow_double", position + new Vector2(30.0f, 2.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.gold:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Same two-sprite bounce pattern, with a different item sprite.
                        animation.sprite = CreateSprite("tuto1_steack", position);
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        animation = new SpriteAnimation();
                        animation.sprite = CreateSprite("tuto1_arrow_double", position + new Vector2(30.0f, 2.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
            case TutorialAnimationType.stone:
                {
                    SpriteAnimation animation = new SpriteAnimation();
                    {
                        // Same two-sprite bounce pattern, with the stone item.
                        animation.sprite = CreateSprite("tuto1_stone", position);
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);

                        animation = new SpriteAnimation();
                        animation.sprite = CreateSprite("tuto1_arrow_double", position + new Vector2(30.0f, 2.0f));
                        animation.sprite.SetDrawLayer(0);
                        animation.tweenAnimator = CreateTweenAnimator(TutoTweenType.bounce, animation.sprite);
                        mCurrentAnimations.Add(animation);
                    }
                }
                break;
        }

        // True means the call passed the allowMultiple guard, not that a sprite was created.
        return true;
    }

    /// <summary>
    /// Creates a sprite by name through SpriteSet, unhides it, centers it on position and sets its
    /// depth to -850. Transform is called last, after position and depth are set, so later changes
    /// made by callers, such as rotation, scale, layer or color, come after that first Transform.
    /// </summary>
    private static Sprite CreateSprite(string spriteName, Vector2 position)
    {
        Sprite sprite = SpriteSet.InstanciateSprite(spriteName);
        sprite.hidden = false;
        sprite.SetCenterPosition(position);
        sprite.SetZ(-850.0f);
        sprite.Transform();
        return sprite;
    }

    private static UnityTween CreateTweenAnimator(TutoTweenType type, Sprite sprite)
    {
        // Adds a new UnityTween component to the sprite's own GameObject on every call, so each
        // sprite is animated on its own and two calls on one sprite would stack two components.
        var icon_tween = sprite.GetGameObject().AddComponent<UnityTween>();
        // Every position step reads sprite.GetCenterPosition() at this moment, so targets are
        // fixed at creation. All position targets here use the negated center y. Each filled case
        // sets loopArray and calls Start only after its arrays are complete.
        switch (type)
        {
            case TutoTweenType.arrow:
                icon_tween.scales = new TweenScaleObject[2];
                // Switch sections share one scope, so scaling is declared here and later cases
                // assign it without redeclaring it; positioning and spriteAlpha work the same way.
                TweenScaleObject scaling = new TweenScaleObject();
                scaling.delay = 0.0f;
                scaling.ease = Ease.EaseOutSine;
                scaling.totalTime = 0.3f;
                // Arrow pulse: scale to 1.0 over 0.3 s, then from a delay of 0.3 s to 0.8 over
                // another 0.3 s, looping. Each step's delay equals the end of the previous step,
                // so the steps run back to back.
                scaling.tweenValue.x = 1.0f;
                scaling.tweenValue.y = 1.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[0] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 0.3f;
                scaling.ease = Ease.EaseOutSine;
                scaling.totalTime = 0.3f;
                scaling.tweenValue.x = 0.8f;
                scaling.tweenValue.y = 0.8f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[1] = scaling;

                icon_tween.loopArray = true;
                // Start is called by hand once the arrays are filled.
                icon_tween.Start();
                break;

            case TutoTweenType.arrow_click:
                // Same two-step pulse as arrow, but the second step squashes to (1.1, 0.8) instead
                // of a uniform 0.8.
                icon_tween.scales = new TweenScaleObject[2];
                scaling = new TweenScaleObject();
                scaling.delay = 0.0f;
                scaling.ease = Ease.EaseOutSine;
                scaling.totalTime = 0.3f;
                scaling.tweenValue.x = 1.0f;
                scaling.tweenValue.y = 1.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[0] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 0.3f;
                scaling.ease = Ease.EaseOutSine;
                scaling.totalTime = 0.3f;
                scaling.tweenValue.x = 1.1f;
                scaling.tweenValue.y = 0.8f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[1] = scaling;

                // Adds a bob: for a center of (100, 200), the positions are (100, -200, -850),
                // then from 0.3 s (100, -225, -850), so the sprite moves 25 units on the negated y
                // and back each loop.
                icon_tween.positions = new TweenPositionObject[2];
                TweenPositionObject positioning = new TweenPositionObject();
                positioning.delay = 0.0f;
                positioning.ease = Ease.EaseOutSine;
                positioning.totalTime = 0.3f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -850.0f;
                icon_tween.positions[0] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 0.3f;
                positioning.ease = Ease.EaseOutSine;
                positioning.totalTime = 0.3f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y - 25.0f;
                positioning.tweenValue.z = -850.0f;
                icon_tween.positions[1] = positioning;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            case TutoTweenType.hand_click:
                // Linear drift over 1 s at z -770 to the center offset by (-50, -50) in negated-y
                // terms, then a 0.1 s snap back to the center at delay 1.0.
                icon_tween.positions = new TweenPositionObject[2];
                positioning = new TweenPositionObject();
                positioning.delay = 0.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 1.0f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x - 50;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                positioning.tweenValue.z = -770.0f;
                icon_tween.positions[0] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 1.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.1f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -770.0f;
                icon_tween.positions[1] = positioning;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            case TutoTweenType.cursor_click:
                // Three position steps: move to the (-50, -50) offset over 1 s, hold there from
                // 1.0 s for another second, then snap back in 0.1 s at 2.0 s.
                icon_tween.positions = new TweenPositionObject[3];
                positioning = new TweenPositionObject();
                positioning.delay = 0.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 1.0f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x - 50;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                positioning.tweenValue.z = -850.0f;
                icon_tween.positions[0] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 1.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 1.0f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x - 50;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                positioning.tweenValue.z = -850.0f;
                icon_tween.positions[1] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 2.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.1f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -850.0f;
                icon_tween.positions[2] = positioning;


                //add scaling
                icon_tween.scales = new TweenScaleObject[2];
                // The two scale steps dip to 0.8 at 1.2 s and recover to 1.0 at 1.3 s, inside the
                // hold, which reads as a click; these steps use 0.8 and 1.0 on z as well.
                scaling = new TweenScaleObject();
                scaling.delay = 1.2f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 0.8f;
                scaling.tweenValue.y = 0.8f;
                scaling.tweenValue.z = 0.8f;
                icon_tween.scales[0] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 1.3f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 1.0f;
                scaling.tweenValue.y = 1.0f;
                scaling.tweenValue.z = 1.0f;
                icon_tween.scales[1] = scaling;
                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            // inspired from tweenArrowThief but without sprite alpha
            case TutoTweenType.mouse_click_right:
            // Both mouse_click types share these steps: grow to 1.2 at 1.2 s in 0.1 s, shrink to
            // zero at 1.3 s over 0.2 s, then a zero-to-zero step at 2.0 s, with no position
            // change.
            case TutoTweenType.mouse_click_left:
                icon_tween.scales = new TweenScaleObject[3];
                scaling = new TweenScaleObject();
                scaling.delay = 1.2f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 1.2f;
                scaling.tweenValue.y = 1.2f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[0] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 1.3f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.2f;
                scaling.tweenValue.x = 0.0f;
                scaling.tweenValue.y = 0.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[1] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 2.0f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 0.0f;
                scaling.tweenValue.y = 0.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[2] = scaling;
                icon_tween.loopArray = true;
                icon_tween.Start();
                break;


            case TutoTweenType.hand_click_and_hold:
                // Same shape as the cursor_click motion but held twice as long and at z -720: move
                // for 1 s, hold from 1.0 s for 2 s, then snap back at 3.0 s in 0.1 s; there are no
                // scale steps.
                icon_tween.positions = new TweenPositionObject[3];
                positioning = new TweenPositionObject();
                positioning.delay = 0.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 1.0f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x - 50;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                positioning.tweenValue.z = -720.0f;
                icon_tween.positions[0] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 1.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 2.0f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x - 50;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y - 50;
                positioning.tweenValue.z = -720.0f;
                icon_tween.positions[1] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 3.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.1f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -720.0f;
                icon_tween.positions[2] = positioning;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            case TutoTweenType.number_zero:
                // Scale to 1 at 2.5 s in 0.1 s and to 0 at 3.0 s; the third listed step has a
                // delay of 2.9 s and also targets zero.
                icon_tween.scales = new TweenScaleObject[3];
                scaling = new TweenScaleObject();
                scaling.delay = 2.5f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 1.0f;
                scaling.tweenValue.y = 1.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[0] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 3.0f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 0.0f;
                scaling.tweenValue.y = 0.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[1] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 2.9f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.2f;
                scaling.tweenValue.x = 0.0f;
                scaling.tweenValue.y = 0.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[2] = scaling;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            case TutoTweenType.thief_walking:
                // TweenSpriteAlphaObject takes the sprite itself. The two steps fade alpha from 1
                // to 0 at 1.2 s and from 0 to 1 at 2.0 s, each in 0.1 s.
                icon_tween.spriteAlphas = new TweenSpriteAlphaObject[2];
                TweenSpriteAlphaObject spriteAlpha = new TweenSpriteAlphaObject(sprite);
                spriteAlpha.delay = 1.2f;
                spriteAlpha.ease = Ease.Linear;
                spriteAlpha.totalTime = 0.1f;
                spriteAlpha.tweenValue = 0.0f;
                spriteAlpha.startValue = 1.0f;
                icon_tween.spriteAlphas[0] = spriteAlpha;

                spriteAlpha = new TweenSpriteAlphaObject(sprite);
                spriteAlpha.delay = 2.0f;
                spriteAlpha.ease = Ease.Linear;
                spriteAlpha.totalTime = 0.1f;
                spriteAlpha.tweenValue = 1.0f;
                spriteAlpha.startValue = 0.0f;
                icon_tween.spriteAlphas[1] = spriteAlpha;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            case TutoTweenType.thief_caught:
                // Exact mirror of thief_walking: 0 to 1 at 1.2 s and back at 2.0 s, so a frame
                // pair built with these two types cross-fades.
                icon_tween.spriteAlphas = new TweenSpriteAlphaObject[2];
                spriteAlpha = new TweenSpriteAlphaObject(sprite);
                spriteAlpha.delay = 1.2f;
                spriteAlpha.ease = Ease.Linear;
                spriteAlpha.totalTime = 0.1f;
                spriteAlpha.tweenValue = 1.0f;
                spriteAlpha.startValue = 0.0f;
                icon_tween.spriteAlphas[0] = spriteAlpha;

                spriteAlpha = new TweenSpriteAlphaObject(sprite);
                spriteAlpha.delay = 2.0f;
                spriteAlpha.ease = Ease.Linear;
                spriteAlpha.totalTime = 0.1f;
                spriteAlpha.tweenValue = 0.0f;
                spriteAlpha.startValue = 1.0f;
                icon_tween.spriteAlphas[1] = spriteAlpha;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            case TutoTweenType.thief_shake_left:
                // Alpha goes out at 0.5 s and back in at 1.1 s, each in 0.1 s.
                icon_tween.spriteAlphas = new TweenSpriteAlphaObject[2];
                spriteAlpha = new TweenSpriteAlphaObject(sprite);
                spriteAlpha.delay = 0.5f;
                spriteAlpha.ease = Ease.Linear;
                spriteAlpha.totalTime = 0.1f;
                spriteAlpha.tweenValue = 0.0f;
                spriteAlpha.startValue = 1.0f;
                icon_tween.spriteAlphas[0] = spriteAlpha;

                spriteAlpha = new TweenSpriteAlphaObject(sprite);
                spriteAlpha.delay = 1.1f;
                spriteAlpha.ease = Ease.Linear;
                spriteAlpha.totalTime = 0.1f;
                spriteAlpha.tweenValue = 1.0f;
                spriteAlpha.startValue = 0.0f;
                icon_tween.spriteAlphas[1] = spriteAlpha;

                // Position moves to x + 50 over 0.5 s and returns to the center from 0.6 s, at z
                // -770; both thief_shake types share this path.
                icon_tween.positions = new TweenPositionObject[2];
                positioning = new TweenPositionObject();
                positioning.delay = 0.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.5f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x + 50;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -770.0f;
                icon_tween.positions[0] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 0.6f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.5f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -770.0f;
                icon_tween.positions[1] = positioning;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            // Same motion as thief_shake_left with the alpha steps reversed, so the two kitten
            // frames swap at 0.5 s and 1.1 s while moving together.
            case TutoTweenType.thief_shake_right:

                icon_tween.spriteAlphas = new TweenSpriteAlphaObject[2];
                spriteAlpha = new TweenSpriteAlphaObject(sprite);
                spriteAlpha.delay = 0.5f;
                spriteAlpha.ease = Ease.Linear;
                spriteAlpha.totalTime = 0.1f;
                spriteAlpha.tweenValue = 1.0f;
                spriteAlpha.startValue = 0.0f;
                icon_tween.spriteAlphas[0] = spriteAlpha;

                spriteAlpha = new TweenSpriteAlphaObject(sprite);
                spriteAlpha.delay = 1.1f;
                spriteAlpha.ease = Ease.Linear;
                spriteAlpha.totalTime = 0.1f;
                spriteAlpha.tweenValue = 0.0f;
                spriteAlpha.startValue = 1.0f;
                icon_tween.spriteAlphas[1] = spriteAlpha;

                icon_tween.positions = new TweenPositionObject[2];
                positioning = new TweenPositionObject();
                positioning.delay = 0.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.5f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x + 50;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -770.0f;
                icon_tween.positions[0] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 0.6f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.5f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -770.0f;
                icon_tween.positions[1] = positioning;

                icon_tween.loopArray = true;
                icon_tween.Start();

                break;
            case TutoTweenType.tweenArrowThief:
                // The positions end as: [0] to x + 50 over 0.5 s, [1] back to the center from 0.6
                // s, and [2] a 0.1 s center step at 1.1 s, all at z -780. Slot 1 first receives
                // the same value as slot 0 and then gets its own step.
                icon_tween.positions = new TweenPositionObject[3];
                positioning = new TweenPositionObject();

                positioning.delay = 0.0f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.5f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x + 50;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -780.0f;
                icon_tween.positions[0] = positioning;
                icon_tween.positions[1] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 0.6f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.5f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -780.0f;
                icon_tween.positions[1] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 1.1f;
                positioning.ease = Ease.Linear;
                positioning.totalTime = 0.1f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -780.0f;
                icon_tween.positions[2] = positioning;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;
            case TutoTweenType.number_one:

                // Appears at 2.0 s, vanishes at 2.5 s, then a further zero step at 2.9 s, all with
                // Linear ease.
                icon_tween.scales = new TweenScaleObject[3];
                scaling = new TweenScaleObject();
                scaling.delay = 2.0f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 1.0f;
                scaling.tweenValue.y = 1.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[0] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 2.5f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 0.0f;
                scaling.tweenValue.y = 0.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[1] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 2.9f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.2f;
                scaling.tweenValue.x = 0.0f;
                scaling.tweenValue.y = 0.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[2] = scaling;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            case TutoTweenType.number_two:
                // Like number_one but earlier: scale to 1 at 1.5 s, to 0 at 2.0 s over 0.2 s, then
                // a zero step at 2.9 s.
                icon_tween.scales = new TweenScaleObject[3];
                scaling = new TweenScaleObject();
                scaling.delay = 1.5f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.1f;
                scaling.tweenValue.x = 1.0f;
                scaling.tweenValue.y = 1.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[0] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 2.0f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.2f;
                scaling.tweenValue.x = 0.0f;
                scaling.tweenValue.y = 0.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[1] = scaling;

                scaling = new TweenScaleObject();
                scaling.delay = 2.9f;
                scaling.ease = Ease.Linear;
                scaling.totalTime = 0.2f;
                scaling.tweenValue.x = 0.0f;
                scaling.tweenValue.y = 0.0f;
                scaling.tweenValue.z = 0.0f;
                icon_tween.scales[2] = scaling;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;

            case TutoTweenType.bounce:
                // Bob used by all item-and-arrow sets. For a center of (200, 100), it eases in to
                // (200, -100, -720) over 0.25 s, then from 0.25 s eases out to (200, -90, -720),
                // +10 on the negated y, and loops.
                icon_tween.positions = new TweenPositionObject[2];
                positioning = new TweenPositionObject();
                positioning.delay = 0.0f;
                positioning.ease = Ease.EaseInSine;
                positioning.totalTime = 0.25f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y;
                positioning.tweenValue.z = -720.0f;
                icon_tween.positions[0] = positioning;

                positioning = new TweenPositionObject();
                positioning.delay = 0.25f;
                positioning.ease = Ease.EaseOutSine;
                positioning.totalTime = 0.25f;
                positioning.tweenValue.x = sprite.GetCenterPosition().x;
                positioning.tweenValue.y = -sprite.GetCenterPosition().y + 10.0f;
                positioning.tweenValue.z = -720.0f;
                icon_tween.positions[1] = positioning;

                icon_tween.loopArray = true;
                icon_tween.Start();
                break;
            // For an unknown type, the method returns a UnityTween that has no steps and on which
            // Start was not called here.
            default:
                break;
        }

        // Returned so the caller can store it next to its sprite in a SpriteAnimation.
        return icon_tween;
    }


	// Update is called once per frame
	void Update ()
    {
        // little hack
        foreach (SpriteAnimation animation in mCurrentAnimations)
        {
            // Transform is re-run for every tracked sprite each frame, the same call CreateSprite
            // made once; with no animations listed the loop does nothing.
            animation.sprite.Transform();
        }
	}
}
