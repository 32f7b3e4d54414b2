/*
 * Exposes static rating calls, namely Init, Reset, Immediate, a significant-event hook and button
 * hooks, whose bodies are all empty, so none of them has any effect.
 */
using UnityEngine;

public class LORVOZARatingBinding {
    public static void UDIDPosting() {
    }

    public static void Init() {
    }

    public static void UserDidSignificantEvent(bool canPrompt) {
    }

    public static void Reset() {
    }

    public static void Immediate() {
    }

    public static void RateNowButton() {
    }
}
