/*
 * Turns its object by -45 degrees around z each time its timer reaches 0.2, restarting the timer
 * after each step; eight steps make one full turn.
 */
using UnityEngine;

public class LoadingRotator : MonoBehaviour
{
    private Timer timer = new Timer();
    private readonly float timeForRotation = 0.2f;

    void Start()
    {
        this.timer.startTime();
    }

    void Update()
    {
        this.timer.Update();
        if (timer.getTime() >= this.timeForRotation)
        {
            this.timer.resetTime();
            this.gameObject.transform.Rotate(0, 0, -45); //moves 45 degrees
            timer.startTime();
        }   
    }
}
