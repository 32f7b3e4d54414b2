using UnityEngine;
using System.Collections;

public class AnimationEnablerHack : MonoBehaviour
{
    /// <summary>
    /// Waits until the current frame ends, then removes the whole GameObject rather than only this
    /// component.
    /// </summary>
    IEnumerator SelfDestruct()
    {
        //We need to wait that Animation components Awake and Start are called so that they don't throw a NullException when they are triggered.
        yield return new WaitForEndOfFrame();
        Destroy(gameObject);
    }

    /// <summary>
    /// Runs every frame until the destroy takes effect, so more than one coroutine may be started.
    /// </summary>
    void Update()
    {
        //Because we cannot Destroy under an editor only component (in this case a MonoBehaviour has ExecuteInEditor behaviour in its parent hierarchy)
        StartCoroutine(SelfDestruct());
    }
}
