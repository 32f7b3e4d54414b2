/*
 * Destroys its own GameObject in Start, right after loading.
 */
using UnityEngine;

public class AutoRotationPatch : MonoBehaviour
{
    void Awake()
    {
    }

    void Start()
    {
        Destroy(gameObject);        
    }
}
