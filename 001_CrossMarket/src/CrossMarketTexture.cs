/*
 * A static textured plane sized to its material's texture and rotated as given. Its press and
 * release handlers do nothing, so it only displays.
 */
using UnityEngine;

public class CrossMarketTexture : CrossMarketObject
{
    public static CrossMarketTexture Create(Material mat, string name, Quaternion rotation) {
        CrossMarketTexture texture = Create<CrossMarketTexture>();
        texture.name = name;
        texture.transform.localScale = new Vector3(-mat.mainTexture.width, -mat.mainTexture.height, 0);
        texture.transform.rotation = rotation;
        texture.renderer.sharedMaterial = mat;
        return texture;
    }

    protected override void OnDown(bool onSelf) { }

    protected override void OnRelease(bool onSelf) { }
}
