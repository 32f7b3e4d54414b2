using UnityEngine;
 
 
/// <summary>
/// This class holds the attribues associated with scrolling an object's texture
/// </summary>
public class CinematicActionScrollTextureEvent : CinematicActionEvent
{
    #region fields
    /// <summary>
    /// Gets or sets the a reference to the target object's material
    /// </summary>
    private Material TargetMaterial;
 
    /// <summary>
    /// Gets or sets the object texture scrolling speed
    /// </summary>
    public Vector2 TextureScrollingSpeed = Vector2.zero;
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicActionScrollTextureEvent class
    /// </summary>
    /// <param name="Owner">A reference to the cinematic loader</param>
    public CinematicActionScrollTextureEvent(CinematicLoader Owner)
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
        CinematicObject = mOwner.GetCinematicObject(ObjectName);// get the object to scroll its texture
        // In Unity, renderer.material gives this renderer its own material instance, so the
        // scrolling touches only this object, not others sharing the material.
        TargetMaterial = CinematicObject.renderer.material;
    }
 
    /// <summary>
    /// The event to be called while this event is running
    /// </summary>
    /// <param name="Dt">The elapsed time since the last frame</param>
    public override void UpdateEvent(float Dt)
    {
        // The offset accumulates every frame; e.g. speed (0.5,0) at Dt 0.02 adds 0.01 on x per
        // frame.
        TargetMaterial.SetTextureOffset("_MainTex", TargetMaterial.GetTextureOffset("_MainTex") + TextureScrollingSpeed * Dt);
    }
 
    /// <summary>
    /// The event to be called upon reaching this event's end time
    /// </summary>
    protected override void TriggerEndBoundOnEvent()
    {
        // The offset reached so far is kept; nothing resets it here.
        mIsActive = false; // close activity         
    }
 
    #endregion
}
