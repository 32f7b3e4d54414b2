/*
 * Time-pause bonus. On start it stops the level timer, registers its duration under TimePause and
 * slides frost sprites in from both screen edges. Destroy frees those sprites, restarts the level
 * timer and removes the key. Because it uses the base Update, it expires after its duration.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimePauseConsumable : BaseConsumable
{
    private bool moving;

    private TrailEffect trail = new TrailEffect();
    /// <summary>
    /// Frost sprites are held in these lists so DestroyFreezeFX can free them.
    /// </summary>
    List<Sprite> LeftList = new List<Sprite>();
    List<Sprite> RightList = new List<Sprite>();

    private float renewTime = 3;
    private float renewMul = 1;

    // Use this for initialization
    void Start()
    {
        base.Start();
        BonusDictionary.Add(ConsumablesManager.BonusType.TimePause, mDuration);
        AudioManager.PlayOneShotSFX("044_bonus_temps_activation");
        CreateFreezeFX();

        ResourceManager.Instance().StopLevelTimer() ;
    }
    void CreateFreezeFX()
    {
        // Seven rows, one sprite height apart, starting at y 0. Each row has one sprite starting
        // at x 1024 and one starting off the left edge at minus its width.
        for(int i = 0; i < 7; i++)
        {
            Sprite newFX = SpriteSet.InstanciateSprite("gui_bonus_freezefx");
            newFX.SetPosition(1024, newFX.height*i);
            newFX.SetZ(-670);
            newFX.manager.renderer.material.renderQueue = 2000;
            RightList.Add(newFX);
            UnityTween _tween = newFX.GetGameObject().AddComponent<UnityTween>();
            _tween.positions = new TweenPositionObject[1];
            TweenPositionObject tempPosObj = new TweenPositionObject();
            tempPosObj.delay = 1;
            tempPosObj.ease = Ease.EaseOutSine;
            tempPosObj.totalTime = 1.5f;
            // After a 1 s delay, the right sprite moves left by one width over 1.5 s.
            tempPosObj.tweenValue.x = newFX.GetCenterPosition().x-newFX.width;
            tempPosObj.tweenValue.y = -newFX.GetCenterPosition().y;
            tempPosObj.tweenValue.z = newFX.GetZ();
            // Transform runs on each tween update to apply the new position.
            tempPosObj.tweenUpdateDelegate = newFX.Transform;
            _tween.positions[0] = tempPosObj;
            _tween.loopArray = false;
            _tween.Start();

             Sprite newFX2 = SpriteSet.InstanciateSprite("gui_bonus_freezefx");
            newFX2.SetPosition(-newFX2.width, newFX2.height*i);
            newFX2.SetZ(-670);
            // Rotated 180 degrees about z to mirror the right-edge sprite, and Transform then
            // applies the rotation.
            newFX2.clientTransform.rotation = Quaternion.AngleAxis(180, new Vector3(0, 0, 1));
            newFX2.manager.SetRenderQueue(2000);
            newFX2.Transform();

            UnityTween _tween2 = newFX2.GetGameObject().AddComponent<UnityTween>();
            _tween2.positions = new TweenPositionObject[1];
            TweenPositionObject tempPosObj2 = new TweenPositionObject();
            tempPosObj2.delay = 1;
            tempPosObj2.ease = Ease.EaseOutSine;
            tempPosObj2.totalTime = 1f;
            // The left sprite moves right by one width over 1 s.
            tempPosObj2.tweenValue.x = newFX2.GetCenterPosition().x + newFX2.width;
            tempPosObj2.tweenValue.y = -newFX2.GetCenterPosition().y;
            tempPosObj2.tweenValue.z = newFX2.GetZ();
            tempPosObj2.tweenUpdateDelegate = newFX2.Transform;
            _tween2.positions[0] = tempPosObj2;
            _tween2.loopArray = false;
            _tween2.Start();
            LeftList.Add(newFX2);
               
        }
        
    }
    void DestroyFreezeFX()
    {
        // Entries are set to null rather than removed, so a repeated call skips sprites already
        // freed.
        for(int i = 0; i < LeftList.Count; i++)
        {
            if(LeftList[i] != null)
            {
                LeftList[i].FreeSprite();
                LeftList[i] = null;

            }
            
        }
        for (int i = 0; i < RightList.Count; i++)
        {
            if (RightList[i] != null)
            {
                RightList[i].FreeSprite();
                RightList[i] = null;
            }
        }
    }

    public override string GetSpriteName()
    {
        return "icon_bonus_time";
    }

    // Update is called once per frame
    void Update ()
	{
        base.Update();

        if (mDuration == -1)
            return;
    }

    public override void Destroy()
    {
        DestroyFreezeFX();
        // Undoes the StopLevelTimer call made in Start.
        ResourceManager.Instance().StartLevelTimer(true);
        BonusDictionary.Remove(ConsumablesManager.BonusType.TimePause);

        base.Destroy();
    }


}
