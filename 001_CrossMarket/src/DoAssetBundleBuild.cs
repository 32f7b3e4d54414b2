/*
 * Adds a Scenes reference to the inherited DoBuild settings and holds data only.
 */
using UnityEngine;

public class DoAssetBundleBuild : DoBuild
{
	public Scenes scenes;
}
