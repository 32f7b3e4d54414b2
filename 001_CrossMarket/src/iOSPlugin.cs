/*
 * Declares four animation types and four direction subtypes, numbered by position.
 */
using UnityEngine;

public enum AnimationType {
	Fade,
	Reveal,
	MoveIn,
	Push
}

public enum AnimationSubtype {
	FromLeft,
	FromRight,
	FromTop,
	FromBottom
}
