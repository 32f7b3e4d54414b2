using UnityEngine;
 
 
/// <summary>
/// This class holds the visibility attributes of objects used during cinematics
/// </summary>
public class CinematicEventRotatingObjectVisibility : CinematicEvent
{
    #region fields
 
    /// <summary>
    /// Gets or sets the ObjectName attribute
    /// </summary>
    public string ObjectName = string.Empty;         // name of resource    
    /// <summary>
    /// Must resolve to an object at the begin bound, since its transform is read there without a
    /// null check.
    /// </summary>
    public string ParentObjectName = string.Empty;         // name of resource    
    /// <summary>
    /// Both hooks are measured from a point half an extent (localScale times 5 on x and z) off the
    /// centre, with y growing downward.
    /// </summary>
    public Vector3 ObjectHookPosition = Vector3.zero;          // hook position on object
    public Vector3 ParentHookPosition = Vector3.zero;          // hook position on parent
 
    /// <summary>
    /// Returns or sets the object dimensions
    /// </summary>
    public Vector2 Size = new Vector2(1024, 638f);    // size of object
    private GameObject RotationPointObject;
    GameObject parent;
 
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicEventRotatingObjectVisibility class
    /// </summary>
    /// <param name="Owner">A reference to the cinematic loader</param>
    public CinematicEventRotatingObjectVisibility(CinematicLoader Owner)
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
        BeginBound = new CinematicEventBound(this, BoundType.Begin, BoundPriority.VisibilityBegin, BeginTime);
        EndBound = new CinematicEventBound(this, BoundType.End, BoundPriority.VisibilityEnd, EndTime);
    }
 
    /// <summary>
    /// Triggers this object's begin bound
    /// </summary>  
    protected override void TriggerBeginBoundOnEvent()
    {
        if (ObjectName.Length > 0)
        {
            // flag active
            mIsActive = true;
 
            mOwner.DisplayObject(ObjectName, ObjectHookPosition, Size);
 
            GameObject child = mOwner.GetCinematicObject(ObjectName);
            parent = mOwner.GetCinematicObject(ParentObjectName);
            // E.g. parent localScale (2,1,3) and hook (4,6,0) give (4-10, 6-15, 0) = (-6,-9,0),
            // flipped to (-6,9,0), so the hook sits at parent.position + (-6,9,0).
            Vector3 offset = ParentHookPosition - new Vector3(parent.transform.localScale.x * 5, parent.transform.localScale.z * 5,0);
            offset = new Vector3(offset.x, -offset.y, offset.z);
            Vector3 ParentPosition = parent.transform.position + offset;
 
            // The child's hook is found the same way and subtracted, so the child's hook lands on
            // the parent's hook point.
            offset = ObjectHookPosition - new Vector3(child.transform.localScale.x * 5, child.transform.localScale.z * 5, 0);
            offset = new Vector3(offset.x, -offset.y, offset.z);            
            child.transform.position = ParentPosition - offset;
            // Keeps the child 10 units below the parent on z, whatever z the child had.
            child.transform.position = new Vector3(child.transform.position.x, child.transform.position.y, parent.transform.position.z - 10);
            // A pivot at the parent's hook, parented to the parent, so the child turns about the
            // hook and follows the parent.
            RotationPointObject = new GameObject();
            RotationPointObject.transform.parent = parent.transform;
            RotationPointObject.name = "rotationPoint";
            RotationPointObject.transform.position = ParentPosition;
            RotationPointObject.transform.rotation = Quaternion.identity;
            RotationPointObject.transform.localScale = Vector3.one;
            // A child that already has a parent keeps it and is not moved under the pivot.
            if (child.transform.parent == null)
            {
                child.transform.parent = RotationPointObject.transform;
            }
        }
    }
 
    /// <summary>
    /// Triggers this object's end bound
    /// </summary>
    protected override void TriggerEndBoundOnEvent()
    {
        mIsActive = false;
 
        // Only hides the object; the pivot and the parenting set up at the begin bound stay in
        // place.
        mOwner.HideObject(ObjectName);        
    }
 
    #endregion
}
