using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// The level editor's first scene: its boot and SVN level list, and the objects it hands on to "LevelLoader"
		// (the parameters, the designer's object, its camera and sprite updater, all kept across the load).
		static partial void LevelEditorLoader()
		{
			new GameObject("SpriteUpdater").AddComponent<SpriteUpdater>();
			new GameObject("LevelEditorInit").AddComponent<LevelEditorInit>();
			new GameObject("LevelDesignerMenu").AddComponent<LevelDesignerMenu>();
			new GameObject("ParamObject").AddComponent<ParamsObject>();
			new GameObject("LevelDesigner", typeof(DontDestroyOnLoadBehavior), typeof(EditorLog));
			MakeCamera("LevelDesignerCamera", false).gameObject.AddComponent<LevelDesignerCamera>();
		}

		// Host side: nothing is drawn, so this prints what the editor shows whenever it changes: the menu's level list
		// (with lock owners), or the level being designed (lock, buildings, waypoints, roads) and what its saved file
		// holds (its sections and instance fields); each level file with the Subversion revision of its working copy.
		public class EditorLog : MonoBehaviour
		{
			private string mLast;

			private void LateUpdate()
			{
				string text = null;
				string[] levels = null;
				LevelDesigner designer = GetComponent<LevelDesigner>();
				Object[] menus = FindObjectsOfType(typeof(LevelDesignerMenu));
				if (menus.Length > 0)
				{
					ArrayList list = (ArrayList)typeof(LevelDesignerMenu).GetField("mLevelList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menus[0]);
					text = "levels: " + string.Join(", ", list.Cast<object>());
					levels = list.Cast<object>().Select(l => l.ToString().Split(' ')[1]).ToArray();
				}
				else if (designer != null && designer.mParams != null && global::LevelLoader.IsLoaded)
				{
					levels = new[] { designer.mParams.mLevelToLoad.ToString() };
					string file = File.ReadAllText("SVN/Levels/" + levels[0] + ".txt");
					text = "level " + levels[0] + (designer.readOnly ? " read-only" : designer.mLocked ? " locked" : "")
						+ ": buildings " + string.Join(", ", designer.mBuildingsList.Cast<Building>().Select(b => b.GetBuildingInfo().buildingType + " " + b.GridPosX + "," + b.GridPosY))
						+ " | waypoints " + string.Join(", ", designer.mWaypointsList.Cast<RouteEngine.Location>().Select(l => l.Identifier + " " + l.GridPosX + "," + l.GridPosY))
						+ " | roads " + string.Join(", ", designer.mConnectionsList.Cast<RouteEngine.Connection>().Select(c => (c.A == null ? "?" : c.A.Identifier) + "-" + (c.B == null ? "?" : c.B.Identifier)))
						+ " | file: " + string.Join(", ", new[] { "BUILDING", "WAYPOINT", "CONNECTION" }.Select(k => Regex.Matches(file, @"\[" + k + @"\]").Count + " " + k))
						+ string.Concat(Regex.Matches(file, @"INSTANCE_\w+ = [^\r\n]*").Cast<Match>().Select(m => ", " + m.Value));
				}
				if (text == null || text == mLast)
					return;
				mLast = text;
				System.Console.WriteLine("[Editor] " + text + " (SVN " + string.Join(", ", levels.Select(l => l + ".txt r" + Revision(l))) + ")");
			}

			private static int Revision(string level) { return RCS.CurrentRevision(System.Environment.CurrentDirectory + "/SVN/Levels/" + level + ".txt"); }
		}
	}
}
