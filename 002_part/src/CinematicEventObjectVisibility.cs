using UnityEngine;
 
 
/// <summary>
/// This class holds the visibility attributes of objects used during cinematics
/// </summary>
public class CinematicEventObjectVisibility : CinematicEvent
{
    #region fields
 
    /// <summary>
    /// Gets or sets the ObjectName attribute
    /// </summary>
    public string ObjectName = string.Empty;         // name of resource
 
    /// <summary>
    /// Returns or sets the object position
    /// </summary>
    public Vector3 Position = Vector3.zero;          // position of object
 
    /// <summary>
    /// Returns or sets the object dimensions
    /// </summary>
    public Vector2 Size = new Vector2(1024, 638f);    // size of object
 
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicEventObjectVisibility class
    /// </summary>
    /// <param name="Owner">A reference to the cinematic loader</param>
    public CinematicEventObjectVisibility(CinematicLoader Owner)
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
        // Uses the visibility priorities instead of the generic ones, so bounds at the same time
        // are ordered against other bound kinds by BoundPriority.
        BeginBound = new CinematicEventBound(this, BoundType.Begin, BoundPriority.VisibilityBegin, BeginTime);
        EndBound = new CinematicEventBound(this, BoundType.End, BoundPriority.VisibilityEnd, EndTime);
    }
 
    /// <summary>
    /// Triggers this object's begin bound
    /// </summary>  
    protected override void TriggerBeginBoundOnEvent()
    {
        // An empty name displays nothing and leaves the event inactive.
        if (ObjectName.Length > 0)
        {
            // flag active
            mIsActive = true;
            mOwner.DisplayObject(ObjectName, Position, Size);
        }
    }
 
    /// <summary>
    /// Triggers this object's end bound
    /// </summary>
    protected override void TriggerEndBoundOnEvent()
    {
        mIsActive = false;
 
        // Hides by name even when the begin bound displayed nothing, so an empty ObjectName still
        // reaches HideObject.
        mOwner.HideObject(ObjectName);            
    }
 
    #endregion
}
