using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		static partial void Menu()
		{
			MakeCamera("AutoAdjustingCamera", true);
			new GameObject("3DObjectContainer");
			new GameObject("MenuManager").AddComponent<MenuManager>();
		}
	}
}
