using UnityEngine;
 
 
/// <summary>
/// This class represents an abstract base class for action events in cinematics 
/// </summary>
public abstract class CinematicActionEvent : CinematicEvent
{ 
    #region variables
    /// <summary>
    /// Gets or sets the target object's name
    /// </summary>
    public string ObjectName = string.Empty;
        
    /// <summary>
    /// Gets or sets the duration of the event
    /// </summary>
    public float Duration;
 
    /// <summary>
    /// Gets the target object to manipulate
    /// </summary>
    protected GameObject CinematicObject;            
 
    /// <summary>
    /// Gets the current time for proper operation
    /// </summary>
    protected float mTimer;                     
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicActionEvent class
    /// </summary>
    /// <param name="Owner"> the owner of the cinematic clip the owns this event</param>
    public CinematicActionEvent(CinematicLoader Owner) : base(Owner)
    {
       
    }
    #endregion
 
    #region methods
    /// <summary>
    /// Creates the bounds for the event, i.e. cut-off start and end times
    /// </summary>
    /// <param name="BeginTime">The start time of the event</param>
    /// <param name="EndTime">The end time of the event</param>
    /// <param name="BeginBound">Returns the begining level boundary</param>
    /// <param name="EndBound">Returns the end level boundary</param>
    public override void Createbounds(float BeginTime, float EndTime, out CinematicEventBound BeginBound, out CinematicEventBound EndBound)
    {
        // All action events share the action priorities. Duration is the span the interpolating
        // subclasses run over and is separate from EndTime - BeginTime.
        BeginBound = new CinematicEventBound(this, BoundType.Begin, BoundPriority.ActionBegin, BeginTime);
        // Translate and scale snap to their final state at this bound, so a Duration longer than
        // the bound span is cut short here.
        EndBound = new CinematicEventBound(this, BoundType.End, BoundPriority.ActionEnd, EndTime);
    }
    #endregion
}//CinematicActionEvent class
