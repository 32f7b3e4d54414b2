/*
 * Writes the running level into the current save profile and reads saved objects back. Save
 * gathers resources, characters, collectables, bonus and buildings, calling each object's
 * PrepareSerialization before the generic Serialize turns it into one text record: a ClassType
 * entry, then name=value entries for each field and then each property carrying one of the five
 * save attributes, each entry ended by ":::". Deserialize reverses this for one object from its
 * name=value strings, dispatching on the same attributes. IsApplicationQuitting links the save
 * entry points to OnDisable, which otherwise marks the profile as holding no saved game.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

using UnityEngine;

public class SceneSerializer : MonoBehaviour
{
	/// <summary>
	/// Set by OnApplicationQuit and SaveGame; OnDisable reads it to decide whether to reset
	/// GameSaved to "None".
	/// </summary>
	private bool IsApplicationQuitting;

	/// <summary>
	/// Gates every debug log in this class; with false, nothing here is logged except warnings and
	/// errors outside these checks.
	/// </summary>
	private static bool SHOW_DEBUG_LOG = false;


	/// <summary>
	/// outData must already have at least list.Count slots; records go in list order from slot 0
	/// and later slots are left untouched.
	/// </summary>
	private static void Serialize<T>(List<T> list, string gametype, ref string[] outData)
	{
		if (list.Count > 0)
		{
			string classType = string.Empty;
			int index = 0;

			// In the level editor nothing is written, so outData keeps its earlier contents.
			if(ConfigSwitcher.IsLevelEditor)
			   return;

			StringBuilder sb = new StringBuilder(2048);

			foreach(T t in list)
			{
				// One builder is reused for all items and emptied here so records do not run into
				// each other.
				sb.Remove(0, sb.Length);
				Type type = t.GetType();

				//ClassType also doubles as the name of the item

				classType = type.ToString() ;
				// Deserialize compares this ClassType entry with the type of the object it loads
				// into.
				sb.Append("ClassType=");
				sb.Append(classType);
				sb.Append(":::");

				if(SHOW_DEBUG_LOG) Debug.Log("Getting Fields...");
				// Non-public instance fields are included, though private fields declared on a
				// base class are not returned by this call.
				FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if(SHOW_DEBUG_LOG) Debug.Log("Iterating on fields");
				foreach(FieldInfo mymember in fields)
				{
					if(SHOW_DEBUG_LOG) Debug.Log(mymember.Name);

					if(SHOW_DEBUG_LOG) Debug.Log("Getting Field Attributes...");
					Attribute[] attribs = Attribute.GetCustomAttributes(mymember); 
					if(SHOW_DEBUG_LOG) Debug.Log("Iterating on attributes");
					// Each recognised attribute on a member appends its own entry; other
					// attributes add nothing. Example: a field mGold marked Simple and holding 5
					// adds "mGold=5:::".
					foreach(Attribute attrib in attribs)
					{
						if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as complexAttribute");
						ComplexAttribute cAttrib = attrib as ComplexAttribute;
						if(cAttrib != null)
						{
							sb.Append(mymember.Name);
							sb.Append("=");

							// A null member is written as "null", which Deserialize skips, so the
							// loaded member keeps whatever value it already had.
							if(mymember.GetValue(t) != null)
							{
								sb.Append(cAttrib.Serialize(mymember.GetValue(t)));
								sb.Append(":::");
							}
							else
							{
								sb.Append("null");
								sb.Append(":::");
							}
						}
						else
						{
							if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as singleReferenceAttribute");
							SingleReferenceAttribute singleRef = attrib as SingleReferenceAttribute;
							if(singleRef != null)
							{
								sb.Append(mymember.Name);
								sb.Append("=");
								if(mymember.GetValue(t) != null)
								{
									sb  .Append(singleRef.Serialize(mymember.GetValue(t)));
									sb.Append(":::");
								}
								else
								{
									sb.Append("null");
									sb.Append(":::");
								}
							}
							else
							{
								if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as Vector2Attribute");
								Vector2Attribute vector2 = attrib as Vector2Attribute;
								if(vector2 != null)
								{
									sb.Append(mymember.Name);
									sb.Append("=");
									// Vector2Attribute formats the value and its Deserialize
									// parses it back on load.
									sb.Append(Vector2Attribute.Serialize((Vector2)mymember.GetValue(t)));
									sb.Append(":::");
								}
								else
								{
									if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as Vector3Attribute");
									Vector3Attribute vector3 = attrib as Vector3Attribute;
									if(vector3 != null)
									{
										sb.Append(mymember.Name);
										sb.Append("=");
										sb.Append(Vector3Attribute.Serialize((Vector3)mymember.GetValue(t)));
										sb.Append(":::");
									}
									else
									{
										if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as simpleAttribute");
										SimpleAttribute simple = attrib as SimpleAttribute;
										if(simple != null)
										{
											sb.Append(mymember.Name);
											sb.Append("=");
											// Written with the value's ToString; on load it is
											// converted back to the member's declared type.
											sb.Append(mymember.GetValue(t));
											sb.Append(":::");
										}
									}
								}
							}
						}

					}
				}
				
				if(SHOW_DEBUG_LOG) Debug.Log("Getting Properties...");
				// Properties follow fields with the same dispatch; GetValue passes null as the
				// index.
				PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if(SHOW_DEBUG_LOG) Debug.Log("Iterating on properties...");
				foreach(PropertyInfo mymember in properties)
				{
					if(SHOW_DEBUG_LOG) Debug.Log(mymember.Name);
					
					if(SHOW_DEBUG_LOG) Debug.Log("Getting Property Attributes");
					Attribute[] attribs = Attribute.GetCustomAttributes(mymember); 
					if(SHOW_DEBUG_LOG) Debug.Log("Iterating on property attributes...");
					foreach(Attribute attrib in attribs)
					{
						if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as complexAttribute");
						ComplexAttribute cAttrib = attrib as ComplexAttribute;
						if(cAttrib != null)
						{
							sb.Append(mymember.Name);
							sb.Append("=");

							if(mymember.GetValue(t, null) != null)
							{
								sb.Append(cAttrib.Serialize(mymember.GetValue(t, null)));
								sb.Append(":::");
							}
							else
							{
								sb.Append("null");
								sb.Append(":::");
							}
						}
						else
						{
							if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as Vector2Attribute");
							Vector2Attribute vector2 = attrib as Vector2Attribute;
							if(vector2 != null)
							{
								sb.Append(mymember.Name);
								sb.Append("=");
								sb.Append(Vector2Attribute.Serialize((Vector2)mymember.GetValue(t, null)));
								sb.Append(":::");
							}
							else
							{
								if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as Vector3Attribute");
								Vector3Attribute vector3 = attrib as Vector3Attribute;
								if(vector3 != null)
								{
									sb.Append(mymember.Name);
									sb.Append("=");
									sb.Append(Vector3Attribute.Serialize((Vector3)mymember.GetValue(t, null)));
									sb.Append(":::");
								}
								else
								{
									if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as singleReferenceAttribute");
									SingleReferenceAttribute singleRef = attrib as SingleReferenceAttribute;
									if(singleRef != null)
									{
										sb.Append(mymember.Name);
										sb.Append("=");
										if(mymember.GetValue(t, null) != null)
										{
											sb  .Append(singleRef.Serialize(mymember.GetValue(t, null)));
											sb.Append(":::");
										}
										else
										{
											sb.Append("null");
											sb.Append(":::");
										}
									}
									else
									{
										if(SHOW_DEBUG_LOG) Debug.Log("Trying to cast as simpleAttribute");
										SimpleAttribute simple = attrib as SimpleAttribute;
										if(simple != null)
										{
											sb.Append(mymember.Name);
											sb.Append("=");
											sb.Append(mymember.GetValue(t, null));
											sb.Append(":::");
										}
									}
								}
							}
						}
					}
				}

				// Example record: "ClassType=WorkerCharacter:::mHealth=3:::mTarget=null:::".
				outData[index] = sb.ToString();
				// Replace rewrites the builder in place; this is harmless because the record was
				// already copied out above and the builder is emptied on the next item.
				if(SHOW_DEBUG_LOG) Debug.Log(gametype + index + " : " + (sb.Replace(":::","\n")));
				++index;
			}

			// classType holds the type of the last item written, not of every item.
			if(SHOW_DEBUG_LOG) Debug.Log("Saved " + index + " " + classType + "(s)");

		}
	}
	
	/// <summary>
	/// fields holds one name=value string per entry, including ClassType. Each value is loaded into
	/// the existing obj, which must not be null.
	/// </summary>
	public static void Deserialize(string[] fields, object obj)
	{
		//build a hashtable from the string s.  assign the values from the hashtable into the object supplied
		Hashtable ht = new Hashtable();
		foreach(string s in fields)
		{
			// Only the first two parts of the split are used. Example:
			// {"ClassType=WorkerCharacter", "mHealth=3", "mTarget=null", ""} puts ClassType and
			// mHealth in the table; mTarget and the empty entry are skipped.
			string[] ss = s.Split('=');
            // Hashtable.Add throws on a duplicate name, so a record must name each member once.
            if(ss.Length > 1 && ss[1] != "null")
                ht.Add(ss[0], ss[1]);
		}
		Type type = obj.GetType();

		// A mismatch is only logged; loading goes on, matching by member name. A missing ClassType
		// reads as null and also logs.
		if(type.ToString() != (string)ht["ClassType"])
			Debug.LogError("Trying to deserialize class of type " + ht["ClassType"] + " into class of type" + type.ToString() + ", could cause instability");

		FieldInfo[] fields2 = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		foreach(FieldInfo mymember in fields2)
		{
			Attribute[] attribs = Attribute.GetCustomAttributes(mymember); 
			foreach(Attribute attrib in attribs)
			{
				ComplexAttribute cAttrib = attrib as ComplexAttribute;
				if(cAttrib != null)
				{
					// Members absent from the table, including those saved as "null", keep their
					// current values.
					if(ht.Contains(mymember.Name))
					{
						// The current object receives the text and the member is not reassigned; a
						// null member only logs warnings.
						object mObject = mymember.GetValue(obj);
						cAttrib.Deserialize(ref mObject, ht[mymember.Name] as string);
					}
				}
				else
				{
					SingleReferenceAttribute singleRef = attrib as SingleReferenceAttribute;
					if(singleRef != null)
					{
						if(ht.Contains(mymember.Name))
						{
							// The static load method builds a new object from the text, which
							// replaces the member's value.
							var member = singleRef.Deserialize(ht[mymember.Name] as string, mymember.FieldType);
							mymember.SetValue(obj, member);
						}
					}
					else
					{
						Vector2Attribute vector2 = attrib as Vector2Attribute;
						if(vector2 != null)
						{
							if(ht.Contains(mymember.Name))
							{
								// The text is parsed into a vector and boxed into the field.
								Vector2 val = Vector2Attribute.Deserialize(ht[mymember.Name] as string);
								mymember.SetValue(obj, val);
							}
						}
						else
						{
							Vector3Attribute vector3 = attrib as Vector3Attribute;
							if(vector3 != null)
							{
								if(ht.Contains(mymember.Name))
								{
									Vector3 val = Vector3Attribute.Deserialize(ht[mymember.Name] as string);
									mymember.SetValue(obj, val);
								}
							}
							else
							{
								SimpleAttribute simple = attrib as SimpleAttribute;
								if(simple != null)
								{
									if(ht.Contains(mymember.Name))
									{
										// The target type is the field's declared type, so a member
										// that was null when saved still loads.
										var value = TypeConverter.ConvertType(ht[mymember.Name], mymember.FieldType);
										mymember.SetValue(obj, value); //assuming it can't be null at this point since the generic type will cast properly
									}
								}
							}
						}
					}
				}
			}
		}
		
		// Properties are loaded after fields with the same dispatch, so a property that writes
		// through to a field sees the field already loaded.
		PropertyInfo[] properties = type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		foreach(PropertyInfo mymember in properties)
		{
			Attribute[] attribs = Attribute.GetCustomAttributes(mymember); 
			foreach(Attribute attrib in attribs)
			{
				ComplexAttribute cAttrib = attrib as ComplexAttribute;
				if(cAttrib != null)
				{
					if(ht.Contains(mymember.Name))
					{
						// Same as for fields: the property's current object loads itself and the
						// setter is not called.
						object mObject = mymember.GetValue(obj, null);
						cAttrib.Deserialize(ref mObject, ht[mymember.Name] as string);
					}
				}
				else
				{
					Vector2Attribute vector2 = attrib as Vector2Attribute;
					if(vector2 != null)
					{
						if(ht.Contains(mymember.Name))
						{
							Vector2 val = Vector2Attribute.Deserialize(ht[mymember.Name] as string);
							mymember.SetValue(obj, val, null);
						}
					}
					else
					{
						Vector3Attribute vector3 = attrib as Vector3Attribute;
						if(vector3 != null)
						{
							if(ht.Contains(mymember.Name))
							{
								Vector3 val = Vector3Attribute.Deserialize(ht[mymember.Name] as string);
								mymember.SetValue(obj, val, null);
							}
						}
						else
						{
							SingleReferenceAttribute singleRef = attrib as SingleReferenceAttribute;
							if(singleRef != null)
							{
								if(ht.Contains(mymember.Name))
								{
									// The declared property type is where the static load method
									// is looked up unless the attribute names its own type.
									var o = singleRef.Deserialize(ht[mymember.Name] as string, mymember.PropertyType);

									mymember.SetValue(obj, o, null);
								}
							}
							else
							{
								SimpleAttribute simple = attrib as SimpleAttribute;
								if(simple != null)
								{
									if(ht.Contains(mymember.Name))
									{
										var value = TypeConverter.ConvertType(ht[mymember.Name], mymember.PropertyType);
										mymember.SetValue(obj, value, null); //assuming it can't be null at this point since the reference should exist since it was just serialized
									}
								}
							}
						}
					}
				}	
			}
		}
	}

	/// <summary>
	/// Records the level and episode to resume; Save runs this even when the object snapshot is
	/// skipped.
	/// </summary>
	private static void SaveLevelID()
	{

		ParamsObject pObj = LoadLevelHelper.ParamObject;
		SaveGameGlobals.Instance.CurrentProfile.GameStateLevelToLoad = pObj.mLevelToLoad;
		SaveGameGlobals.Instance.CurrentProfile.GameStateEpisodeToLoad = EpisodesManager.Instance.SelectedContent.SaveGameIndex;
	}

	/// <summary>
	/// Copies the resource counters, including the four egg counts by type, into the gameplay
	/// profile.
	/// </summary>
	private static void SaveResources()
	{
		if(SHOW_DEBUG_LOG) UnityEngine.Debug.Log("START Saving Resources");

		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCurrentTime = ResourceManager.Instance().GetElapsedTime();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateGold = ResourceManager.Instance().GetGold();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateStone = ResourceManager.Instance().GetStone();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAvailableWorkers = ResourceManager.Instance().GetAvailableBuilders();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTotalWorkers = ResourceManager.Instance().GetBuilders();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateAvailablePriests = ResourceManager.Instance().GetAvailablePriests();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateTotalPriests = ResourceManager.Instance().GetPriests();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateJoy = ResourceManager.Instance().GetJoy();
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateFoodEgg = ResourceManager.Instance().GetEggTypeCount(EggType.FoodEgg);
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateStoneEgg = ResourceManager.Instance().GetEggTypeCount(EggType.StoneEgg);
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateFastEgg = ResourceManager.Instance().GetEggTypeCount(EggType.FastUnknownEgg);
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSlowEgg = ResourceManager.Instance().GetEggTypeCount(EggType.SlowUnknownEgg);


		if(SHOW_DEBUG_LOG) UnityEngine.Debug.Log("END Saving Resources");

	}

	private static void SaveBuildings()
	{
		if(SHOW_DEBUG_LOG) UnityEngine.Debug.Log("START Saving Buildings");

		List<Building> buildList = new List<Building>();
		foreach(Building build in BuildingManager.Instance().GetBuildings())
		{
			// Each building prepares itself while being copied into a new list for Serialize.
			build.PrepareSerialization();
			buildList.Add(build);
		}
		
		// The count is stored alongside the records it describes.
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateBuildingCount = buildList.Count;
		
		Serialize<Building>(buildList, "Building", ref SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateBuildings);

		if(SHOW_DEBUG_LOG) UnityEngine.Debug.Log("END Saving Buildings");
	}

	private static void SaveCharacters()
	{
		if(SHOW_DEBUG_LOG) UnityEngine.Debug.Log("START Saving Char");
		
		// The count and the Serialize call both read the manager's character list, so they agree.
		var charList = CharacterManager.Instance().GetCharacters();
		
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCharacterCount = charList.Count;
		
		foreach(Character c in charList)
		{
			c.PrepareSerialization();
		}
		
		Serialize<Character>(CharacterManager.Instance().GetCharacters(), "Character", ref SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCharacters);

		if(SHOW_DEBUG_LOG) UnityEngine.Debug.Log("END Saving Char");
	}

	private static void SaveCollectables()
	{
		if(SHOW_DEBUG_LOG) UnityEngine.Debug.Log("START Saving Collectables");
		
		// Collectables follow the same count, prepare and serialize steps as characters.
		var collectList = ResourceManager.Instance().GetCollectables();
		
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCollectableCount = collectList.Count;
		
		foreach(CollectableItem c in collectList)
		{
			c.PrepareSerialization();
		}
		
		Serialize<CollectableItem>(ResourceManager.Instance().GetCollectables(), "Collectables", ref SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateCollectables);
	
		if(SHOW_DEBUG_LOG) UnityEngine.Debug.Log("END Saving Collectables");
	}

	private static void SaveBonus()
	{
		// Only one of the two profile fields is written per call; the other keeps its earlier
		// value.
		if(ConsumablesManager.Instance().UsedBonus != null)
		{
			SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateUsedBonus = ConsumablesManager.Instance().UsedBonus.Serialize();
		}
		else
		{
			SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateSelectedBonus = ConsumablesManager.Instance().SelectedBonus.ToString();
		}
	}


	/// <summary>
	/// Unity calls this before OnDisable when quitting, so the flag set here is seen there.
	/// </summary>
	void OnApplicationQuit()
	{
		if(!ConfigSwitcher.IsLevelEditor)
			Save();

		IsApplicationQuitting = true;
	}

	private static void Save()
	{
		// Achievements are saved even when the level is completed and the rest of Save is skipped.
		GameAchievements.Save();

		// A completed level returns before GameSaved and the level ID are touched, so the profile
		// keeps what it held.
		if(ObjectiveManager.LevelCompleted)
			return;

		// Held in memory only until one of the final values below replaces it, before the profile
		// is saved.
		SaveGameGlobals.Instance.CurrentProfile.GameSaved = "Started";

		// The object snapshot is written only when serialization is enabled and the scenario is
		// resumable.
		if(!ConfigSwitcher.IsSerializationDisabled && ScenarioManager.IsResumableState)
		{		
			SaveResources();

			SaveCharacters();

			SaveCollectables();

			SaveBonus();

			SaveBuildings();

			ScenarioManager.Serialize();
			CharacterManager.Serialize();

			ResourceManager.Instance().SaveTimerRunning();
			
			ObjectiveEventManager.Instance().Serialize();
		}

		SaveLevelID();

		// Cases: serialization disabled gives "Completed"; enabled and resumable gives
		// "Completed"; enabled and not resumable gives "None".
		if(!ConfigSwitcher.IsSerializationDisabled && !ScenarioManager.IsResumableState)
		{
			SaveGameGlobals.Instance.CurrentProfile.GameSaved = "None";
		}
		else
		{
			SaveGameGlobals.Instance.CurrentProfile.GameSaved = "Completed";
		}

		SaveGameGlobals.Instance.CurrentProfile.GameSavedEpisode = ProgressManager.CurrentProgress.episode.ProductIdentifier;

		// Gameplay data is saved before the profile that carries GameSaved.
		SaveGameGlobals.Instance.CurrentProfile.Gameplay.Save();
		SaveGameGlobals.Instance.CurrentProfile.Save();

		if(SHOW_DEBUG_LOG) Debug.Log("GameSaved Completed");
		
	}
	
	/// <summary>
	/// Saves the current state of the game so the game can be continued from the same point later.
	/// </summary>
	public void SaveGame()
	{
		// Setting the flag first keeps a later OnDisable from resetting GameSaved to "None".
		IsApplicationQuitting = true;
		Save();
	}
	
	
	/// <summary>
	/// Unity calls this by name, so it stays an instance method; its empty body means pausing saves
	/// nothing.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1822:MarkMembersAsStatic")] // can't be static for Unity Event Hook
	public void OnApplicationPause(bool pause)
	{
	}
	
	
	void OnDisable()
	{
		if(!ConfigSwitcher.IsLevelEditor)
		{
			// Disabled without a prior quit or SaveGame: the profile is marked as having no saved
			// game and stored.
			if(!IsApplicationQuitting)
			{
				SaveGameGlobals.Instance.CurrentProfile.GameSaved = "None";
				SaveGameGlobals.Instance.CurrentProfile.Save();
				
			}
			else
			{
				// After a save, only a pending LastLevelGoldJustUnlocked flag is cleared and the
				// episode stored.
				if(SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked)
				{
					SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked = false;
					SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
				}
			}
		}
	}
	
	public static SceneSerializer GetInstance()
	{
		// Looks up the object by the exact name "SceneSerializer"; returns null after logging if
		// none exists.
		GameObject ss = GameObject.Find("SceneSerializer");
		if(ss == null)
		{
			Debug.Log("SceneSerializer is not in the scene");
			return null;
		}
		return ss.GetComponent<SceneSerializer>();
	}
	
}
