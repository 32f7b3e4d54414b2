/*
 * Bakes the level background and its decor sprites into textures. OnDecorsLoaded, a device-lost
 * log message or a cheat key starts doRenderLater. That coroutine builds one quad mesh per decor
 * element under a temporary container and renders them through prefab cameras. It then destroys
 * the temporary objects and unloads unused assets. Mobile platforms render numbered background and
 * camera prefab pairs through the static Render, and other platforms copy one 1024x1024 render
 * texture into a texture on a BackgroundPC prefab. In the level editor the object destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

public class BackgroundBaker : MonoBehaviour
{
    /// <summary>
    /// Name of the scene object that doRenderLater looks up; if no such object exists, nothing is
    /// baked or preloaded.
    /// </summary>
    public string BackgroundGameObjectName  = "BackgroundLevel";
    public IList<string> mDecorNames = new List<string>();

    /// <summary>
    /// Only the PC path sets this quad, which shows the baked texture; RestartBaking destroys it
    /// before baking again.
    /// </summary>
    private GameObject pcBackgound;
    /// <summary>
    /// True only while a restarted bake runs; it decides whether the main camera's culling mask is
    /// zeroed and restored.
    /// </summary>
    private bool isRefreshing;
    /// <summary>
    /// Holds the last nonzero culling mask of the main camera so that it can be restored after a
    /// refresh.
    /// </summary>
    private int oldCullingMask;

    /// <summary>
    /// isRefreshing must be set before the coroutine starts so that doRenderLater hides the main
    /// camera; StopAllCoroutines cancels any bake already under way.
    /// </summary>
    private void RestartBaking()
    {
        isRefreshing = true;
        Destroy(pcBackgound);
        pcBackgound = null;
        StopAllCoroutines();
        StartCoroutine(doRenderLater());
    }

    /// <summary>
    /// Loads and instantiates a numbered prefab pair, for example index 3 gives BackgroundRT3 and
    /// CameraRT3. On Android the camera renders, its pixel rect is copied into a new RGB24 texture
    /// sized to the background's texture, and that copy replaces the material's main texture. Other
    /// platforms only render the camera. The camera instance is destroyed and the background
    /// instance is kept.
    /// </summary>
    public static void Render(int index)
    {
        GameObject bg = Instantiate(AssetLoader.Load<GameObject>("BackgroundRT/BackgroundRT" + index)) as GameObject;
        GameObject go =  Instantiate(AssetLoader.Load<GameObject>("BackgroundRT/CameraRT" + index)) as GameObject;

        Material oldMaterial = bg.renderer.sharedMaterial;

        if (Application.platform == RuntimePlatform.Android)
        {
            //get from targetTexture having applied
            go.camera.RenderDontRestore();
            Rect pixelRect = go.camera.pixelRect;
            Texture2D tex = new Texture2D(bg.renderer.sharedMaterial.mainTexture.width, bg.renderer.material.mainTexture.height, TextureFormat.RGB24, false);
            tex.filterMode = FilterMode.Bilinear;
            tex.wrapMode = TextureWrapMode.Clamp;
            tex.anisoLevel = 0;

            // ReadPixels copies from the active render target, which RenderDontRestore leaves set
            // to the camera's target.
            tex.ReadPixels(pixelRect, 0, 0, false);
            tex.Apply();
            bg.renderer.material.mainTexture = tex;
        }
        else
        {
            //just rendering
            go.camera.Render();
        }
        Destroy(go);
        go = null;
    }

    public void OnDecorsLoaded(IList<string> managerList)
    {
        StartCoroutine(doRenderLater());
    }

    private IEnumerator doRenderLater()
    {
        // The mask is saved only when it is nonzero, so a bake that restarts while the mask is
        // already 0 keeps the earlier value.
        if (Camera.mainCamera.cullingMask != 0)
            oldCullingMask = Camera.mainCamera.cullingMask;
        if (isRefreshing)
            Camera.mainCamera.cullingMask = 0;

        // Baking begins after the current frame has finished rendering.
        yield return new WaitForEndOfFrame();

        GameObject background = GameObject.Find(BackgroundGameObjectName);
        
        if (background != null)
        {
            // The background renderer is enabled only for the bake and disabled again once the
            // decors have rendered.
            background.renderer.enabled = true;
            background.collider.enabled = false;

            //Prepare cleanup
            AsyncOperation op = Resources.UnloadUnusedAssets();
            // Yields one frame at a time until the unload finishes.
            while (!op.isDone)
                yield return 0;
            GC.Collect();
            //It seems to be better to do gc first, then baking.

            //Save timestamp, because platform compilation... can take MINUTES !
            DateTime start = DateTime.Now;

            //Arrange layers for rendering
            background.layer = LayerMask.NameToLayer("BackgroundAndDecor");

            //Sort the collection
            LevelElementFactory.DecorElements.Sort(
                delegate(LevelElementFactory.DecorElement l1, LevelElementFactory.DecorElement l2)
                {
                    // Sorts by ascending layer; z is later set to layer * -0.1, so layer 2 sits at
                    // z -0.2, closer to the camera than layer 1.
                    return l1.layer.CompareTo(l2.layer);
                }
            );

            //TOMB12-142 [Performance] Support Perlin shader for HD renders
            //Map material to render to reduce shader swapping => 3x boost
            Dictionary<string /* material.name */, Material> materialMap = new Dictionary<string /* material.name */, Material>();

            //Render the decors
            GameObject decorContainer = new GameObject("DecorContainer");
            decorContainer.layer = LayerMask.NameToLayer("BackgroundAndDecor");
            foreach (LevelElementFactory.DecorElement item in LevelElementFactory.DecorElements)
            {
                SpriteInfo si = item.spriteInfo;
                string materialName = si.ManagerInfo.materialName;

                // One material is created per material name and shared by every decor that uses
                // it.
                if (!materialMap.ContainsKey(materialName))
                    materialMap[materialName] = si.ManagerInfo.CreateMaterial();
                Material mat = materialMap[materialName];

                GameObject obj = new GameObject();
                obj.layer = LayerMask.NameToLayer("BackgroundAndDecor");
                obj.transform.parent = decorContainer.transform;
                // item.y is negated, so a larger item.y places the decor lower on screen.
                Vector3 pos = new Vector3((float)item.x, (float)-item.y, item.layer * -0.1f);
                
                //TOMB13-90, snap to the upper left of a 4-pixel aligned grid.
                if (PlatformConfig.IsHiDef == false)
                {
                    // Non-HD example: x 5 gives floor(2.5)*2 = 4, and y -5 gives ceil(-2.5)*2 =
                    // -4, so both snap to even values toward the upper left.
                    pos.x = Mathf.Floor(pos.x * 0.5f) * 2f;
                    pos.y = Mathf.Ceil(pos.y * 0.5f) * 2f;
                }
                
                obj.transform.Translate(pos);
                MeshFilter meshFilter = obj.AddComponent<MeshFilter>();
                MeshRenderer meshRenderer = obj.AddComponent<MeshRenderer>();

                // Reading meshFilter.mesh gives this object its own mesh instance, so vertices
                // written for one decor do not affect another.
                Mesh mesh = meshFilter.mesh;

                meshRenderer.castShadows = false;
                meshRenderer.receiveShadows = false;
                meshRenderer.sharedMaterial = mat;

                //Construct geometry
                InitVertexInfo(mesh);

                //Initialize mesh
                AddDecorMesh(item, meshRenderer, mesh, obj.transform);
            }

            //Render the Decors
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
            {
				// HD renders four prefab pairs, 1 through 4; non-HD renders only pair 5.
				if (PlatformConfig.IsHiDef)
				{
	                Render(1);
	                Render(2);
	                Render(3);
	                Render(4);
				}
				else
				{
					Render(5);
				}
            }
            else
            {

                // PC path: the CameraRTPC camera renders into this 1024x1024 target, and the
                // result is copied into a texture of the same size on a new BackgroundPC instance
                // that has its own copy of the material.
                RenderTexture rt = new RenderTexture(1024, 1024, 1);
                GameObject go = Instantiate(AssetLoader.Load<GameObject>("BackgroundRT/CameraRTPC")) as GameObject;
                if (GraphicUtils.IsDirect3D)
                {
                    //Direct3D introduces a +0.5 offset on X and Y axis of Screen UV Coordinates (half pixel to texel issue).
                    go.transform.Translate(0.5f, 0.5f, 0);
                }

                go.camera.targetTexture = rt;
                go.camera.RenderDontRestore();

                Rect pixelRect = go.camera.pixelRect;

                // Kept in pcBackgound so that RestartBaking can destroy it.
                pcBackgound = Instantiate(AssetLoader.Load<GameObject>("Prefabs/BackgroundPC")) as GameObject;
                Material mat = Instantiate(AssetLoader.Load<Material>("Materials/BackgroundPC")) as Material;
                pcBackgound.renderer.sharedMaterial = mat;

                //Then get the texture from the target
                Texture2D tex = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
                tex.filterMode = FilterMode.Bilinear;
                tex.anisoLevel = 0;
                tex.wrapMode = TextureWrapMode.Clamp;
                mat.mainTexture = tex;

                // Reads from the render texture that RenderDontRestore left active.
                tex.ReadPixels(pixelRect, 0, 0, false);
                tex.Apply();


                Destroy(go);

                //Free RTT resources
                if (Application.platform != RuntimePlatform.WindowsEditor)
                {
                    // The active target is cleared before the render texture is destroyed; in the
                    // Windows Editor the texture is kept and a warning is logged instead.
                    RenderTexture.active = null;
                    Destroy(rt);
                }
                else
                {
                    Debug.LogWarning("A render target was not released on purpose by the background baker in the Windows Editor.");
                }
            }

            //Destroy all the stuff that was generated
            Destroy(decorContainer);
            // The source background is hidden again, leaving only the baked results visible.
            background.renderer.enabled = false;

            //All GL removals occur at the next frame
            yield return new WaitForSeconds(0f);

            //Smell good after restart, clean assets again
            op = Resources.UnloadUnusedAssets();
            while (!op.isDone)
                yield return 0;
            GC.Collect();

            DateTime end = DateTime.Now;

            //Preload here
            SpriteSet.DoPreloadInGame();
        }

        // The mask is restored only for refreshes, and isRefreshing is cleared even when no
        // background was found.
        if (isRefreshing)
            Camera.mainCamera.cullingMask = oldCullingMask;
        isRefreshing = false;
    }

    void OnEnable()
    {
        // Pairs with OnDisable so that the log handler stays attached only while the component is
        // enabled.
        LogManager.Instance.Log += HandleLog;
    }

    void OnDisable()
    {
        LogManager.Instance.Log -= HandleLog;
    }

    void Start()
    {
        //Don't bake in LE
        if (ConfigSwitcher.IsLevelEditor)
        {
            // In the level editor the whole object is removed, so no bake starts from this
            // component.
            Destroy(gameObject);            
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        //New Unity : When handling device lost, manually restart background rendering.
        if (logString.Contains("(device lost)"))
        {
            // After a device-lost message a full rebake is started.
            RestartBaking();
        }
    }

    void Update()
    {
        // With cheats enabled, pressing A forces a rebake.
        if (ConfigSwitcher.IsCheatEnabled && Input.GetKeyDown(KeyCode.A))
        {
            RestartBaking();
        }
    }

    /// <summary>
    /// Sets four placeholder vertices and white colors, then two triangles 0-3-1 and 3-2-1 that
    /// cover the quad AddDecorMesh lays out (P0 top-left, P1 bottom-left, P2 bottom-right, P3
    /// top-right). The vertices come first because Unity rejects triangle indices beyond the vertex
    /// count.
    /// </summary>
    void InitVertexInfo(Mesh mesh)
    {
        mesh.vertices = new Vector3[4];

        mesh.colors = new Color[] {Color.white, Color.white, Color.white, Color.white };
        mesh.triangles = new int[] { 0, 3, 1,   3, 2, 1 };
    }

    /// <summary>
    /// Builds the quad from the first spriteoid of the default animation and writes corner and size
    /// back into that spriteoid. Example: logicalSize.x 100 with Scale 0.5 gives spriteWidth 50,
    /// and logicalToSize.x 1.2 gives width 60. If flipped, offset.x 4 becomes 60 - 4 - 50 = 6.
    /// </summary>
    void AddDecorMesh(LevelElementFactory.DecorElement item, MeshRenderer meshRenderer, Mesh mesh, Transform transform)
    {
        Texture texture = meshRenderer.sharedMaterial.mainTexture as Texture;
        Spriteoid spriteoid = item.spriteInfo.DefaultAnim.Spriteoids[0];
        Vector3 texOffset =  Vector3.zero;

        //Corner coordinates
        spriteoid.corner = PixelCoordToUVCoord(texture, spriteoid.pixelUV);

        //Size on atlas
        spriteoid.size = PixelSpaceToUVSpace(texture, spriteoid.spriteSize);

        float modifier = item.spriteInfo.ManagerInfo.Scale;

        //Sprite real size ignoring offscreen info
        float spriteWidth = spriteoid.logicalSize.x * modifier;
        float spriteHeight = spriteoid.logicalSize.y * modifier;

        //Logical to display size
        float width = spriteoid.logicalToSize.x * spriteWidth;
        float height = spriteoid.logicalToSize.y * spriteHeight;

        //if flip, update the offset since top left doesn't match anymore
        float xOffset = spriteoid.offset.x;
        float yOffset = spriteoid.offset.y;
        if (spriteoid.flip)
        {
            xOffset = width - xOffset - spriteWidth;
        }

        //mesh
        float xMinus = AlignPoint(-xOffset);
        float xPlus = AlignPoint(xMinus + width);

        float yPlus = AlignPoint(yOffset);
        float yMinus = AlignPoint(yPlus - height);

        Vector3 P0 = new Vector3(xMinus, yPlus, 0);     //Z is still 0 here because everything is rendered orthogonal with an arbitrary fixed dist
        Vector3 P1 = new Vector3(xMinus, yMinus, 0);
        Vector3 P2 = new Vector3(xPlus, yMinus, 0);
        Vector3 P3 = new Vector3(xPlus, yPlus, 0);

        mesh.vertices = new Vector3[] { P0 + texOffset, P1 + texOffset, P2 + texOffset, P3 + texOffset };

        // Each UV goes with the vertex in the same slot: P0 gets corner plus height, P1 the
        // corner, P2 corner plus width, P3 corner plus both.
        mesh.uv = new Vector2[] 
        { 
            spriteoid.corner + Vector2.up * spriteoid.size.y, //UV_1
            spriteoid.corner,                                 //UV_2
            spriteoid.corner + Vector2.right * spriteoid.size.x, //UV_3
            spriteoid.corner + spriteoid.size //UV_4
        };
        // Bounds are recalculated because the vertices were replaced.
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Divides by the texture size; for example, 256 pixels on a 1024-wide texture gives 0.25.
    /// </summary>
    Vector2 PixelSpaceToUVSpace(Texture texture, Vector2 xy)
    {
        float width = texture.width;
        float height = texture.height;
        return new Vector2(xy.x / width, xy.y / height);
    }
    
    /// <summary>
    /// Flips y into V space; for example, pixel y 256 on a 1024-high texture gives v 0.75.
    /// </summary>
    Vector2 PixelCoordToUVCoord(Texture texture, Vector2 xy)
    {
        Vector2 xyTemp = PixelSpaceToUVSpace(texture, xy);
        //X remap to U isn't necessary but ... Y remap to V is
        xyTemp.y = 1 - xyTemp.y;
        return xyTemp;
    }
    
    /// <summary>
    /// HD floors to a whole unit. Non-HD floors to an even value: 5.3 gives floor(2.65)*2 = 4, and
    /// -3 gives floor(-1.5)*2 = -4.
    /// </summary>
    static float AlignPoint(float v)
    {
        //Also introduced for half pixel alignement
        if (PlatformConfig.IsHiDef == false)
        {
            v = v * 0.5f;
        }

        v = Mathf.Floor(v);

        if (PlatformConfig.IsHiDef == false)
        {
            v = v * 2;
        }

        return v;
    }
}
