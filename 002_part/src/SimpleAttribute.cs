/*
 * Marker attribute: SceneSerializer writes the member's value as text and converts it back.
 */
using System;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class SimpleAttribute : Attribute
{
}
