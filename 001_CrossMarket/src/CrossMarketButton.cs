/*
 * A textured plane that runs a callback when a press both starts and ends on it. It is sized in
 * units to its material's texture pixel dimensions and shares that material instead of copying it.
 */
using System;
using UnityEngine;

public class CrossMarketButton : CrossMarketObject
{
    private Action action;
    private bool downOnSelf;

    public static CrossMarketButton Create(Material mat, string name, Action action) {
        CrossMarketButton button = Create<CrossMarketButton>();
        button.name = name;
        button.action = action;
        button.transform.localScale = new Vector3(-mat.mainTexture.width, -mat.mainTexture.height, 0);
        button.renderer.sharedMaterial = mat;
        return button;
    }

    protected override void OnDown(bool onSelf) {
        downOnSelf = onSelf;
    }

    protected override void OnRelease(bool onSelf) {
        if (onSelf && downOnSelf) {
            // No callback runs while the renderer is disabled.
            if (!renderer.enabled) {
                return;
            }
            if (action != null) {
                action.Invoke();
            }
        }
    }
}
