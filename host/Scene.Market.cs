using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// The coin market: its carousel, first dock one item-width left of the screen's centre.
		static partial void Market()
		{
			MakeCamera("AutoAdjustingCamera", true);
			new GameObject("Market").AddComponent<global::Market>().mMinPosX = 273f;
			new GameObject("MarketLog").AddComponent<MarketLog>();
		}

		// Host side: nothing is drawn, so this prints the market's texts left to right (each bundle's title, coins,
		// price, discount or deal, and the coin total) whenever they change.
		public class MarketLog : MonoBehaviour
		{
			private string mLast;

			private void LateUpdate()
			{
				List<TextMesh> texts = new List<TextMesh>((TextMesh[])FindObjectsOfType(typeof(TextMesh)));
				texts.RemoveAll(t => !t.renderer.enabled || t.text.Length == 0);
				texts.Sort((a, b) => a.transform.position.x != b.transform.position.x ? a.transform.position.x.CompareTo(b.transform.position.x) : b.transform.position.y.CompareTo(a.transform.position.y));
				string screen = string.Join(" | ", texts.ConvertAll(t => t.text));
				if (screen != mLast)
					Console.WriteLine("[Market] " + screen);
				mLast = screen;
			}
		}
	}
}
