using UnityEngine;
 
 
/// <summary>
/// This class holds the attribues associated with scalaing an object
/// </summary>
public class CinematicActionScaleEvent : CinematicActionEvent
{
 
    #region fields
 
    /// <summary>
    /// Gets or sets the the target scale
    /// </summary>  
    public Vector3 TargetScale = new Vector3(1.0f, 1.0f, 1.0f);
 
    /// <summary>
    /// Stores the original scale of the target object for proper scaling
    /// </summary>
    private Vector3 TargetOriginalScale = new Vector3(1.0f, 1.0f, 1.0f);
 
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicActionScaleEvent class
    /// </summary>
    /// <param name="Owner">A reference to the cinematic loader</param>
    public CinematicActionScaleEvent(CinematicLoader Owner)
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
        // The original scale is read at this bound, so TargetScale is absolute and the change runs
        // from whatever scale the object has then.
        mIsActive = true; // flag activity      
 
        // get object
        CinematicObject = mOwner.GetCinematicObject(ObjectName); // get the object to change its scale
 
        // get scale      
        TargetOriginalScale = CinematicObject.transform.localScale;
    }
 
    /// <summary>
    /// The event to be called while this event is running
    /// </summary>
    /// <param name="Dt">The elapsed time since the last frame</param>
    public override void UpdateEvent(float Dt)
    {
        // update timer
        mTimer += Dt;
 
        // set scale
        if (CinematicObject != null)
        {
            // Linear blend; e.g. original (1,1,1), target (3,3,3), Duration 2, mTimer 0.5 gives 1
            // + 2 × 0.25 = 1.5 per axis. Progress stops at 1 once mTimer passes Duration.
            CinematicObject.transform.transform.localScale = TargetOriginalScale + (TargetScale - TargetOriginalScale) * Mathf.Clamp01(mTimer / (Duration));
        }
    }
 
    /// <summary>
    /// The event to be called upon reaching this event's end time
    /// </summary>
    protected override void TriggerEndBoundOnEvent()
    {
        // Snaps to TargetScale exactly, whatever progress the last update reached.
        mIsActive = false; // close activity 
 
        // set scale
        CinematicObject.transform.localScale = TargetScale;
    }
    #endregion
}
