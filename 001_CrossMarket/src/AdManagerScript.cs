using UnityEngine;
using System.Collections.Generic;

public class AdManagerScript : MonoBehaviour {

	public enum HorizontalPosition
	{
		Left = 0,
		Center = 1,
		Right = 2
	}
	
	public enum VerticalPosition
	{
		Top = 0,
		Center = 1,
		Bottom = 2
	}
	
	private static AdManagerScript _instance = null;
	
	public string AndroidPublisherID;
	public string iPhonePublisherID;
	public string iPadPublisherID;
	public List<string> androidTestDevices;
	
	public string PublisherID {
		get {
#if UNITY_IPHONE
			return iPhonePublisherID;
#elif UNITY_ANDROID
			return AndroidPublisherID;
#else
			return string.Empty;					
#endif			
		}		
	}
	
	public bool showAdOnLoad = true;
	
	public static bool IsBannerActive = false;
	
	public AdManagerScript.VerticalPosition verticalPosition = AdManagerScript.VerticalPosition.Top;
	public AdManagerScript.HorizontalPosition horizontalPosition = AdManagerScript.HorizontalPosition.Center;
	public Vector2 adOffset = Vector2.zero;

	public AdMobAndroidAd androidTabletBannerType = AdMobAndroidAd.tablet300x250;
	public AdMobBannerType iPadBannerType = AdMobBannerType.iPad_728x90;

	
	public void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		_instance = this;
		
		if (showAdOnLoad)
		{
			ShowAd();
		}
	}
	
	
	private void OnApplicationPause(bool isPaused)
	{
		if (isPaused == false && IsBannerActive == true)
		{
			ShowAdImpl();
		}
	}	

	public static void ShowAd()
	{
		_instance.ShowAdImpl();
	}
	
	public static void HideAd()
	{
		_instance.HideAdImpl();
	}
	
	public static void RefreshAd()
	{
		_instance.RefreshAdImpl();
	}
	
	public static void GetBannerRect( out float posX, out float posY, out float width, out float height)
	{
		_instance.GetBannerRectImpl( out posX, out posY, out width, out height);
	}
	
	private void ShowAdImpl()
	{
		float posX;
		float posY;
		float width;
		float height;
		
		GetBannerRectImpl( out posX, out posY, out width, out height);
	}

	
	void GetBannerRectImpl( out float posX, out float posY, out float width, out float height)
	{
		posX = 0;
		posY = 0;
		width = 0;
		height = 0;		
	}

	private void HideAdImpl()
	{
		
	}

	private void RefreshAdImpl()
	{
	}

	private bool IsTablet
	{
		get
		{
			return true;
		}
	}
	
}
