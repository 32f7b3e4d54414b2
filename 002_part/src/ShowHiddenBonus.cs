/*
 * Reveals hidden treasures. On start it spawns one HiddenBonus for each entry in the manager's
 * hidden value list, each sharing this bonus's duration. It ends itself once the manager's
 * ressourceList of them is empty. Its serialized form adds the remaining treasures, so Deserialize
 * can refill the value list through RestoreListFormSerial before Start rebuilds them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ShowHiddenBonus : BaseConsumable
{



    // Use this for initialization
    void Start()
    {
        base.Start();
        BonusDictionary.Add(ConsumablesManager.BonusType.HiddenTreasure, 0);
        CreateHidden();

    }

    void CreateHidden()
    {
        // Each treasure is also added to ressourceList, which HiddenBonus.Destroy shrinks and
        // Update watches.
        foreach (ConsumablesManager.HiddenItem item in ConsumablesManager.GetHiddenBonusValueList())
        {
            GameObject newBonusGO = new GameObject("HiddenTreasure");
            newBonusGO.AddComponent<HiddenBonus>();
            HiddenBonus newBonus = newBonusGO.GetComponent<HiddenBonus>();
            newBonus.Duration = mDuration;
            newBonus.Type = item.Type;
            newBonus.Position = item.Position;
            newBonus.Quantity = (int)item.Value;
            ConsumablesManager.Instance().ressourceList.Add(newBonus);
        }
    }

    public override string GetSpriteName()
    {
        return "icon_bonus_hidden";
    }

    public override string Serialize()
    {
        string Serialized = base.Serialize();
        List<HiddenBonus> list = ConsumablesManager.Instance().ressourceList;

        // Appends the count at index 7, then at index 8 each treasure as '|type+quantity+x+y'. Two
        // treasures add, for example, '2&|gold+50+10+20|stone+30+5+8'.
        Serialized += ConsumablesManager.Instance().ressourceList.Count + "&";

        foreach (HiddenBonus item in list)
        {
            Serialized += "|" + item.Type + "+";
            Serialized += item.Quantity + "+";
            Serialized += item.Position.x + "+";
            Serialized += item.Position.y;
        }
            
        return Serialized;
    }

    // Update is called once per frame
    void Update()
    {
        // Checked before the timer, so collecting the last treasure ends the bonus on the next
        // frame even while time is frozen.
        if (ConsumablesManager.Instance().ressourceList.Count == 0)
            Destroy();

        if (ResourceManager.Instance().GetElapsedTime() > 0)
            base.Update();
        else
            mStartedTime = Time.time;
    }

    public override void Destroy()
    {
        BonusDictionary.Remove(ConsumablesManager.BonusType.HiddenTreasure);
        base.Destroy();
    }

    public void RestoreListFormSerial(string[] Serial)
    {
        // The static list is cleared first so only the saved treasures are spawned. Index 0 is
        // skipped because the text before the first '|' is empty.
        ConsumablesManager.HiddenBonusValueList.Clear();
        for(int i = 1; i < Serial.Length; i++)
        {
            string[] item = Serial[i].Split('+');
            ConsumablesManager.HiddenBonusValueList.Add(new ConsumablesManager.HiddenItem(item[0], new Vector2(float.Parse(item[2]), float.Parse(item[3])),int.Parse(item[1])));
        }

    }
}
