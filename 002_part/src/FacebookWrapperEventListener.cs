/*
 * Reacts to the sign-in and graph events of the Facebook wrapper by posting a message to the
 * user's feed once sign-in succeeds. If the shared params object holds a pending temple index, it
 * sends a temple completion post; otherwise it sends a connection post once per save. Each post
 * sends a graph POST to "feed", triggers the PostFacebook achievement and saves a posted flag.
 * Failures are only logged.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacebookWrapperEventListener : MonoBehaviour
{
	void Start()
	{
		// Keeps the listener across scene loads, so a sign-in result that arrives after a level
		// change still reaches it.
		DontDestroyOnLoad(this);
	}
	
	void OnEnable()
	{
		// These subscriptions are removed again in OnDisable, so the static events never keep
		// calling a disabled or destroyed listener.
		FacebookWrapperManager.authDidSucceedEvent += authDidSucceedEvent;
		FacebookWrapperManager.authDidFailedEvent += authDidFailedEvent;
		FacebookWrapperManager.graphRequestDidSucceedEvent += graphRequestDidSucceedEvent;
		FacebookWrapperManager.graphRequestDidFailEvent += graphRequestDidFailEvent;
	}
	
	
	void OnDisable()
	{
		FacebookWrapperManager.authDidSucceedEvent -= authDidSucceedEvent;
		FacebookWrapperManager.authDidFailedEvent -= authDidFailedEvent;
		FacebookWrapperManager.graphRequestDidSucceedEvent -= graphRequestDidSucceedEvent;
		FacebookWrapperManager.graphRequestDidFailEvent -= graphRequestDidFailEvent;
	}
	
	public void authDidSucceedEvent()
	{
		Debug.Log("FacebookWrapperEventListener.authDidSucceedEvent");
		
		// A value of -1 means no temple post is pending. Slot 0 of HasPostedOnFacebook marks the
		// connection post, so that post goes out only while the slot is not 1.
		if (LoadLevelHelper.ParamObject.GetComponent<ParamsObject>().mTemplePostIndex != -1)
		{
			PostTempleCompletion();
		}
		else if (SaveGameGlobals.Instance.HasPostedOnFacebook[0] != 1)
		{
			PostConnection();
		}
	}
	
	public void PostTempleCompletion()
	{
		ParamsObject paramObject = LoadLevelHelper.ParamObject.GetComponent<ParamsObject>();
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		parameters.Add("access_token", FacebookWrapper.GetSessionToken());
		// mTemplePostIndex picks the suffix of the localized message key, the picture and the slot
		// of the saved flag. It must therefore be a valid index into both FacebookChapterPictures
		// and HasPostedOnFacebook.
		parameters.Add("message", LocalizationManager.GetLocalizedText("FACEBOOK_POST_MESSAGE_" + paramObject.mTemplePostIndex).str);
		parameters.Add("picture", GlobalConfig.FacebookChapterPictures[paramObject.mTemplePostIndex]);
		if (LocalizationManager.Language == "fr")
		{
			parameters.Add("link", "http://www.game-studio.example/fr/jeux/pyramid-rising.html");
		}
		else
		{
			parameters.Add("link", "http://www.game-studio.example/en/games/pyramid-rising-en.html");
		}
		parameters.Add("name", "Pyramid Rising");
		
		FacebookWrapper.GraphRequest("feed", "POST", parameters);
		
		AchievementManager.Instance.Get<SingleTrigger>("PostFacebook").Trigger();
		
		// The flag is saved as soon as the request is sent, not when the graph call succeeds.
		// Resetting the index to -1 stops the next sign-in success from repeating this post.
		SaveGameGlobals.Instance.HasPostedOnFacebook[paramObject.mTemplePostIndex] = 1;
		SaveGameGlobals.Instance.Save();
		paramObject.mTemplePostIndex = -1;
	}
	
	public void PostConnection()
	{
		Debug.Log("PostConnection");
		
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		
		parameters.Add("access_token", FacebookWrapper.GetSessionToken());
		parameters.Add("message", LocalizationManager.GetLocalizedText("FACEBOOK_CONNECTION_SUCCEED_POST").str);
		parameters.Add("picture", GlobalConfig.FacebookChapterPictures[0]);
		if (LocalizationManager.Language == "fr")
		{
			parameters.Add("link", "http://www.game-studio.example/fr/jeux/pyramid-rising.html");
		}
		else
		{
			parameters.Add("link", "http://www.game-studio.example/en/games/pyramid-rising-en.html");
		}
		parameters.Add("name", "Pyramid Rising");
		
		FacebookWrapper.GraphRequest("feed", "POST", parameters);
		
		AchievementManager.Instance.Get<SingleTrigger>("PostFacebook").Trigger();
		
		SaveGameGlobals.Instance.HasPostedOnFacebook[0] = 1;
		SaveGameGlobals.Instance.Save();
	}
	
	private void authDidFailedEvent(string error)
	{
		Debug.Log("authDidFailedEvent - " + error );
	}
	
	private void graphRequestDidSucceedEvent(object obj)
	{
	}
	
	private void graphRequestDidFailEvent(string error)
	{
		Debug.Log("graphRequestDidFailEvent - " + error );
	}
}
