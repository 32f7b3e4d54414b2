using UnityEngine;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// Extension helpers for dictionaries and for scaling layout offsets by the platform's ratio scale
/// factors.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// Merges entries from collection into source; keys already in source keep their existing
	/// value, and a null collection is a no-op.
	/// </summary>
	public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> source, IDictionary<TKey, TValue> collection)
	{
		if (collection == null)
		{
			return;
		}
		foreach (var item in collection)
		{
			if (!source.ContainsKey(item.Key))
			{
				source.Add(item);
			}
		}
	}
	
	/// <summary>
	/// Adds an offset scaled component-wise by PlatformConfig.RatioScaleOffset, e.g. offset
	/// (10,4,0) with scale (1.5,1,1) adds (15,4,0).
	/// </summary>
	public static Vector3 Offset3_2(this Vector3 val, Vector3 offset3_2)
	{
		return val + Vector3.Scale(offset3_2, PlatformConfig.RatioScaleOffset);
	}
	
	public static Vector2 Offset3_2(this Vector2 val, Vector2 offset3_2)
	{
		return val + Vector2.Scale(offset3_2, PlatformConfig.RatioScaleOffset);
	}
	
	public static float Offset3_2X(this float val, float offset3_2)
	{
		return val + offset3_2 * PlatformConfig.RatioScaleOffsetW;
	}
	
	public static float Offset3_2Y(this float val, float offset3_2)
	{
		return val + offset3_2 * PlatformConfig.RatioScaleOffsetH;
	}
	
	/// <summary>
	/// The scaled offset is truncated toward zero before adding, so 3 * 1.5 adds 4, not 5.
	/// </summary>
	public static int Offset3_2X(this int val, int offset3_2)
	{
		return val + (int)(offset3_2 * PlatformConfig.RatioScaleOffsetW);
	}
	
	public static int Offset3_2Y(this int val, int offset3_2)
	{
		return val + (int)(offset3_2 * PlatformConfig.RatioScaleOffsetH);
	}
	
	/// <summary>
	/// Config lookups: the node under key, or a node of value 0 when the key is missing or holds
	/// another kind. A float value asked as int is truncated.
	/// </summary>
	public static IntNode GetIntNodeSafe<T>(this Dictionary<string, T> dict, string key) where T : Node
	{
		T node;
		dict.TryGetValue(key, out node);
		FloatNode f = node as FloatNode;
		return node as IntNode ?? new IntNode(key, f != null ? (int)f.floatValue : 0);
	}
	
	public static FloatNode GetFloatNodeSafe<T>(this Dictionary<string, T> dict, string key) where T : Node
	{
		T node;
		dict.TryGetValue(key, out node);
		return node as FloatNode ?? new FloatNode(key, 0f);
	}
	
	/// <summary>
	/// A number is true when nonzero, as IntNode and FloatNode are BoolNodes.
	/// </summary>
	public static BoolNode GetBoolNodeSafe<T>(this Dictionary<string, T> dict, string key) where T : Node
	{
		T node;
		dict.TryGetValue(key, out node);
		return node as BoolNode ?? new BoolNode(key, false);
	}
	
	/// <summary>
	/// A value the config parser typed as a number or bool comes back as its text.
	/// </summary>
	public static StringNode GetStringNodeSafe<T>(this Dictionary<string, T> dict, string key) where T : Node
	{
		T node;
		dict.TryGetValue(key, out node);
		ValueNode v = node as ValueNode;
		return node as StringNode ?? new StringNode(key, v != null ? v.value : string.Empty);
	}
}
