/*
 * Times a span between Start and Stop and fires the inherited trigger only when the measured span
 * reaches targetTime. A startTime of 0 marks that no timing is running.
 */
using System;
using UnityEngine;

public class DurationAchievement : SingleTrigger
{
    public DurationAchievement(string id, float targetTime, bool hidden) : base(id, hidden) 
    {
        this.targetTime = targetTime;
    }

    public float startTime { get; protected set;}
    public float targetTime { get; protected set;}
    
    public void Start()
    {
        this.startTime = Time.time;
    }

    public void Stop()
    {
        if (this.startTime == 0)
        {
            Debug.LogError("Stop with no start");
        }

        float durationTime = Time.time - this.startTime;

        // Clamping makes the equality test mean elapsed >= targetTime. Example: target 10, started
        // at 5 and stopped at 17, gives 10 and triggers.
        durationTime = Math.Min(durationTime, this.targetTime);

        this.startTime = 0;

        if (durationTime == this.targetTime)
        {
            base.Trigger();
        }
    }
    
    protected override string Describe()
    {
        return string.Format("startTime={0}, targetTime={1} {2}", startTime, targetTime, base.Describe());
    }
}
