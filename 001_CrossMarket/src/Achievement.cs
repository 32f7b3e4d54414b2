/*
 * Base for achievements. Subclasses supply progress on a 0 to 100 scale. The base sends progress
 * reports to AchievementManager.Instance and stores the completed flag through its Serializer, so
 * the manager and its serializer must exist before any member here is used.
 */
using UnityEngine;

public abstract class Achievement
{
    private const string completedStatusSuffix = "_Completed";
    bool hidden;
    
    public Achievement (string id, bool hidden) 
    {
        ID = id;
        this.hidden = hidden;
    }

    public bool Visible
    {
        get
        {
            // A hidden achievement counts as visible only once its progress is exactly 100.
            return !hidden || GetProgress() == 100;
        }
    }

    public string ID
    {
        get; private set;
    }

    public virtual void SaveToProfile()
    {
    }

    // hide / show handled by report progress because it's easy
    public bool Completed
    {
        get
        {
            return AchievementManager.Instance.Serializer.LoadBool(ID + Achievement.completedStatusSuffix, false);
        }

        set
        {
            AchievementManager.Instance.Serializer.SaveBool(ID + Achievement.completedStatusSuffix, value);
        }
    }

    public void ReportProgress()
    {
        
            ReportProgress(GetProgress());
        
    }

    public abstract float GetProgress();
    public abstract void Reset();
    
    protected void ReportProgress(float progress)
    {
            // Invisible achievements (hidden and unfinished) are never sent, so a hidden one first
            // reaches the platform when it hits 100.
            if (Visible)
            {
                AchievementManager.Instance.ReportProgress(ID, progress);
            }
        
    }
    
    public override string ToString()
    {
        return string.Format("[{0}] progress={1} {2}", ID, GetProgress(), Describe());
    }

    public abstract void RestoreProgress(float progress);
    
    protected abstract string Describe();

}
