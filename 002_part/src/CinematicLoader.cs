/*
 * Plays a scripted cinematic from a subtitle-format text asset. Start reads the parameters object,
 * finds the scene's camera, subtitle and fade objects, and parses the script into events whose
 * begin and end bounds share one time-sorted list. Each unpaused frame, Update advances a timer,
 * fires the bounds that have come due, and updates the events those bounds activated. The events
 * call back into the subtitle, fade and object methods here. When no event is active, or on Escape
 * or a click that hits something, TriggerCinematicEnd records progress once and hands control to
 * the parameters' callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System;
using System.Globalization;

public class CinematicLoader : MonoBehaviour
{
    /// <summary>
    /// Callback run once when the cinematic ends, given the index read from the parameters object.
    /// </summary>
    public interface ICinematicOnAnimationFinished
    {
        void OnAnimationFinished(int cinematicIndex);
    }

    public Shader cinematicShader;

    private Camera mCinematicCam;
    /// <summary>
    /// Seconds of cinematic time, advanced only in UpdateEventBounds; a bound fires once its time
    /// is at or below this value.
    /// </summary>
    private float mCinematicTimer;
    /// <summary>
    /// Camera position captured in Start; DisplayObject places panels relative to it.
    /// </summary>
    private Vector3 mCinematicWorldCenterPosition = Vector3.zero;
    /// <summary>
    /// Content of the subtitle last shown, so that HideSubtitle only hides when the ending subtitle
    /// is still the one on screen.
    /// </summary>
    private string mCurrentContentDisplayed = string.Empty;
    private float StartedTime;
    /// <summary>
    /// Index of the last bound known to have fired; scans resume just after it, and -1 means none
    /// has fired yet.
    /// </summary>
    private int mLastCinematicTriggerIndex = -1;
    private int cinematicIndex;
    /// <summary>
    /// Lets TriggerCinematicEnd do its work only once.
    /// </summary>
    private bool mCinematicEnded = false;


    private Vector3 mRotatePt = Vector3.zero;
    private Vector3 mLinkVector = Vector3.zero;

    /// <summary>
    /// Every begin and end bound, sorted by time and then priority after loading, and cleared when
    /// the cinematic ends.
    /// </summary>
    private List<CinematicEventBound> mEventBoundsList = new List<CinematicEventBound>();
    /// <summary>
    /// Events touched by a fired bound that still report themselves active; each one gets
    /// UpdateEvent on every unpaused frame.
    /// </summary>
    private List<CinematicEvent> mActiveEventList = new List<CinematicEvent>();

    // Texts are displayed on top of the camera, and the camera is always facing up. 
    // In local space where the x axis is up horizontal, the y axis is down vertical, the cam is  in z negative
    // So whenever we want to display content we have to take accounts of several orientation
    // The cam to top left is there to make the conversion
    // Screen width and heigh are respectively 1024 and 768
    private Vector3 camToTopLeft = new Vector3(-1024 / 2, 768 / 2 - 42, 0);
    /// <summary>
    /// Panels created by DisplayObject, keyed by object name; GetCinematicObject and HideObject
    /// look them up here.
    /// </summary>
    private Dictionary<string, GameObject> mCinematicObjectDict = new Dictionary<string, GameObject>();
    private TextLabel subtitles;
    private MeshRenderer subtitlesBackground;
    private ICinematicOnAnimationFinished onAnimationFinished;

    /// <summary>
    /// Scene objects used as speaker portraits; DisplaySubtitle turns one of them on and the rest
    /// off.
    /// </summary>
    private static List<string> mThumbnails = new List<string>
    {
                "ThumbHapou",
                 "ThumbHattie",
                 "ThumbKanak",
                 "ThumbSenmout",
                 "ThumbTouti",
                "ThumbTrex"
    };

    #region SRT File Initializing



    /// <summary>
    /// Started from Start. Waiting for the end of the frame lets Start finish reading the
    /// persistent parameters object before it is destroyed, so a later GetOrCreate builds a new
    /// one.
    /// </summary>
    private IEnumerator endOfFrame()
    {
        yield return new WaitForEndOfFrame();
        CinematicParamsObject param = CinematicParamsObject.GetOrCreate();
        Destroy(param.gameObject);
    }

    #endregion

#region scene object display

    /// <summary>
    /// "Cam" is reserved for the cinematic camera. Any other name must have been shown by
    /// DisplayObject and not yet hidden; otherwise a warning is logged and null is returned.
    /// </summary>
    public GameObject GetCinematicObject(string ObjectName)
    {
        if (ObjectName == "Cam")
        {
            return mCinematicCam.gameObject;
        }
        else if (mCinematicObjectDict.ContainsKey(ObjectName))
        {
            return mCinematicObjectDict[ObjectName];
        }
        else
        {
            Debug.LogWarning("CinematicLoader: Trying to retrieve unknown object ! Object name is [" + ObjectName + "]");
            return null;
        }
    }

    #region init
    /// <summary>
    /// Values are copied out of the parameters object here because endOfFrame destroys it.
    /// mFadeMask has to be found before any event calls SetFadeMask. The scene needs objects named
    /// Subtitles, SubtitlesBackground, FadeMask and AutoAdjustingCamera.
    /// </summary>
    void Start()
    {
        CinematicParamsObject param = CinematicParamsObject.GetOrCreate();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        cinematicIndex = param.cinematicIndex;
        subtitles = GameObject.Find("Subtitles").GetComponent<TextLabel>();
        subtitlesBackground = GameObject.Find("SubtitlesBackground").GetComponent<MeshRenderer>();
        mFadeMask = GameObject.Find("FadeMask").GetComponent<MeshRenderer>();
        onAnimationFinished = ((CinematicParamsObject)param).onAnimationFinished;

        mCinematicCam = GameObject.Find("AutoAdjustingCamera").camera;
        mCinematicWorldCenterPosition = mCinematicCam.transform.position;

        StartedTime = Time.time;

        LoadSubtitles(param.SubtitleAsset);
        // The empty string matches mCurrentContentDisplayed's initial value, so this call hides
        // the text, its background and every portrait before playback starts.
        HideSubtitle(string.Empty);

        StartCoroutine(endOfFrame());
    }
    #endregion

    /// <summary>
    /// A block is one line that is read and discarded, then a time line, then content lines up to a
    /// blank line or the end of the text. A missing asset leaves the bound list empty, which ends
    /// the cinematic on the first update.
    /// </summary>
    void LoadSubtitles(string subtitleAsset)
    {

        TextAsset asset = AssetLoader.Load<TextAsset>(subtitleAsset);
        if (asset == null)
        {
            return;
        }

        StringReader reader = new StringReader(asset.text);
        while (true)
        {
            string durationString = reader.ReadLine();
            if (durationString == null)
            {
                break;
            }

            // Ignore empty line between blocks
            if (string.IsNullOrEmpty(durationString))
            {
                continue;
            }

            // This line, not durationString, holds the time range that AddCinematicEvent parses,
            // for example 00:00:01,000 --> 00:00:04,500.
            String contentString = reader.ReadLine();
            if (contentString == null)
            {
                break;
            }

            // content can be multiple lines
            StringBuilder contentBuilder = new StringBuilder();
            while (true)
            {
                string content = reader.ReadLine();
                // A null line also ends the block, so a last block without a trailing blank line
                // is still added.
                if (string.IsNullOrEmpty(content))
                {
                    break;
                }
                contentBuilder.AppendLine(content);
            }

            AddCinematicEvent(contentString, contentBuilder.ToString());
        }

        // The sort is required because UpdateEventBounds walks the list in order and stops at the
        // first bound still in the future.
        mEventBoundsList.Sort();
    }

    /// <summary>
    /// Builds one event from a time line and its content. The leading keyword picks the event type,
    /// space-separated key=value tokens fill its fields, and content matching no keyword becomes a
    /// subtitle. Unknown keys are ignored, while a missing value or a malformed number throws.
    /// </summary>
    void AddCinematicEvent(string durationString, string content)
    {
        // "00:00:01,000 --> 00:00:04,500" becomes two parts, which parse as 1.0 and 4.5 seconds.
        durationString = durationString.Replace(" --> ", "|"); // Allow us to split easier
        string[] durationStrings = durationString.Split('|');
        float beginTime = ParseSRTTime(durationStrings[0]);
        float endTime = ParseSRTTime(durationStrings[1]);

        // Strips the line breaks that AppendLine added after each content line.
        content = content.Trim(new char[] { '\r', '\n' });

        CinematicEventBound beginBound, endBound;
        if (content.StartsWith("FadeIn"))
        {
            CinematicEventFadeIn cinEvent = new CinematicEventFadeIn(this);
            // The fade spans the whole event; for example, 2.0 to 5.0 gives a FadeDuration of 3.
            cinEvent.FadeDuration = endTime - beginTime;
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("FadeOut"))
        {
            content = content.Trim();
            CinematicEventFadeOut cinEvent = new CinematicEventFadeOut(this);
            cinEvent.FadeDuration = endTime - beginTime;
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("Scale"))
        {
            CinematicActionScaleEvent cinEvent = new CinematicActionScaleEvent(this);
            cinEvent.Duration = endTime - beginTime;

            // Tranlate Scale=Dispensaire Value=6,0,10
            string[] words = content.Split(' ');
            foreach (string word in words)
            {
                string[] currentWord = word.Trim().Split('=');
                switch (currentWord[0])
                {
                    case "Scale":
                        cinEvent.ObjectName = currentWord[1];
                        break;
                    case "Value":
                        {
                            string[] scaleAmounts = currentWord[1].Trim().Split(',');
                            // Each value is divided by 10, so Value=6,0,10 gives a target scale of
                            // (0.6, 0, 1).
                            cinEvent.TargetScale = new Vector3(float.Parse(scaleAmounts[0], CultureInfo.InvariantCulture) / 10, float.Parse(scaleAmounts[1], CultureInfo.InvariantCulture) / 10, float.Parse(scaleAmounts[2], CultureInfo.InvariantCulture) / 10);
                            break;
                        }
                }
            }
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("Translate")) // translate=Trex,Displacement=-20,-20
        {
            CinematicActionTranslateEvent cinEvent = new CinematicActionTranslateEvent(this);
            cinEvent.Duration = endTime - beginTime;

            // Tranlate Translate=Dispensaire Displacement=6,0,10
            string[] words = content.Split(' ');
            foreach (string word in words)
            {
                string[] currentWord = word.Trim().Split('=');
                switch (currentWord[0])
                {
                    case "Translate":
                        cinEvent.ObjectName = currentWord[1];
                        break;
                    case "Displacement":
                        {
							string[] scaleAmount = currentWord[1].Trim().Split(',');
                            // Three comma values are read and y is negated, as DisplayObject does
                            // for positions, so Displacement=-20,-20,5 gives (-20, 20, 5).
                            cinEvent.TargetDisplacement = new Vector3(float.Parse(scaleAmount[0], CultureInfo.InvariantCulture), -float.Parse(scaleAmount[1], CultureInfo.InvariantCulture), float.Parse(scaleAmount[2], CultureInfo.InvariantCulture));
                            break;
                        }
                }
            }
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("ScrollTexture"))
        {
            CinematicActionScrollTextureEvent cinEvent = new CinematicActionScrollTextureEvent(this);
            cinEvent.Duration = endTime - beginTime;

            // Tranlate ScrollTexture=Dispensaire Speed=6,0,10
            string[] words = content.Split(' ');
            foreach (string word in words)
            {
                string[] currentWord = word.Trim().Split('=');
                switch (currentWord[0])
                {
                    case "ScrollTexture":
                        cinEvent.ObjectName = currentWord[1];
                        break;
                    case "Speed":
                        {
							string[] speedComponents = currentWord[1].Trim().Split(',');
                            // Only the first two values are used, so Speed=6,0,10 gives (6, 0).
                            cinEvent.TextureScrollingSpeed = new Vector2(float.Parse(speedComponents[0], CultureInfo.InvariantCulture), float.Parse(speedComponents[1], CultureInfo.InvariantCulture));
                            break;
                        }
                }
            }
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("ShowObject"))
        {
            CinematicEventObjectVisibility cinEvent = new CinematicEventObjectVisibility(this);

            string[] words = content.Split(' ');
            foreach (string word in words)
            {
                string[] currentWord = word.Trim().Split('=');
                switch (currentWord[0])
                {
                    case "ShowObject":
                        cinEvent.ObjectName = currentWord[1];
                        break;
                    case "Position":
                        {
                            string[] pos = currentWord[1].Trim().Split(',');
                            cinEvent.Position = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
                            break;
                        }
                    case "Size":
                        {
                            string[] size = currentWord[1].Trim().Split(',');
                            cinEvent.Size = new Vector2(float.Parse(size[0], CultureInfo.InvariantCulture), float.Parse(size[1], CultureInfo.InvariantCulture));
                            break;
                        }

                }
            }
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("ShowRotatingObject"))
        {
            CinematicEventRotatingObjectVisibility cinEvent = new CinematicEventRotatingObjectVisibility(this);

            string[] words = content.Split(' ');
            foreach (string word in words)
            {
                string[] currentWord = word.Trim().Split('=');
                switch (currentWord[0])
                {
                    case "ShowRotatingObject":
                        cinEvent.ObjectName = currentWord[1];
                        break;
                    case "Parent":
                        cinEvent.ParentObjectName = currentWord[1];
                        break;
                    case "ParentHookPosition":
                        {
                            string[] pos = currentWord[1].Trim().Split(',');
                            cinEvent.ParentHookPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
                            break;
                        }
                    case "ObjectHookPosition":
                        {
                            string[] pos = currentWord[1].Trim().Split(',');
                            cinEvent.ObjectHookPosition = new Vector3(float.Parse(pos[0], CultureInfo.InvariantCulture), float.Parse(pos[1], CultureInfo.InvariantCulture), float.Parse(pos[2], CultureInfo.InvariantCulture));
                            break;
                        }
                    case "Size":
                        {
                            string[] size = currentWord[1].Trim().Split(',');
                            cinEvent.Size = new Vector2(float.Parse(size[0], CultureInfo.InvariantCulture), float.Parse(size[1], CultureInfo.InvariantCulture));
                            break;
                        }

                }
            }
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("CinematicWrapper"))
        {
            CinematicEventWrapper wrapper = new CinematicEventWrapper(this);
            // The music name is the text between the first and second '=', so
            // CinematicWrapper=Theme gives Theme.
            wrapper.MusicName = content.Split('=')[1];
            wrapper.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("Sound"))
        {
            CinematicEventLoopingSound loopEvent = new CinematicEventLoopingSound(this);
            // Uses the same split as the wrapper: Sound=Wind gives Wind.
            loopEvent.LoopingSoundName = content.Split('=')[1];
            loopEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else if (content.StartsWith("Rotation"))
        {
            CinematicActionRotationEvent cinEvent = new CinematicActionRotationEvent(this);
            string[] words = content.Split(' ');
            foreach (string word in words)
            {
                string[] currentWord = word.Trim().Split('=');
                switch (currentWord[0])
                {
                    case "Rotation":
                        cinEvent.ObjectName = currentWord[1];
                        break;
                    case "Angle":
                        cinEvent.DesiredRotationAngle = float.Parse(currentWord[1], CultureInfo.InvariantCulture);
                        break;
                    case "Speed":
                        cinEvent.Speed = float.Parse(currentWord[1], CultureInfo.InvariantCulture);
                        break;
                    case "Orientation":
                        // Only "right", in any letter case, clears RotateClockWise; any other
                        // value sets it.
                        if (currentWord[1].ToLower() == "right")
                            cinEvent.RotateClockWise = false;
                        else
                            cinEvent.RotateClockWise = true;
                        break;
                }
            }
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }
        else
        {
            // We suppose the event we parse is subtitle
            CinematicEventSubtitle cinEvent = new CinematicEventSubtitle(this);
            // The whole block is kept because DisplaySubtitle later parses it into Character,
            // Color and Text tokens.
            cinEvent.Content = content;
            cinEvent.Createbounds(beginTime, endTime, out beginBound, out endBound);
        }

        // Bounds are appended unsorted; LoadSubtitles sorts once after every block has been read.
        mEventBoundsList.Add(beginBound);
        mEventBoundsList.Add(endBound);
    }

    /// <summary>
    /// Reads hours:minutes:seconds,milliseconds; 01:02:03,500 gives 3600 + 120 + 3 + 0.5 = 3723.5
    /// seconds. A parse failure is logged along with the input and rethrown, which stops the load.
    /// </summary>
    private static float ParseSRTTime(string timeString)
    {
        try
        {
            string[] timeComponents = timeString.Split(':');
            string[] secondeToMilliSeconde = timeComponents[2].Split(',');

            return float.Parse(timeComponents[0], CultureInfo.InvariantCulture) * 3600 +
                float.Parse(timeComponents[1], CultureInfo.InvariantCulture) * 60 +
                float.Parse(secondeToMilliSeconde[0], CultureInfo.InvariantCulture) +
                float.Parse(secondeToMilliSeconde[1], CultureInfo.InvariantCulture) * 0.001f;
        }
        catch (Exception e)
        {
            Debug.LogError(e + "  timeString : " + timeString);
            throw;
        }
    }

    /// <summary>
    /// Fires every due bound after mLastCinematicTriggerIndex. With bounds at 1, 2 and 5 and the
    /// timer at 2.5, the first two fire, the index becomes 1 and the scan stops at 5. If all
    /// remaining bounds are due, the index is left unchanged, so they are visited again next frame
    /// and their one-shot flag keeps them from firing twice.
    /// </summary>
    void UpdateEventBounds(float Dt)
    {
        mCinematicTimer += Dt;
        for (int i = mLastCinematicTriggerIndex + 1; i < mEventBoundsList.Count; i++)
        {
            if (mEventBoundsList[i].BoundTime <= mCinematicTimer)
            {
                // The owner is registered before it fires so that UpdateActiveEvents updates it in
                // this same frame; the Contains check keeps it from being listed twice.
                if (!mActiveEventList.Contains(mEventBoundsList[i].Owner))
                {
                    mActiveEventList.Add(mEventBoundsList[i].Owner);
                }
                mEventBoundsList[i].TriggerEvent();
            }
            else
            {
                mLastCinematicTriggerIndex = i - 1;
                break;
            }
        }
    }

    void UpdateActiveEvents(float Dt)
    {
        // Removals are collected and applied after the loop, because removing inside the index
        // loop would skip the following event.
        List<CinematicEvent> toRemoveCinEvent = new List<CinematicEvent>();
        for (int i = 0; i < mActiveEventList.Count; i++)
        {
            mActiveEventList[i].UpdateEvent(Dt);
            if (!mActiveEventList[i].IsActive)
            {
                toRemoveCinEvent.Add(mActiveEventList[i]);
            }
        }

        foreach (CinematicEvent cinEvent in toRemoveCinEvent)
        {
            mActiveEventList.Remove(cinEvent);
        }
        toRemoveCinEvent.Clear();

        // This runs on every frame with nothing active, so TriggerCinematicEnd can be called more
        // than once, for example after a skip or when the script was empty; only the first call acts.
        if (mActiveEventList.Count == 0)
        {
            TriggerCinematicEnd();
        }
    }

    #region update

    public void Update()
    {
        // Escape is checked even while paused; the timer, events and click handling run only when
        // the pause manager is off.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            TriggerCinematicEnd();
        }

        if (PauseManager.Instance().IsPauseActivated() == false)
        {
            float Dt = Time.deltaTime;
            // Bounds go first, so events begun this frame get their first update with this frame's
            // Dt.
            UpdateEventBounds(Dt);
            UpdateActiveEvents(Dt);
            HandleClick();
        }
    }

    /// <summary>
    /// Any hit from a ray cast through the mouse position on SubtitleCamera ends the whole
    /// cinematic, so an object with that name must exist.
    /// </summary>
    private void HandleClick()
    {
        if (Input.GetMouseButtonDown(0))
        {
            GameObject subtitleCameraObj = GameObject.Find("SubtitleCamera");

            Camera cam = subtitleCameraObj.GetComponent<Camera>();
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);

            RaycastHit[] hits;
            hits = Physics.RaycastAll(ray);

            if (hits.Length > 0)
            {
                TriggerCinematicEnd();
            }
        }
    }


    #endregion

    #region skipping

    /// <summary>
    /// Jumps to the next bound flagged IsSkipToBound. With the timer at 10 and the next flagged
    /// bound at 14, active events first advance by 4, then bounds up to 14 fire. If no flagged
    /// bound is left, the cinematic ends.
    /// </summary>
    private void SkipToNextText()
    {
        float nextTextBoundTime = -1;
        for (int i = mLastCinematicTriggerIndex + 1; i < mEventBoundsList.Count; i++)
        {
            if (mEventBoundsList[i].IsSkipToBound)
            {
                nextTextBoundTime = mEventBoundsList[i].BoundTime;
                break;
            }
        }

        if (nextTextBoundTime < 0)
        {
            // We couldn't find any more text so we go directly to the end
            TriggerCinematicEnd();
        }
        else
        {
            UpdateActiveEvents(nextTextBoundTime - mCinematicTimer);
            UpdateEventBounds(nextTextBoundTime - mCinematicTimer);
        }

        mCinematicTimer = nextTextBoundTime;
    }

    #endregion

    /// <summary>
    /// Repeated calls return at once, so progress is recorded and the callback runs a single time.
    /// Clearing both lists stops any further bounds and updates.
    /// </summary>
    public void TriggerCinematicEnd()
    {
        if (mCinematicEnded)
        {
            return;
        }
        mCinematicEnded = true;

        // Save progress
        ProgressManager.CurrentProgress.OnCinematicPlayed(cinematicIndex);

        // Cleanup
        mEventBoundsList.Clear();
        mActiveEventList.Clear();

        onAnimationFinished.OnAnimationFinished(cinematicIndex);
    }

    #endregion

    #region Action event

    /// <summary>
    /// Creates a textured panel at a top-left position in y-down units. Position (100, 50, 0) with
    /// Size (200, 100) gives an offset from the camera of (-512 + 100 + 100, 342 - 50 - 50, 0) =
    /// (-312, 242, 0) and a scale of (20, 1, 10). A missing texture is only logged.
    /// </summary>
    public void DisplayObject(string ObjectName, Vector3 Position, Vector2 Size)
    {
        GameObject panelPrefab = AssetLoader.Instantiate<GameObject>("Prefabs/Panel");
        panelPrefab.name = ObjectName;

        string textureDirectory = "Cinematics/";

        //设置好物体的纹理和shader
        panelPrefab.renderer.material = new Material(cinematicShader);

        string textureFilePath = textureDirectory + ObjectName;
        Texture tex = AssetLoader.Load<Texture>(textureFilePath);
        if (tex == null)
        {
            Debug.Log("NOT FOUND! Path :" + textureFilePath);

        }
        else
        {
            panelPrefab.renderer.material.SetTexture("_MainTex", tex);
        }

        panelPrefab.transform.position = mCinematicWorldCenterPosition + camToTopLeft + new Vector3(Position.x, -Position.y, Position.z) + new Vector3(Size.x / 2, -Size.y / 2, 0);
        panelPrefab.transform.eulerAngles = new Vector3(-270, 180, 0);
        panelPrefab.transform.localScale = new Vector3(Size.x / 10, 1, Size.y / 10);

        // Dictionary.Add throws if a panel with this name is still shown, so a name must be hidden
        // before it is shown again.
        mCinematicObjectDict.Add(ObjectName, panelPrefab);

    }

    /// <summary>
    /// Unknown names are ignored. The renderer is turned off first because Destroy only takes
    /// effect at the end of the frame.
    /// </summary>
    public void HideObject(string ObjectName)
    {
        if (mCinematicObjectDict.ContainsKey(ObjectName))
        {
            GameObject go = mCinematicObjectDict[ObjectName];

            MeshRenderer meshRenderer = go.GetComponent<MeshRenderer>();
            meshRenderer.enabled = false;

            mCinematicObjectDict.Remove(ObjectName);

            Destroy(go);
        }
    }

    /// <summary>
    /// Stores the content for HideSubtitle, shows the label and its background, then applies each
    /// space-separated token: Character picks a portrait, Color tints the text and Text sets the
    /// label.
    /// </summary>
    public void DisplaySubtitle(string content)
    {
        mCurrentContentDisplayed = content;
        subtitlesBackground.renderer.enabled = true;
        subtitles.Visible = true;

        string[] words = content.Split(' ');
        foreach (string word in words)
        {
            string[] currentWord = word.Trim().Split('=');
            switch (currentWord[0])
            {
                case "Character":
                    // Character=Kanak turns on ThumbKanak and turns off every other portrait; a
                    // name not in the list turns all of them off.
                    string currentThumb = "Thumb" + currentWord[1];
                    List<string> tempThumbList = new List<string>();
                    foreach (string s in mThumbnails)
                    {
                        tempThumbList.Add(s);
                    }

                    if (mThumbnails.Contains(currentThumb))
                    {
                        tempThumbList.Remove(currentThumb);
                        MeshRenderer meshRenderer = GameObject.Find(currentThumb).GetComponent<MeshRenderer>();
                        meshRenderer.enabled = true;

                    }

                    foreach (string s in tempThumbList)
                    {
                        MeshRenderer meshRenderer = GameObject.Find(s).GetComponent<MeshRenderer>();
                        meshRenderer.enabled = false;
                    }



                    break;
                case "Color":
                    // Reads six hex digits as RRGGBB, so Color=FF8000 gives (1, 128/255, 0).
                    int r = int.Parse(currentWord[1].Substring(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    int g = int.Parse(currentWord[1].Substring(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                    int b = int.Parse(currentWord[1].Substring(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);

                    subtitles.Color = new Color(r / 255.0f, g / 255.0f, b / 255.0f);

                    break;
                case "Text":
                    subtitles.Text = (currentWord[1]);
                    break;
            }
        }


    }

    /// <summary>
    /// Hides only when the content matches the last one shown, so an older subtitle that ends after
    /// a newer one has begun leaves the newer one visible.
    /// </summary>
    public void HideSubtitle(string content)
    {
        if (mCurrentContentDisplayed == content)
        {
            subtitlesBackground.renderer.enabled = false;
            subtitles.Visible = false;

            foreach (string s in mThumbnails)
            {
                MeshRenderer meshRenderer = GameObject.Find(s).GetComponent<MeshRenderer>();
                meshRenderer.enabled = false;


            }

        }
    }

    MeshRenderer mFadeMask;
    /// <summary>
    /// Sets the alpha of a black colour on the mask material. Fade and wrapper events all write
    /// through here, so when they overlap, the event updated last in a frame wins.
    /// </summary>
    public void SetFadeMask(float Alpha)
    {
        mFadeMask.material.SetColor("_Color", new Color(0, 0, 0, Alpha));
    }

    #endregion

    #region scene load events

    /// <summary>
    /// open map after badge and success pop up appears
    /// </summary>

    public class LoadWorldMap : ICinematicOnAnimationFinished
    {
        /// <summary>
        /// Chooses the next scene when the cinematic ends. A freemium profile past the last free
        /// level that has not visited the purchase screen goes to an episode detail menu. Certain
        /// combinations of save slot, highest completed level and cinematic index show the credits
        /// once. Every other case returns to the world map.
        /// </summary>
        public void OnAnimationFinished(int cinematicIndex)
        {
            SleepTimeoutListener.Instantiate();
            
            if (SaveGameGlobals.Instance.isFreemium == 1 && ProgressManager.HighestLevelCompleted >= ConfigSwitcher.WIP.LastFreemiumLevel && !SaveGameGlobals.Instance.CurrentProfile.WentToPurchaseScreen)
            {
                ParamsObject param = LoadLevelHelper.ParamObject;
                param.mMenuToLoad = "EpisodeDetailFirstTime";
                LoadLevelHelper.LoadLevel("Menu");
            }
            //load credits if last level and has not played
            else if ((EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0 && ProgressManager.HighestLevelCompleted == 43 && cinematicIndex == 6) ||
                (EpisodesManager.Instance.SelectedContent.SaveGameIndex == 1 && ProgressManager.HighestLevelCompleted == 15 && cinematicIndex == 3))
            {
                if ( !SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.CreditsShownAfterLastCinematic)
                {
                    // The flag is set and saved before the menu loads, so later plays of this
                    // cinematic go to the world map instead.
                    SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.CreditsShownAfterLastCinematic = true;
                    SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
                    ParamsObject param = LoadLevelHelper.ParamObject;
                    param.mCameFromWorldMap = true;
                    param.mMenuToLoad = "Credits";
                    LoadLevelHelper.LoadLevel("Menu");
                }
                else
                {
                    LoadLevelHelper.LoadWorldMap();
                }
            }
            else
            {
                LoadLevelHelper.LoadWorldMap();
            }
        }
    }

    #endregion
}
