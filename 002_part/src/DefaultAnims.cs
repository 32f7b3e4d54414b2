using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Default animations of sprites whose sheet default is another one, read from
/// Configs/DefaultAnims as "SPRITE = name" lines each followed by "ANIM = animation".
/// </summary>
public static class DefaultAnims
{
	public static IEnumerable<KeyValuePair<string, string>> Get
	{
		get
		{
			TextAsset data = AssetLoader.Load<TextAsset>("Configs/DefaultAnims");
			if (data == null)
				yield break;
			string sprite = null;
			foreach (Node node in ConfigManager.getConfig(data))
			{
				if (node.name == "SPRITE")
					sprite = ((ValueNode)node).value;
				else if (node.name == "ANIM")
					yield return new KeyValuePair<string, string>(sprite, ((ValueNode)node).value);
			}
		}
	}
}
