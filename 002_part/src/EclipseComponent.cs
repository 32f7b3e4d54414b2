/*
 * An empty MonoBehaviour with no fields or methods of its own.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class EclipseComponent : MonoBehaviour
{
}
