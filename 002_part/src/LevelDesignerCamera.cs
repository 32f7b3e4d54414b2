using UnityEngine;

public class LevelDesignerCamera : MonoBehaviour {

    /// <summary>
    /// Keeps this camera alive when LevelLoader and other scenes load.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(this.gameObject);
    }

    // Use this for initialization
    void Start() {
        if (GraphicUtils.IsDirect3D) {
                camera.transform.Translate(-0.5f, -0.5f, 0);//This prevents jumpy transitions on Direct3D
        }
    }
}
