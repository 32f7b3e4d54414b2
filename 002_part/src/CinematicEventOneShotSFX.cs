using UnityEngine;
 
 
/// <summary>
/// This class holds the one-shot sound information associated with cinematics
/// </summary>
public class CinematicEventOneShotSFX : CinematicEvent
{
    #region fields
 
    /// <summary>
    /// Returns or sets the SFX name
    /// </summary>
    public string SFXName = string.Empty;            // SFX name
 
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicEventOneShotSFX class
    /// </summary>
    /// <param name="Owner">A reference to the cinematic loader</param>
    public CinematicEventOneShotSFX(CinematicLoader Owner)
        : base(Owner)
    {
    }
 
    #endregion
 
    #region methods
 
    /// <summary>
    /// Creates the event's bounds
    /// </summary>
    /// <param name="BeginTime">The event's begin time</param>
    /// <param name="EndTime">The event's end time</param>
    /// <param name="BeginBound">Returns the begin bound</param>
    /// <param name="EndBound">Returns the end bound</param>
    public override void Createbounds(float BeginTime, float EndTime, out CinematicEventBound BeginBound, out CinematicEventBound EndBound)
    {
        BeginBound = new CinematicEventBound(this, BoundType.Begin, BoundPriority.GenericBegin, BeginTime);
        // The end bound only clears the active flag; nothing here stops the sound, so EndTime
        // bounds the active state alone.
        EndBound = new CinematicEventBound(this, BoundType.End, BoundPriority.GenericEnd, EndTime);
    }
 
    /// <summary>
    /// Triggers this object's begin bound
    /// </summary>  
    protected override void TriggerBeginBoundOnEvent()
    {
        // Unlike the looping event, an empty SFXName is not filtered out; the name goes to
        // AudioManager as is and the event still flags active.
        AudioManager.PlayOneShotSFX(SFXName);
        
        // set active
        mIsActive = true;
    }
 
    /// <summary>
    /// Triggers this object's end bound
    /// </summary>
    protected override void TriggerEndBoundOnEvent()
    {
        mIsActive = false;
          
    }
 
    #endregion
}
