using UnityEngine;
 
 
/// <summary>
/// This class holds the attribues associated with rotating an object
/// </summary>
public class CinematicActionRotationEvent : CinematicActionEvent
{    
    #region fields
    /// <summary>
    /// The grandparent of the rotated object, matching the layout
    /// CinematicEventRotatingObjectVisibility builds: object, then rotation point, then parent.
    /// </summary>
    GameObject parent;
    private float originalRotationAngle;
    private Vector3 RotationAxis = Vector3.right;
    float currentRotationAngle;
    Vector3 rotationPoint = Vector3.zero;
    Vector3 ParentPosition = Vector3.zero;
    Vector2 ParentOriginalSize = new Vector2(0,0);
    public float DesiredRotationAngle;
    public float Speed;
    public bool RotateClockWise = true;
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicActionRotationEvent class
    /// </summary>
    /// <param name="Owner">A reference to the cinematic loader</param>
    public CinematicActionRotationEvent(CinematicLoader Owner)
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
        mIsActive = true; // flag activity
      
        // get object
        CinematicObject = mOwner.GetCinematicObject(ObjectName);// get the object to change its rotation
 
        // ToAngleAxis gives the angle in degrees; RotationAxis is overwritten on every update.
        CinematicObject.transform.rotation.ToAngleAxis(out originalRotationAngle, out RotationAxis);
        // The object needs both a parent and a grandparent here; the grandparent's first child
        // serves as the pivot each frame.
        parent = CinematicObject.transform.parent.transform.parent.gameObject;        
    }
 
    /// <summary>
    /// The event to be called while this event is running
    /// </summary>
    /// <param name="Dt">The elapsed time since the last frame</param>
    public override void UpdateEvent(float Dt)
    {
 
        // update timer
        mTimer += Dt;
 
        currentRotationAngle = 0;
        CinematicObject.transform.rotation.ToAngleAxis(out currentRotationAngle, out RotationAxis);
 
        // Steps of Speed * Dt go on while the turned angle is within DesiredRotationAngle, so it
        // can overshoot by one step; e.g. Speed 90 at Dt 0.02 gives 1.8 degree steps.
        if (!RotateClockWise)
        {
            if ((currentRotationAngle - originalRotationAngle) <= DesiredRotationAngle)
            {
                CinematicObject.transform.RotateAround(parent.transform.GetChild(0).transform.position, Vector3.forward, Speed * Dt);
            }
        }
        else
        {
            // Same stepping about Vector3.back, with progress measured as original minus current
            // angle, the current angle signed by the z of its axis.
            if ((originalRotationAngle - currentRotationAngle * Mathf.Sign(RotationAxis.z)) <= DesiredRotationAngle)
            {
                CinematicObject.transform.RotateAround(parent.transform.GetChild(0).transform.position, Vector3.back, Speed * Dt);
            }
        }
    }
    /// <summary>
    /// The event to be called upon reaching this event's end time
    /// </summary>
    protected override void TriggerEndBoundOnEvent()
    {
        mIsActive = false; // close activity 
    }
 
    #endregion //methods
}
