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

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(sLayers, layerName);
		}
	}
}
