/*
 * Each frame sets the attached ScreenMask's pixel size from an eased value of the time since
 * Start, and destroys the game object once Duration seconds have passed.
 */
using UnityEngine;
 
public class ScreenFlash : MonoBehaviour
{
    float mStartedTime;
    public float Duration = 1.5f;
    // Use this for initialization
    void Start()
    {
        mStartedTime = Time.time;
    }
 
    // Update is called once per frame
    void Update()
    {
        // Destroy is deferred to the end of the frame, so the pixel size below is still set on the
        // final frame.
        if (Time.time - mStartedTime >= Duration)
            Destroy(this.gameObject);
 
        float ChangeValue = Equations.ChangeFloat(Time.time - mStartedTime, 0f, 1f, 0.75f,Ease.EaseInOutSine);
        this.gameObject.GetComponent<ScreenMask>().pixelSize = 1000 + 1500 * ChangeValue;
    }
}
