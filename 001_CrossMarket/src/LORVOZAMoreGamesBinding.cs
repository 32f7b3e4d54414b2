/*
 * Exposes static Display and Init methods, both with empty bodies and no effect.
 */
using UnityEngine;

public class LORVOZAMoreGamesBinding {

    public static void Display() {
    }

    public static void Init() {
    }
}
