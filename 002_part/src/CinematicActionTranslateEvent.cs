using UnityEngine;
 
 
/// <summary>
/// This class holds the attribues associated with translating an object
/// </summary>
public class CinematicActionTranslateEvent : CinematicActionEvent
{
    #region fields
    /// <summary>
    /// Gets or sets the object translation vector
    /// </summary>
    public Vector3 TargetDisplacement = Vector3.zero;// the displacement vector
 
    /// <summary>
    /// Stores the original position of the target object for proper translation
    /// </summary>
    private Vector3 TargetOriginalPosition = Vector3.zero;
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicActionTranslateEvent class
    /// </summary>
    /// <param name="Owner">A reference to the cinematic loader</param>
    public CinematicActionTranslateEvent(CinematicLoader Owner)
        : base(Owner)
    {
    }
    #endregion
 
    #region methods
 
    /// <summary>
    /// The event to be called upon reaching this event's starting time
    /// </summary>  
    protected override void TriggerBeginBoundOnEvent()
    {
        // The start position is captured here, so the displacement is relative to where the object
        // is when the event starts; ObjectName must resolve, since the object is used without a
        // null check.
        mIsActive = true; // flag activity        
 
        // get object
        CinematicObject = mOwner.GetCinematicObject(ObjectName);// get the object to change its position
 
        // get position      
        TargetOriginalPosition = CinematicObject.transform.position;
    }
 
    /// <summary>
    /// The event to be called while this event is running
    /// </summary>
    /// <param name="Dt">The elapsed time since the last frame</param>
    public override void UpdateEvent(float Dt)
    {
        // ignore if inactive
        if (!mIsActive)
            return;
 
        // update timer
        mTimer += Dt;
 
        // set position
        CinematicObject.transform.position = TargetOriginalPosition + TargetDisplacement * Mathf.Clamp01(mTimer / (Duration));
    }
 
    /// <summary>
    /// The event to be called upon reaching this event's end time
    /// </summary>
    protected override void TriggerEndBoundOnEvent()
    {
        // Snaps to the full displacement whatever progress the last frame reached; e.g. Duration 2
        // stopping at mTimer 1.5 jumps from 0.75 of the way to all of it.
        mIsActive = false; // close activity
 
        // set position
        CinematicObject.transform.position = TargetOriginalPosition + TargetDisplacement;
    }
 
    #endregion
}
