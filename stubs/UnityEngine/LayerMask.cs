// Stand-in for the Unity engine: LayerMask with the project's fixed layer table.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers 0-7, then the user layers the project asks for by name.
		private static readonly string[] sLayers = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"BackgroundAndDecor", "WorldmapMenu", "CrossMarket", "CrossMarket_Disabled" };

		private int mMask;

		public int value { get { return mMask; } set { mMask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.mMask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { mMask = mask }; }

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(sLayers, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < sLayers.Length ? sLayers[layer] : "";
		}

		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
			return m;
		}
	}
}
