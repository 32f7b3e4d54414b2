/*
 * Fits the camera to the platform's view size and aspect ratio, setting orthographic size or field
 * of view again whenever the screen size changes. It also carries out scenario commands to zoom,
 * translate and show or hide a screen mask. A command records a start state, a target and a start
 * time, then Update advances the active state each frame and sends CameraFinished when progress
 * reaches 1. The mask's pixel size follows zoom progress, and the mask is destroyed once it
 * reaches 3000.
 */
using System;
using UnityEngine;

/// <summary>
/// A script to make sure the camera is set to the right settings
/// for the rest of the application.
/// </summary>
public class AutoAdjustingCamera : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so it holds the most recently awakened instance.
    /// </summary>
    public static AutoAdjustingCamera LastInstance { get; private set; }

    private float mstartingOrhographicSize;
    private float mMovementDuration;
    private float mZoomDistance;
    private float mIncrement;
    /// <summary>
    /// Orthographic size from UpdateCamera, used as the target of "zoomout".
    /// </summary>
    private float mOriginalOrthographicSize;
    private Vector3 direction = Vector3.zero;
    public enum ScalingMode {
        Smart,
        AspectFit,
    }
    public ScalingMode scalingMode;
    private Vector3 StartingPosition = Vector3.zero;
    private Vector3 TargetPosition = Vector3.zero;

    private enum State {
        Fixed,
        Zooming,
        Translating,
    }
    private State mCurrentState;
    GameObject mScreenMask;
    ScreenMask ScreenMaskScript;

    /// <summary>
    /// Time.time when the current move began; progress is measured from it.
    /// </summary>
    float startedtime;
    
    /// <summary>
    /// Last screen size seen; Update compares against it to detect a resize.
    /// </summary>
    float lastW;
    float lastH;

    void Awake() {
        LastInstance = this;
        AdjustCameraSettings();

        // On Direct3D only, the camera is shifted half a unit right and down.
        if(GraphicUtils.IsDirect3D)
            camera.transform.Translate(.5f, -.5f, 0);
    }

    private void AdjustCameraSettings() {
        UpdateCamera();
        ScenarioManager.RegisterCommand(OnScenarioCommand);

    }

    private void Update() {
        if(Screen.width != lastW || Screen.height != lastH) {
            UpdateCamera();
        }

        if (mCurrentState == State.Zooming)
        {
            Zoom();
        }
        else if (mCurrentState == State.Translating)
        {
            Translate();
        }

        // The screenmask will cease to exist any moment now, so it's time to clean it
        if(mScreenMask == null)
            return;

        // 3000 is the target set by "screenmaskout"; only Zoom changes pixelSize, so the mask is
        // removed after a zoom has grown it fully.
        if (mScreenMask.GetComponent<ScreenMask>().pixelSize >= 3000)
        {
            Destroy(mScreenMask);
        }
    }

    private void UpdateCamera() {
        var targetCamera = camera;
        float targetWidth, targetHeight;
        switch (scalingMode)
        {
            case ScalingMode.AspectFit:
                // AspectFit fixes width at 768 and scales height by 4:3 over the real ratio; a
                // 16:9 ratio gives r = 0.75 and height 576.
                var r = 4.0f / 3 / PlatformConfig.RealRatio;
                targetHeight = 768 * r;
                targetWidth = 768;
                break;
            case ScalingMode.Smart:
                targetHeight = PlatformConfig.ViewH;
                targetWidth = PlatformConfig.ViewW / PlatformConfig.RealRatio;
                break;
            default:
                throw new ArgumentException();
        }
        
        if (targetCamera.orthographic)
        {
            // The larger target dimension times ScaleFactor gives the size, for example 768 × 0.5
            // = 384, and that value is kept for "zoomout".
            targetCamera.orthographicSize = Mathf.Max(targetHeight, targetWidth) * ScaleFactor;
            mOriginalOrthographicSize = camera.orthographicSize;
        }
        else
        {
            // Field of view is 25 at 640 plus 5 per 128 beyond it; 1024 gives excess 384,
            // increment 3, FOV 40.
            var excessWidth = Mathf.Max(targetHeight, targetWidth) - 640;
            var increment = excessWidth / 128;
            targetCamera.fieldOfView = 25 + 5 * increment;
        }

        lastW = Screen.width;
        lastH = Screen.height;
    }

    /// <summary>
    /// Used to fit the screen to fit a targetted screen "width".
    /// </summary>
    public float ScaleFactor = .5f;

    private void Translate() {
        float deltaTime = Time.time - startedtime;
        // t is used as progress from 0 to 1; at 1 or more it is clamped, the move ends and the
        // scenario is told.
        float t = Equations.ChangeFloat(deltaTime, 0f, 1, mMovementDuration, Ease.EaseInOutExpo);

        if (t >= 1.0) {
            t = 1.0f;
            mCurrentState = State.Fixed;
            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CameraFinished());
        }
        transform.position = new Vector3(
            StartingPosition.x + direction.x * t,
            StartingPosition.y + direction.y * t,
            StartingPosition.z);
    }

    private void Zoom() {
        float deltaTime = Time.time - startedtime;
        float t = Equations.ChangeFloat(deltaTime, 0f, 1, mMovementDuration, Ease.EaseInOutExpo);

        if (t >= 1.0) {
            t = 1.0f;
            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.CameraFinished());
            mCurrentState = State.Fixed;
        }
        // Size moves linearly from the start value by mZoomDistance times t, while position moves
        // along direction.
        camera.orthographicSize = mstartingOrhographicSize + mZoomDistance * t;

        transform.position = new Vector3(
            StartingPosition.x + direction.x * t,
            StartingPosition.y + direction.y * t,
            StartingPosition.z);

        if(mScreenMask != null) {
            // The mask's size is interpolated from originalSize to TargetSize with the same t, so
            // mask and zoom finish together.
            mScreenMask.GetComponent<ScreenMask>().pixelSize = mScreenMask.GetComponent<ScreenMask>().originalSize + (mScreenMask.GetComponent<ScreenMask>().TargetSize - mScreenMask.GetComponent<ScreenMask>().originalSize) * t;
        }
    }

    /// <summary>
    /// Stores start values for Zoom but not the duration: "zoomin" sets mMovementDuration
    /// afterwards, and "zoomout" reuses the last one.
    /// </summary>
    private void SetZoom(float ZoomValue, Vector3 targetPosition) {
        mZoomDistance = ZoomValue - camera.orthographicSize;
        mstartingOrhographicSize = camera.orthographicSize;
        TargetPosition = targetPosition;
        StartingPosition = transform.position;
        direction = TargetPosition - StartingPosition;
        startedtime = Time.time;

        mCurrentState = State.Zooming;
    }

    public void OnScenarioCommand(ScenarioManager.ScenarioCommand command) {
        var simple = command as ScenarioManager.ScenarioCommand.Simple;
        if (simple != null) {
            // Actions are matched in lower case.
            switch (simple.Action.ToLower()) {
                case "screenmaskin":
					GameObject prefab = AssetLoader.Load<GameObject>("ScreenMask/ScreenMask");
                    mScreenMask = Instantiate(prefab) as GameObject;
                    ScreenMaskScript = mScreenMask.GetComponent<ScreenMask>();
                    // The y value is negated when passed to the mask.
                    ScreenMaskScript.targetPosition = new Vector3(
                        TargetPosition.x,
                        -TargetPosition.y,
                        TargetPosition.z);

                    ScreenMaskScript.originalSize = mScreenMask.GetComponent<ScreenMask>().pixelSize;
                    ScreenMaskScript.TargetSize = 120;
                    break;

                case "screenmaskout":
                    // Relies on a mask made by an earlier "screenmaskin"; growing to 3000 happens
                    // during the next zoom.
                    ScreenMaskScript.originalSize = mScreenMask.GetComponent<ScreenMask>().pixelSize;
                    ScreenMaskScript.TargetSize = 3000;
                    break;

                case "zoomout":
                    // Returns to the original size centred on a fixed position.
                    SetZoom(mOriginalOrthographicSize, new Vector3(512, -384, -1000));
                    break;
                case "deletescreenmasks":
                    // delete all screenmasks no matter what
                    GameObject[] masks = GameObject.FindGameObjectsWithTag("ScreenMask");
                    foreach (GameObject g in masks) {
                        if(g.GetComponent<ScreenMask>() != null) {
                            Destroy(g);
                        }
                    }

                    break;
            }
        }

        var camCmd = command as ScenarioManager.ScenarioCommand.Camera;
        if (camCmd != null) {
            switch (camCmd.Action.ToLower()) {
                case "zoomin":

                    // Zooms to orthographic size 150 around the command's position.
                    SetZoom(150f, camCmd.Position);
                    mMovementDuration = camCmd.Duration;
                    break;

                case "translate":
                    StartingPosition = transform.position;
                    TargetPosition = camCmd.Position;
                    mMovementDuration = camCmd.Duration;
                    direction = TargetPosition - StartingPosition;
                    startedtime = Time.time;
                    mCurrentState = State.Translating;

                    if(ScreenMaskScript != null) {
                        // Keeps the mask following the new target while keeping its own z.
                        ScreenMaskScript.targetPosition = new Vector3(TargetPosition.x, -TargetPosition.y, ScreenMaskScript.targetPosition.z);
                    }

                    break;
            }
        }
    }
}
