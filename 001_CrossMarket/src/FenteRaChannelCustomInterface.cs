/*
 * Abstract component exposing whether a channel is enabled and starts folded.
 */
using UnityEngine;

public abstract class FenteRaChannelCustomInterface : MonoBehaviour
{
	public abstract bool FoldedByDefault {get;}
	public abstract bool Enabled {get;}
}
