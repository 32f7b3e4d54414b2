/*
 * A button with a collider but no renderer that runs its callback when a press starts and ends on
 * it, but only while Enabled is true.
 */
using UnityEngine;
using System;

public class CrossMarketInvisibleButton : CrossMarketObject
{
    private Action action;
    private bool downOnSelf;
    public bool Enabled { get; set; }

    public static CrossMarketInvisibleButton Create(string name, Action action) {
        CrossMarketInvisibleButton invButton = Create<CrossMarketInvisibleButton>();
        // With no renderer, Collide treats the button as always visible, so Enabled, which starts
        // false, is the only switch.
        Destroy(invButton.renderer);
        invButton.name = name;
        invButton.action = action;
        return invButton;
    }

    protected override void OnDown(bool onSelf) {
        downOnSelf = onSelf;
    }

    protected override void OnRelease(bool onSelf) {
        if (onSelf && downOnSelf) {
            if (!Enabled) {
                return;
            }
            if (action != null) {
                action.Invoke();
            }
        }
    }
}
