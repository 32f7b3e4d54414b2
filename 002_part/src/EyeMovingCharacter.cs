/*
 * Draws a pair of eyes whose pupil sprites are moved around their own center points. Init must run
 * first, because it creates the two eye sprites and the background sprite that every other method
 * uses. Each frame, Update either aims the pupils at the mouse or, in free-look mode, at a tweened
 * follow point that jumps to a random target after a random interval. RepositionEye keeps each
 * pupil on or inside a circle of MAX_RADIUS around its center. SetEyeOffsetFromCenter switches to
 * a mode that Update ignores, so the pupils stay where that call put them.
 */
using System;
using UnityEngine;

public class EyeMovingCharacter {
	// Constructor
	public EyeMovingCharacter() {
	}
	
	/// <summary>
	/// Update handles only LookAtMouse and LookAtRandomArrayPoints. Because an enum field defaults
	/// to its first member, a new instance follows the mouse until SetEyeOffsetFromCenter or
	/// SetFreeLookingEye changes the mode.
	/// </summary>
	public enum EyeMovementType {
		LookAtMouse,
		LookAtPoint,
		LookAtRandomArrayPoints
	}
	
	// eyes
	private Sprite mRightEyeSprite;
	private Sprite mLeftEyeSprite;
	private Sprite mEyeBackgroundSprite;
	private Vector3 mLeftEyeCenterPosition = Vector3.zero;
	private Vector3 mRightEyeCenterPosition = Vector3.zero;
	private Vector3 mEyeBackgroundPosition = Vector3.zero;
	private float mZIndex;
	/// <summary>
	/// Largest distance a pupil may sit from its center, in the same units as the center positions.
	/// Targets farther away are projected onto this circle.
	/// </summary>
	private readonly float MAX_RADIUS = 3f;
	private EyeMovementType mEyeMovementType;
	
	// free look eyes variables
	private Vector2[] mLookAtPosition;
	private Timer mTimer = new Timer();
	private int mFrequency;
	private int mMinFrequency;
	private int mMaxFrequency;
	
	private GameObject mFollowPoint;
	private UnityTween mTweenComponent;
	/// <summary>
	/// Index into mLookAtPosition of the target the follow point is currently tweening to.
	/// </summary>
	private int mCurrentLookAtPosition;
	
	/**
	 * 	Init eye sprites
	 */
	public void Init(string rightEyeSpriteName, string leftEyeSpriteName, string eyeBackgroundSpriteName,
		Vector2 rightEyeCenterPosition, Vector2 leftEyeCenterPosition, Vector2 eyeBackgroudPosition, float zIndex) {
		// Every other public method dereferences the three sprites created here, so this must be
		// called before any of them.
		mZIndex = zIndex;
		mRightEyeCenterPosition = rightEyeCenterPosition;
		mLeftEyeCenterPosition = leftEyeCenterPosition;
		mEyeBackgroundPosition = eyeBackgroudPosition;
		
		// init the right eye
		mRightEyeSprite = SpriteSet.InstanciateSprite(rightEyeSpriteName);
		mRightEyeSprite.hidden = false;
		mRightEyeSprite.SetCenterPosition(mRightEyeCenterPosition);
		mRightEyeSprite.SetDrawLayer(1);
		// The pupils get draw layer 1 at z+1 and the background gets layer 0 at z+2, so the pupils
		// render in front of the background.
		mRightEyeSprite.SetZ(mZIndex + 1f);
		mRightEyeSprite.Transform();
		
		// init the left eye
		mLeftEyeSprite = SpriteSet.InstanciateSprite(leftEyeSpriteName);
		mLeftEyeSprite.hidden = false;
		mLeftEyeSprite.SetCenterPosition(mLeftEyeCenterPosition);
		mLeftEyeSprite.SetDrawLayer(1);
		mLeftEyeSprite.SetZ(mZIndex + 1f);
		mLeftEyeSprite.Transform();
		
		// init the eyes background
		mEyeBackgroundSprite = SpriteSet.InstanciateSprite(eyeBackgroundSpriteName);
		mEyeBackgroundSprite.hidden = false;
		mEyeBackgroundSprite.SetPosition(mEyeBackgroundPosition);
		mEyeBackgroundSprite.SetDrawLayer(0);
		mEyeBackgroundSprite.SetZ(mZIndex + 2f);
		mEyeBackgroundSprite.Transform();
		
	}
	
	public void Update() {
		// look at the mouse
		if (mEyeMovementType == EyeMovementType.LookAtMouse) {
			RepositionEye(mRightEyeSprite, mRightEyeCenterPosition);
			RepositionEye(mLeftEyeSprite, mLeftEyeCenterPosition);
		}
		// look at a random array point
		else if (mEyeMovementType == EyeMovementType.LookAtRandomArrayPoints) {
			mTimer.Update();
			// When the random interval has elapsed, a new target is chosen, the tween is restarted
			// toward it, and a fresh interval is drawn before the timer restarts.
			if (mTimer.getTime() >= mFrequency) {
				// The integer overload of Random.Range excludes its upper bound, so the result is
				// always a valid array index.
				mCurrentLookAtPosition = UnityEngine.Random.Range(0, mLookAtPosition.Length);
				mTweenComponent.positions[0].tweenValue = mLookAtPosition[mCurrentLookAtPosition];
				mTweenComponent.Start();
				mFrequency = UnityEngine.Random.Range(mMinFrequency, mMaxFrequency);
				mTimer.resetTime();
				mTimer.startTime();
			}
			
			// Runs every frame, not only when the target changes, so the pupils track the follow
			// point while the tween moves it.
			LookAt(mFollowPoint.transform.position);
		}
			
	}
	
	/**
	 *  SECTION EYE MOVING METHODS
	 */
	private void RepositionEye(Sprite eyeSprite, Vector3 eyeCenterPosition) {
		Vector3 screenPosition = GetMouseToScreenPosition();
		RepositionEye(eyeSprite, eyeCenterPosition, screenPosition);
	}
	
	private Vector3 GetMouseToScreenPosition() {
		Camera guiCamera = Camera.mainCamera;
		Vector3 screenPosition = guiCamera.ScreenToWorldPoint(
			new Vector3(
				Input.mousePosition.x,
				Input.mousePosition.y,
				guiCamera.nearClipPlane));
		
		// Y and z are negated before the point is returned. The z value does not last, because
		// RepositionEye resets the depth afterwards.
		return new Vector3(screenPosition.x, -screenPosition.y, -screenPosition.z);
	}
	
	private void RepositionEye(Sprite eyeSprite, Vector3 eyeCenterPosition, Vector3 screenPosition) {
		// The reference vector works out to (0, -MAX_RADIUS), straight down from the center. Acos
		// only yields 0 to PI, so this angle cannot yet tell left from right.
		float angle = GetCircleAngle(eyeCenterPosition - new Vector3(0, MAX_RADIUS) - eyeCenterPosition, screenPosition - eyeCenterPosition);
		
		// Mirrors the angle for targets left of center, giving 0 to 2PI. Example: a target
		// straight left gives PI/2 from Acos, which becomes 3PI/2, and GetCircumferencePoints then
		// places the pupil at center.x - radius.
		if (screenPosition.x < eyeCenterPosition.x) {
			angle = (2*Mathf.PI) - angle;
		}
		
		// The distance is compared in 2D and squared, so no square root is needed. Example: center
		// (10,10) and target (20,10) give 100 > 9, so the pupil goes to (13,10). A target within
		// radius 3 is used as is.
		if (((Vector2)(eyeCenterPosition - screenPosition)).sqrMagnitude > (MAX_RADIUS * MAX_RADIUS)) {
			eyeSprite.SetCenterPosition(GetCircumferencePoints(MAX_RADIUS, eyeCenterPosition, angle));
		} else {
			eyeSprite.SetCenterPosition(screenPosition);
		}
		
		// Both branches above overwrite z: one with the target's z, the other with 0 from the
		// Vector2 result. This restores the pupil depth.
		eyeSprite.SetZ(mZIndex + 1f);
	}
	
	public void LookAt(Vector3 screenPosition) {
		RepositionEye(mRightEyeSprite, mRightEyeCenterPosition, screenPosition);
		RepositionEye(mLeftEyeSprite, mLeftEyeCenterPosition, screenPosition);
	}
	
	public void SetEyeOffsetFromCenter(Vector3 eyeOffset) {
		// Update does nothing in LookAtPoint mode, so the pupils stay at this offset until another
		// mode is set.
		mEyeMovementType = EyeMovementType.LookAtPoint;
		
		mRightEyeSprite.SetCenterPosition(mRightEyeCenterPosition + eyeOffset);
		mRightEyeSprite.SetZ(mZIndex + 1f);
		
		mLeftEyeSprite.SetCenterPosition(mLeftEyeCenterPosition + eyeOffset);
		mLeftEyeSprite.SetZ(mZIndex + 1f);
	}
	
	public void SetFreeLookingEye(Vector2[] positions, int minFrequency, int maxFrequency) {
		mEyeMovementType = EyeMovementType.LookAtRandomArrayPoints;
		
		mFollowPoint = new GameObject("MovingEyeFollowPoint");
		mLookAtPosition = positions;
		// positions must be non-empty. With an empty array, Range(0, 0) returns 0 and the indexing
		// below throws.
		mCurrentLookAtPosition = UnityEngine.Random.Range(0, positions.Length);
		mFollowPoint.transform.position = positions[mCurrentLookAtPosition];
		// The tween has a single position entry with a 1-second ease-in-out-sine. Update later
		// sets that entry's target value and restarts it.
		mTweenComponent = mFollowPoint.AddComponent<UnityTween>();
		mTweenComponent.positions = new TweenPositionObject[1];
		mTweenComponent.positions[0] = new TweenPositionObject();
		mTweenComponent.positions[0].delay = 0;
		mTweenComponent.positions[0].ease = Ease.EaseInOutSine;
		mTweenComponent.positions[0].totalTime = 1f;
		
		LookAt(mFollowPoint.transform.position);
		
		mMinFrequency = minFrequency;
		mMaxFrequency = maxFrequency;
		
		mLookAtPosition = positions;
		// The interval is drawn with the integer Range, so maxFrequency itself is never chosen,
		// and equal bounds always give minFrequency.
		mFrequency = UnityEngine.Random.Range(minFrequency, maxFrequency);
		mTimer.resetTime();
		mTimer.startTime();
	}
	
	
	/**
	 * SECTION UTIL STUFF
	 */
	private float GetCircleAngle(Vector2 v1, Vector2 v2) {
		// A zero-length vector normalizes to zero and gives an angle of PI/2. This only happens
		// when the target is at the center, and then the angle is not used.
		float dot = Vector2.Dot(v1.normalized, v2.normalized);
		float theta = Mathf.Acos(dot);
		return theta;
	}
	
	private Vector2 GetCircumferencePoints(float Radius, Vector2 Origin, float Angle) {
		Vector2 _Position;
		// Angle 0 gives the point below the origin, matching the reference vector in
		// RepositionEye. Angle PI/2 gives origin.x + Radius at the same y.
		_Position.x = Origin.x + (Radius * Mathf.Sin(Angle));
		_Position.y = Origin.y + (Radius * (-Mathf.Cos(Angle)));
		return _Position;
	}
}
