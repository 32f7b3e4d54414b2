/*
 * Asks native iOS code whether music is playing; on any other runtime platform it returns false
 * without calling the native function.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class MediaPlayerBinding
{

    [DllImport("__Internal")]
    [return: MarshalAs(UnmanagedType.U1)]
    private static extern bool _IsMusicPlaying();

    [System.Security.SecurityCritical]
    public static bool IsMusicPlaying()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return _IsMusicPlaying();
        }
        else
        {
            return false;
        }
    }

}
