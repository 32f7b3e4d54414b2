/*
 * Holds build options for one target: an enable flag that is true by default, the target, the
 * location, the executable name, and the development and profiler flags.
 */
using UnityEngine;

public class DoBuild : MonoBehaviour
{
	public bool buildEnabled = true;
	public EditorEnums.BuildTarget buildTarget;
	public string buildLocation;
	public string buildExecName;
	public bool developmentBuild;
	public bool autoConnectProfiler;
}
