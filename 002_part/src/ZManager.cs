/*
 * Ties sprite depth to vertical position. Objects are registered with their sprite, and reports of
 * changed transforms or sprites mark that sprite dirty. Update runs once per frame, rewrites each
 * dirty sprite's z from its y, and then clears the dirty set. Level loads drop all registrations.
 */
using System.Collections.Generic;
using UnityEngine;

public class ZManager
{
    private ZManager()
    {
    }

    public static void OnLevelWasLoaded(int level)
    {
        mGameObject.Clear();
        dirtyObjects.Clear(); 
    }

    public static void AddGameObject(GameObject obj, Sprite sprite)
    {
        // An already registered transform keeps its first sprite; later calls are ignored.
        if (!mGameObject.ContainsKey(obj.transform))
        {
            mGameObject[obj.transform] = sprite;
        }
    }

    public static void RemoveObject(GameObject obj)
    {
        if (obj == null) return;

        Transform xform = obj.transform;

        if (xform == null) return;
        if (!mGameObject.ContainsKey(xform)) return;

        Sprite sprite = mGameObject[xform];

        // The dirty entry goes too, so Update never touches the removed object's sprite.
        if (dirtyObjects.ContainsKey(sprite))
        {
            dirtyObjects.Remove(sprite);
        }

        mGameObject.Remove(xform);
    }

    public static void OnTransformChanged(Transform xform)
    {
        if (!mGameObject.ContainsKey(xform)) return;

        Sprite sprite = mGameObject[xform];
        // Keyed by sprite, so several changes in one frame collapse into one entry.
        dirtyObjects[sprite] = xform;
    }

    public static void OnSpriteChanged(SubSprite s)
    {
        if (!s.Infos.UseZManager) return;

        Transform t = s.GetGameObject().transform;

        OnTransformChanged(t);
    }

    public static void Update()
    {
        foreach (KeyValuePair<Sprite, Transform> pair in dirtyObjects)
        {
            Sprite sprite = pair.Key;
            Transform xform = pair.Value;
            Vector3 position = sprite.clientTransform.position;
            if (position.y - sprite.ReferencePointOffset.y == position.z)
            {
                continue;
            }

            // Depth becomes y plus the reference offset's y, e.g. y 100 with offset 20 gives z
            // 120; Transform is then called on the sprite.
            sprite.clientTransform.position = new Vector3(position.x, position.y, position.y + sprite.ReferencePointOffset.y);
            sprite.Transform();
        }

        dirtyObjects.Clear();
    }

    private static Dictionary<Transform, Sprite> mGameObject = new Dictionary<Transform, Sprite>();
    static private Dictionary<Sprite, Transform> dirtyObjects = new Dictionary<Sprite, Transform>();
}
