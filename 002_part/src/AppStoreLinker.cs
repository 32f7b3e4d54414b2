/*
 * Fetches a small text file whose contents are an app store address and opens that address.
 * LinkToAppStore starts the request and a coroutine that waits for it, then releases the request
 * and removes this component.
 */
using UnityEngine;
using System.Collections;
using System;

public class AppStoreLinker : MonoBehaviour, IDisposable
{
    WWW mDownload = null;
    string mUrlToFindAppStoreLink = "http://downloads.example/pyramid/AppStore/AppStoreLink.txt";

    IEnumerator downloadTextFile(){
        yield return mDownload;
        if (mDownload.text.Length == 0)
        {
            Debug.Log("COULD NOT FIND LINK TO APPSTORE");
        }
        else
        {
            Debug.Log("LINK TO APPSTORE FOUND");
        }
        // The downloaded text is used directly as the address to open.
        Application.OpenURL(mDownload.text);
        mDownload.Dispose();
        mDownload = null;
        // Destroy(this) removes only this component and leaves its GameObject in place.
        Destroy(this);
    }

    public void LinkToAppStore()
    {
        mDownload =  new WWW(mUrlToFindAppStoreLink);
        StartCoroutine(downloadTextFile());
    }

    ~AppStoreLinker()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // The finalizer passes false, so the request is released only by an explicit Dispose call
        // or by the coroutine.
        if (disposing && mDownload != null)
        {
            mDownload.Dispose();
            mDownload = null;
        }
    }
}
