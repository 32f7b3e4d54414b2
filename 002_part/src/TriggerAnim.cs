/*
 * Drives an animated prop that plays an animation when clicked and, optionally, on a randomised
 * timer; when hideAtEnd is set, its renderers are visible only while it animates. Start records
 * every renderer under animGameObject, starts the idle clip if there is one, and arms mTimer for
 * the random clip. OnHitByRayCast and Update start an animation only when no animationConflict
 * object is animating, and both then call PlaySounds. PlaySounds plays either a single sound or a
 * timed sequence of worker and mummy sounds from a coroutine. On each frame, Update restores the
 * idle clip, fires the random clip once the timer reaches mFrequency, or hides the renderers after
 * playback stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TriggerAnim : MonoBehaviour
{ 
    public GameObject animGameObject;
    public string     clickAnimName = string.Empty;
    public string     idleAnimName = string.Empty;
    public string     randomAnimName = string.Empty;
    /// <summary>
    /// These are bounds for the int form of Random.Range, so maxFrequency itself is never drawn
    /// unless it equals minFrequency.
    /// </summary>
    public int        minFrequency;
    public int        maxFrequency;
    public string     SoundName = string.Empty; // when the object is clicked by player

    public bool       PlayMummySounds;          // when the object gets cyclically triggered

    /// <summary>
    /// Any of these objects that is animating blocks this prop from starting; every entry must be
    /// non-null.
    /// </summary>
    public GameObject[] animationConflict;

    public string       soundToPlayAtStart = string.Empty;
    public bool         triggerAtLoading;
    public bool         hideAtEnd = true;

    /// <summary>
    /// Timer threshold for the next random animation, compared against mTimer.getTime in Update.
    /// </summary>
    private int         mFrequency;

    private Timer       mTimer =  new Timer();
    private AudioSource mMummySound;
    private string mWorkerSoundName;

    /// <summary>
    /// Filled once in Start, so renderers added later under animGameObject are not tracked.
    /// </summary>
    HashSet<Renderer> renderers = new HashSet<Renderer>();

    private void Start()
    {
        RecordRenderer(animGameObject);
        // With hideAtEnd set, the prop starts invisible until an animation plays.
        VisibleRenderers(!hideAtEnd);
        if (idleAnimName != string.Empty)
        {
            animGameObject.animation.Play(idleAnimName);
        }

        if (randomAnimName != string.Empty)
        {
            // triggerAtLoading makes the first random animation fire as soon as the timer reaches
            // 2.
            if (triggerAtLoading)
                mFrequency = 2;
            else
                mFrequency = Random.Range(minFrequency, maxFrequency);
            
            mTimer.resetTime();
            mTimer.startTime();
        }
    }


    /// <summary>
    /// Responds only to a single hit, and not while the click animation is already playing or any
    /// conflict object is animating.
    /// </summary>
    public void OnHitByRayCast(int nbHits)
    {
        if (!AnimHasConflict() && nbHits == 1 && !animGameObject.animation.IsPlaying(clickAnimName))
        {
            if (!string.IsNullOrEmpty(soundToPlayAtStart))
                AudioManager.PlayOneShotSFX(soundToPlayAtStart);

            animGameObject.animation.Play(clickAnimName);
            PlaySounds();
            VisibleRenderers(true);
        }
    }

    private void PlaySounds()
    {
        // The mummy sequence runs as a coroutine so its waits don't block the frame.
        if (PlayMummySounds)
             StartCoroutine(PlayTimedMummySound(1.0f));
        else
            AudioManager.PlayOneShotSFX(SoundName);
    }

    /// <summary>
    /// With a WaitTime of 1.0, the sequence is: wait 0.5, play a worker cry, wait 0.25, play a
    /// different worker cry, wait 1.0, then play a mummy sound.
    /// </summary>
    IEnumerator PlayTimedMummySound(float WaitTime)
    {
        yield return new WaitForSeconds(WaitTime * 0.5f);
        mWorkerSoundName = GetRandomWorkerSoundName();
        AudioManager.PlayOneShotSFX(mWorkerSoundName);
        yield return new WaitForSeconds(WaitTime * 0.25f);
        PlaySecondRandomSound();
        yield return new WaitForSeconds(WaitTime);
        PlayRandomMummySound();
    }

    /// <summary>
    /// Recurses until it draws a name that differs from the first cry; with three names, each retry
    /// has a two-in-three chance of succeeding.
    /// </summary>
    private void PlaySecondRandomSound()
    {
        string soundName = GetRandomWorkerSoundName();
        if (soundName == mWorkerSoundName)
            PlaySecondRandomSound();
        else
            AudioManager.PlayOneShotSFX(soundName);
    }

    private static AudioSource PlayRandomMummySound()
    {
        // Random.Range(0, 2) returns only 0 or 1, so both cases are covered, and the returned
        // handle is discarded by the caller.
        int random = Random.Range(0, 2);
        switch (random)
        {
            case (0):
                return AudioManager.PlaySFXWithHandle("090_momie_random_v1", false, false);
            case (1):
                return AudioManager.PlaySFXWithHandle("091_momie_random_v2", false, false);
        }
        return null;
    }

    private static string GetRandomWorkerSoundName()
    {
        // Returns 0 to 2 inclusive, which matches the three named cases.
        int random = Random.Range(0, 3);
        switch (random)
        {
            case 0:
                return "094_worker_cri_v1";
            case 1:
                return "095_worker_cri_v2";
            case 2:
                return "095_worker_cri_v2_Option1";
            default:
                return null;
        }
    }



    void Update()
    {
        mTimer.Update();

        // The idle clip takes priority: when nothing is playing and an idle clip exists, it
        // restarts and the renderers are shown, so the hide branch below runs only when there is
        // no idle clip.
        if (!animGameObject.animation.isPlaying && idleAnimName != string.Empty)
        {
            VisibleRenderers(true);
            animGameObject.animation.Play(idleAnimName);
        }
        else if (randomAnimName != string.Empty && mTimer.getTime() >= mFrequency)
        {
            // While a conflict is active the timer is not reset, so the random animation retries
            // on every later frame.
            if (!AnimHasConflict())
            {
                VisibleRenderers(true);
                if (!string.IsNullOrEmpty(soundToPlayAtStart))
                    AudioManager.PlayOneShotSFX(soundToPlayAtStart);

                animGameObject.animation.Play(randomAnimName);

                PlaySounds();
                // The next delay is redrawn and the timer restarted only after the random
                // animation has actually started.
                mFrequency = Random.Range(minFrequency, maxFrequency);
                mTimer.resetTime();
                mTimer.startTime();
            }
        }
        else if (!animGameObject.animation.isPlaying && hideAtEnd)
        {
            // Reached only when there is no idle clip, once the click or random animation has
            // finished.
            VisibleRenderers(false);
        }
    }

    /// <summary>
    /// Recursively go through the animGameObject Hierarchy and record each renderer.
    /// </summary>
    private void RecordRenderer(GameObject obj)
    {
        // Records this object's renderer before descending into its children, which covers the
        // whole hierarchy depth-first; the HashSet ignores duplicates.
        if (obj.renderer != null)
        {
            renderers.Add(obj.renderer);
        }

        for(int i=0; i<obj.transform.childCount; ++i)
        {
            RecordRenderer(obj.transform.GetChild(i).gameObject);
        }
    }

    private bool AnimHasConflict()
    {
        for (int index = 0; index < animationConflict.Length; index++ )
        {
            if (animationConflict[index].animation.isPlaying)
                return true;
        }

        return false;
    }

    private void VisibleRenderers(bool visible)
    {
        foreach (Renderer renderer in renderers)
        {
            renderer.enabled = visible;
        }
    }
}
