/*
 * Collectible hidden treasure that fades in a clickable sprite at its Position. When hit, it
 * spawns a gold or stone bonus carrying its Quantity, restarts the level timer and destroys
 * itself. ShowHiddenBonus creates these and tracks them in the manager's ressourceList, and
 * Destroy removes each one from that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HiddenBonus : BaseConsumable {
    
    protected string mType;


    public string Type { get { return mType; } set { mType = value; } }
    private float TweenSpeed = 0.5f;

    // Use this for initialization
    void Start()
    {
        Init();
        AudioManager.PlayOneShotSFX("041_bonus_hidden_activation");
        SpawnSprite("gui_bonus_hidden", mPosition, new Vector2(50, 50));
        SetAlphaTween(mSprite, 0.75f);
        CreateBoxCollider();
    }

    public override string GetSpriteName()
    {
        return "icon_bonus_hidden";
    }

    // Update is called once per frame
    void Update()
    {
        // While the level shows no elapsed time, the start time keeps moving forward, so the
        // duration counts down only while the level clock runs.
        if (ResourceManager.Instance().GetElapsedTime() > 0)
            base.Update();
        else
            mStartedTime = Time.time;
    }

    public void OnHitByRayCast(int nbHits)
    {
        GameObject newBonusGO = new GameObject();

        // Any other type leaves an empty GameObject and creates no bonus.
        switch (mType.ToLower())
        {
            case "gold":
                newBonusGO.AddComponent<AddGoldConsumable>();
                AddGoldConsumable newBonus = newBonusGO.GetComponent<AddGoldConsumable>();
                newBonus.Position = mPosition;
                newBonus.Quantity = mQuantity;
                newBonus.AutoUse = true;
                break;
            case "stone":
                newBonusGO.AddComponent<AddStoneConsumable>();
                AddStoneConsumable newStoneBonus = newBonusGO.GetComponent<AddStoneConsumable>();
                newStoneBonus.Position = mPosition;
                newStoneBonus.Quantity = mQuantity;
                newStoneBonus.AutoUse = true;
                break;
        }

        ResourceManager.Instance().StartLevelTimer(true);
        Destroy();
    }

    public override void Destroy()
    {
        // Emptying this list makes ShowHiddenBonus end itself.
        ConsumablesManager.Instance().ressourceList.Remove(this);
        base.Destroy();
    }
}
