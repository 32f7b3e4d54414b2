/*
 * Exposes four static methods for splash, feedback, nag and flag reset, each with an empty body.
 */
using UnityEngine;

public class LORVOZASplashBinding
{
    public static void StartSplash()
    {
    }
    public static void StartFeedback()
    {
    }
    public static void StartNAG()
    {
    }
    public static void ResetSendedFlag()
    {
    }
}
