/*
 * Magnifying-glass bonus. On start it puts an animated arrow above every building that is a
 * treasure, or that is affected by the glass and not accessible, and registers itself in the bonus
 * dictionary. Each arrow is stored on its building. Destroy frees the arrows on all buildings and
 * then removes the dictionary key.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagnifyingGlassBonus : BaseConsumable
{

    // Use this for initialization
    void Start()
    {
        base.Start();
        // This code stores 0 and only sets and removes the key, which marks the bonus as active.
        BonusDictionary.Add(ConsumablesManager.BonusType.MagnifyinGlass, 0);
        AudioManager.PlayOneShotSFX("039_bonus_loupe_activation");
        foreach (Building item in BuildingManager.Instance().GetBuildings())
        {
            if((item.GetBuildingInfo().IsAffectedByMagnifyingGlass && !item.IsAccessible()) || item.GetBuildingInfo().isTreasure )
            {
                item.MagnifyingGlass = SpriteSet.InstanciateAnimatedSprite("tuto1_arrow_double");
                // Placed 75 units from the building's offset center on y.
                item.MagnifyingGlass.SetCenterPosition(item.GetCenterPositionWithOffset2() + new Vector2(0, -75));
                item.MagnifyingGlass.SetSizeXY(40, 52);
                item.MagnifyingGlass.SetZ(-800);
                item.MagnifyingGlass.Transform();
                UnityTween _tween = item.MagnifyingGlass.GetGameObject().AddComponent<UnityTween>();
                // Two scale steps and two position steps. The first takes 0.3 s to reach full
                // scale at the arrow's spot. After a 0.3 s delay, the second goes to 0.8 by 0.6
                // scale and shifts 25 units on tween y.
                _tween.scales = new TweenScaleObject[2];
                _tween.positions = new TweenPositionObject[2];
                // Scales only the scale-step durations. At 1 they match the 0.3 s position steps.
                float TimerFactor = 1;
                TweenScaleObject tempScaleObj = new TweenScaleObject();
                tempScaleObj.delay = 0.0f;
                tempScaleObj.ease = Ease.EaseOutSine;
                tempScaleObj.totalTime = 0.3f * TimerFactor;
                tempScaleObj.tweenValue.x = 1;
                tempScaleObj.tweenValue.y = 1;
                tempScaleObj.tweenValue.z = 0;
                _tween.scales[0] = tempScaleObj;

                tempScaleObj = new TweenScaleObject();
                tempScaleObj.delay = 0.3f;
                tempScaleObj.ease = Ease.EaseOutSine;
                tempScaleObj.totalTime = 0.3f * TimerFactor;
                tempScaleObj.tweenValue.x = 0.8f;
                tempScaleObj.tweenValue.y = 0.6f;
                tempScaleObj.tweenValue.z = 0;
                _tween.scales[1] = tempScaleObj;


                TweenPositionObject tempPosObj = new TweenPositionObject();
                tempPosObj.delay = 0.0f;
                tempPosObj.ease = Ease.EaseOutSine;
                tempPosObj.totalTime = 0.3f;
                tempPosObj.tweenValue.x = item.MagnifyingGlass.GetCenterPosition().x;
                // Tween y is the negated sprite y, matching the collider mapping in the base
                // class.
                tempPosObj.tweenValue.y = -item.MagnifyingGlass.GetCenterPosition().y;
                tempPosObj.tweenValue.z = -850;
                _tween.positions[0] = tempPosObj;

                tempPosObj = new TweenPositionObject();
                tempPosObj.delay = 0.3f;
                tempPosObj.ease = Ease.EaseOutSine;
                tempPosObj.totalTime = 0.3f;
                tempPosObj.tweenValue.x = item.MagnifyingGlass.GetCenterPosition().x;
                tempPosObj.tweenValue.y = -item.MagnifyingGlass.GetCenterPosition().y-25;
                tempPosObj.tweenValue.z = -850;
                _tween.positions[1] = tempPosObj;

                _tween.loopArray = true;
                _tween.Start();
            }
        }

    }

    public override string GetSpriteName()
    {
        return "icon_bonus_magnifying";
    }

    // Update is called once per frame
    void Update()
    {
        // The duration is frozen the same way as in HiddenBonus while no level time has elapsed.
        if (ResourceManager.Instance().GetElapsedTime() > 0)
            base.Update();
        else
            mStartedTime = Time.time;
    }

    public override void Destroy()
    {
        // Every building is checked, not only the ones marked in Start, so any arrow left on a
        // building is freed.
        foreach (Building item in BuildingManager.Instance().GetBuildings())
        {
            if (item.MagnifyingGlass != null)
            {
                item.MagnifyingGlass.FreeSprite();
                item.MagnifyingGlass = null;
            }
        }
        

        BonusDictionary.Remove(ConsumablesManager.BonusType.MagnifyinGlass);
        base.Destroy();
    }


}
