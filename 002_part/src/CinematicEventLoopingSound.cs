using UnityEngine;
 
 
/// <summary>
/// This class holds the looping sound information associated with cinematics
/// </summary>
public class CinematicEventLoopingSound : CinematicEvent
{
    #region constants
    /// <summary>
    /// Shared by the early end bound and the fade, so the fade-out finishes at the event's
    /// scheduled end time.
    /// </summary>
    private const float LoopingSoundFadeDuration = 0.2f;      
    #endregion
 
    #region fields - Statistics
        
    /// <summary>
    /// Returns the sound component
    /// </summary>           
    public AudioSource LoopingSoundAudioSource;
 
    /// <summary>
    /// Returns or sets the looping sound name
    /// </summary>
    public string LoopingSoundName = string.Empty;
 
    #endregion
 
    #region constructor
 
    /// <summary>
    /// Initializes a new instance of the CinematicEventLoopingSound class
    /// </summary>
    /// <param name="Owner">A reference to the cinematic loader</param>
    public CinematicEventLoopingSound(CinematicLoader Owner)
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
        // The end bound fires LoopingSoundFadeDuration early so the fade ends at EndTime; e.g.
        // EndTime 5.0 puts the end bound at 4.8.
        EndBound = new CinematicEventBound(this, BoundType.End, BoundPriority.GenericEnd, EndTime - LoopingSoundFadeDuration);
    }
 
    /// <summary>
    /// Triggers this object's begin bound
    /// </summary>  
    protected override void TriggerBeginBoundOnEvent()
    {
        // An empty name plays nothing and leaves the event inactive; with no source ever assigned,
        // the end bound skips the fade.
        if (LoopingSoundName.Length > 0)
        {
            LoopingSoundAudioSource = AudioManager.PlayLoopingSFX(LoopingSoundName);
            mIsActive = true;
        }
    }
 
    /// <summary>
    /// Triggers this object's end bound
    /// </summary>
    protected override void TriggerEndBoundOnEvent()
    {
        mIsActive = false;
        if (LoopingSoundAudioSource != null)
        {
            AudioManager.FadeOutAndDestroySFX(LoopingSoundAudioSource, LoopingSoundFadeDuration);
        }
    }
 
    #endregion
}
