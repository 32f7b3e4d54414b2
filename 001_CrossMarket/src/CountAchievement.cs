/*
 * Counts toward a fixed target. The count is loaded from the serializer under the bare ID at
 * construction, capped at amountNeeded by SetCount, and written back only by SaveToProfile.
 * Progress is the count as a percentage of the target.
 */
using UnityEngine;

public class CountAchievement : Achievement
{
    public CountAchievement(string id, int amountNeeded, bool hidden) : base(id, hidden)
    {
        amount = AchievementManager.Instance.Serializer.LoadInt(ID, 0);
        this.amountNeeded = amountNeeded;
    }

    public int amount
    {
        get;
        private set;
    }
    
    public int amountNeeded
    {
        get;
        private set;
    }

    public override float GetProgress()
    {
        // For example, amount 3 of 4 gives 75.
        return (amount / (float) amountNeeded) * 100f;         
    }
    
    public override void Reset()
    {
        SetCount(0);
    }
    
    public void AddToCount(int toAdd)
    {
        SetCount(amount + toAdd);
    }

    public void SetCount(int val)
    {
        amount = val;

        // Only the upper bound is applied: adding 5 to 3 of 4 stores 4.
        if (amount > amountNeeded)
            amount = amountNeeded;
    }
    
    public override void SaveToProfile()
    {
        AchievementManager.Instance.Serializer.SaveInt(ID, amount);
    }

    public override void RestoreProgress(float progress)
    {
        if (progress == 100f)
        {
            amount = amountNeeded;
        }
        else
        {
            // Truncates toward zero: 50 with 5 needed gives 2.
            amount = (int)((progress * 0.01f) * amountNeeded);   
        }
    }
    
    protected override string Describe()
    {
        return string.Format("amount={0}, amountNeeded={1}", amount, amountNeeded);
    }
}
