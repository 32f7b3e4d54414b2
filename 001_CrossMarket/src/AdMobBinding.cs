/*
 * Declares AdMobBinding as a plain class, not a MonoBehaviour, with no members.
 */
using UnityEngine;

public class AdMobBinding {

}
