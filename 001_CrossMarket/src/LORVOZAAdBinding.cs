/*
 * Exposes static Init, Start and Stop methods whose bodies are empty, so calling them has no
 * effect.
 */
using UnityEngine;

public class LORVOZAAdBinding {
    public static void Init() {
    }
    public static void Start() {
    }

    public static void Stop() {
    }
}
