/*
 * Nested behaviour classes that give each kind of building its own logic, all derived from
 * BaseFunctionnality and reached through the owning Building held in mOwner. Each class overrides
 * a shared set of hooks: Serialize and Deserialize turn state into a '$'-separated string and
 * back, Get/Set instance field methods read or write values by string key, SetInstanceValues loads
 * values from a node dictionary, GetBuildingInfoDefaultSprite picks a sprite from the building
 * type ID, and UpdateFunctionnality runs each frame. Obstacles take themselves out of the
 * RouteEngine and refresh which buildings are reachable. The quarry drives a pterodactyl through
 * idle and dig animations with a timer and completion delegates. The thief spawner picks a target
 * and limits how many spawners may be locked at once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Text;

[AddComponentMenu("Scripts/BuildingManagerScripts/BuildingScripts/Building")]
public partial class Building : MonoBehaviour
{
	#region Types Definition

	public partial class FireCampFunctionnality : BaseFunctionnality
	{
		/// <summary>
		/// Per-frame update for the fire camp, which shares the obstacle behaviour below and adds a
		/// one-time sprite recentre and a smoke effect.
		/// </summary>
		public override void UpdateFunctionnality()
		{
			mSynchTimer.Update();
			// The flag makes the recentre run once: after the synch timer reaches TIME_TO_WAIT,
			// later frames skip this block.
			if (mSynchTimer.getTime() >= TIME_TO_WAIT && mAnimationPLayed == false)
			{
				mOwner.SetSpriteCenterPosition(ref mOwner.mConstructingSprite);
				mAnimationPLayed = true;
			}


			// Smoke is created lazily whenever the owner has none, but only while the obstacle
			// still stands, so a destroyed camp never gets new smoke.
			if (mOwner.SmokeScreen == null && mIsObstacleDestroyed == false)
			{
				CreateSmoke();
			}

			// The base update runs last, after the smoke and sprite changes for this frame.
			base.UpdateFunctionnality();
		}

		/// <summary>
		/// Removing the obstacle from the RouteEngine first lets pathing go through it; the flag
		/// then stops smoke from being created again.
		/// </summary>
		public void DestroyObstacle(bool isBridge, bool isLoadingPhase)
		{
			RouteEngine.Remove(this.Obstacle);
			mIsObstacleDestroyed = true;

			//remove boxcollider when is destroyed
			GameObject.Destroy(mOwner.GetComponent<BoxCollider>());

			// While loading, the accessible-building refresh is skipped; outside loading, every
			// destruction triggers it at once.
			if (!isLoadingPhase)
			{
				BuildingManager.Instance().UpdateAccessibleBuildings();
			}
		}

		private void CreateSmoke()
		{
			// The smoke type picks one of two prefabs; types other than 1 and 2 create nothing
			// here.
			switch (mSmokeType)
			{
			case 1:
					mOwner.SmokeScreen = (GameObject.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Smoke/TestSmog_1")) as GameObject);
				break;
			case 2:
					mOwner.SmokeScreen = (GameObject.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Smoke/TestSmog_2")) as GameObject);
				break;
			}

			// The smoke is placed at the stored smoke position after it is created.
			mOwner.SmokeScreen.transform.position = mSmokePosition;
		}
	}

	/// <summary>
	/// Main building behaviour, whose only state is whether it shows as a caravan.
	/// </summary>
	public class MainBuildingFunctionnality : BaseFunctionnality
	{
		bool mIsCaravan = false;
		public bool IsCaravan { get { return mIsCaravan; } }

		public MainBuildingFunctionnality(Building Owner) : base(Owner) { }

		/// <summary>
		/// Writes only the caravan flag as "True" or "False", so the string has one field and no
		/// '$'.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder bld = new StringBuilder(256);
			bld.Append(mIsCaravan.ToString());
			return bld.ToString();
		}

		/// <summary>
		/// Reads only the first '$' field, so extra fields after it are ignored.
		/// </summary>
		public override void Deserialize(string s)
		{
			string[] splits = s.Split('$');

			mIsCaravan = (bool)TypeConverter.ConvertType(splits[0], typeof(bool));
		}

		/// <summary>
		/// Exposes the caravan flag as an int: 1 when true, 0 when false; any other name logs a
		/// warning and returns 0.
		/// </summary>
		public override int GetIntInstanceField(string FieldName)
		{
			switch (FieldName)
			{
				case "INSTANCE_IS_CARAVAN":
					if (mIsCaravan) return 1;
					return 0;

				default:
					Debug.LogWarning("No override for this function [GetInstanceField] in DealerFunctionnality! FieldName : " + FieldName);
					break;
			}
			return 0;
		}

		public override void SetIntInstanceField(string FieldName, int Value)
		{
			switch (FieldName)
			{
				// Only exactly 1 means true; for example 2 or -1 set the flag to false.
				case "INSTANCE_IS_CARAVAN": mIsCaravan = (Value == 1) ? true : false; break;

				default:
					Debug.LogWarning("No override for this function [SetInstanceField] in DealerFunctionnality! FieldName : " + FieldName);
					break;
			}
		}
		/// <summary>
		/// When Element is null or lacks the key, the current flag is left as it is.
		/// </summary>
		public override void SetInstanceValues(Dictionary<string, Node> Element) 
		{
			if (Element != null &&
				Element.ContainsKey("INSTANCE_IS_CARAVAN"))
			{
				int result = Element.GetIntNodeSafe("INSTANCE_IS_CARAVAN").intValue;

				if (result == 1) mIsCaravan = true;
				else mIsCaravan = false;

			}
		}
		/// <summary>
		/// The caravan flag alone picks the sprite; the BuildingInfo argument is not read.
		/// </summary>
		public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
		{
			if (mIsCaravan) return SpriteSet.InstanciateSprite("mainbuilding02");
			else return SpriteSet.InstanciateSprite("mainbuilding_state1");
		}
	}

	/// <summary>
	/// Collectable object building; it has no stored state, so serialisation and instance fields
	/// are empty.
	/// </summary>
	public class ObjectBuildingFunctionnality : BaseFunctionnality
	{
		public ObjectBuildingFunctionnality(Building Owner) : base(Owner) { }

		/// <summary>
		/// Always reports the object as harvestable, whatever its state.
		/// </summary>
		public bool IsCurrentlyHarvestable () { return true; }

		/// <summary>
		/// Returns null for any type ID other than the two object building IDs.
		/// </summary>
		public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
		{
			Sprite result = null;
			
			if (Info.buildingTypeID == BuildingTypeID.Object_Building)
			{
				result = SpriteSet.InstanciateAnimatedSprite("object_building");
			}
			else if (Info.buildingTypeID == BuildingTypeID.Object_Building_Collected)
			{
				result = SpriteSet.InstanciateAnimatedSprite("object_building_collected");
			}

			return result;
		}
		
		/// <summary>
		/// Produces an empty string because there is nothing to save; Deserialize below reads
		/// nothing to match.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder bld = new StringBuilder(256);
			return bld.ToString();
		}
		
		public override void Deserialize(string s)
		{
		}
		
		public override void SetInstanceValues(Dictionary<string, Node> Element)
		{
			if (Element != null)
			{
			}
		}

		/// <summary>
		/// No field names are supported: every name logs a warning and returns 0.
		/// </summary>
		public override int GetIntInstanceField (string FieldName)
		{
			switch (FieldName)
			{
				default: Debug.LogWarning("Unknown field [" + FieldName + "] with function GetIntInstanceField() in building functionnality [" +
					"TreasureFunctionnality" + "]"); break;
			}
			
			return 0;
		}
		
		/// <summary>
		/// No field names are supported: every name logs a warning and nothing changes.
		/// </summary>
		public override void SetIntInstanceField (string FieldName, int Value)
		{
			switch (FieldName)
			{
				default: Debug.LogWarning("Unknown field [" + FieldName + "] with function SetIntInstanceField() in building functionnality [" +
					"TreasureFunctionnality" + "]"); break;
			}
		}
	}

	/// <summary>
	/// Behaviour for obstacles such as nomads, broken bridges, crocodiles and rocks, with an
	/// obstacle registered in the RouteEngine and gold or stone costs to clear it.
	/// </summary>
	public class ObstacleFunctionnality : BaseFunctionnality
	{
		public RouteEngine.Obstacle Obstacle
		{
			get;
			set;
		}

		/// <summary>
		/// Offset used to push the broken bridge sprite's Z away from the building's Y; see the
		/// bridge branch of GetBuildingInfoDefaultSprite.
		/// </summary>
		public static int BRIDGE_BACK_OFFSET = 30;
		public static int BRIDGE_FRONT_OFFSET = 75;
		/// <summary>
		/// Set by DestroyObstacle and kept across saves through Serialize.
		/// </summary>
		public bool mIsObstacleDestroyed = false;

		int mNomadGoldCost = 0;
		public int NomadGoldCost
		{
			get
			{
				return mNomadGoldCost;
			}
			set
			{
				mNomadGoldCost = value;
			}
		}

		int mBridgeStoneCost = 0;

		public int BridgeStoneCost
		{
			get
			{
				return mBridgeStoneCost;
			}
			set
			{
				mBridgeStoneCost = value;
			}
		}

		/// <summary>
		/// Set after CleanSprites so other code can tell that the obstacle's sprites have already
		/// been released.
		/// </summary>
		public bool mObstacleSpritesCleaned = false;

		public ObstacleFunctionnality(Building Owner) : base(Owner) { }

		/// <summary>
		/// Format is destroyed$stone$gold; for example "False$10$0" for a standing bridge that
		/// costs 10 stone. Deserialize reads the fields back in this same order.
		/// </summary>
		public override string Serialize()
		{
			StringBuilder bld = new StringBuilder(256);
			bld.Append(mIsObstacleDestroyed.ToString());
			bld.Append('$');
			bld.Append(mBridgeStoneCost.ToString());
			bld.Append('$');
			bld.Append(mNomadGoldCost.ToString());
			return bld.ToString();
		}

		/// <summary>
		/// Expects at least three '$' fields in the order Serialize writes them.
		/// </summary>
		public override void Deserialize(string s)
		{
			string[] splits = s.Split('$');

			mIsObstacleDestroyed = (bool)TypeConverter.ConvertType(splits[0], typeof(bool));
			mBridgeStoneCost = (int)TypeConverter.ConvertType(splits[1], typeof(int));
			mNomadGoldCost = (int)TypeConverter.ConvertType(splits[2], typeof(int));
		}

		/// <summary>
		/// Only the gold and stone costs can be read by name; the destroyed flag is not exposed
		/// here.
		/// </summary>
		public override int GetIntInstanceField(string FieldName)
		{
			switch (FieldName)
			{
				case "INSTANCE_NOMAD_GOLD_COST":
					return mNomadGoldCost;

				case "INSTANCE_BRIDGE_STONE_COST":
					return mBridgeStoneCost;

				default:
					Debug.LogWarning("No override for this function [GetInstanceField] in ObstacleFunctionnality! FieldName : " + FieldName);
					break;
			}
			return 0;
		}

		public override void SetIntInstanceField(string FieldName, int Value)
		{
			switch (FieldName)
			{
				case "INSTANCE_NOMAD_GOLD_COST":
					mNomadGoldCost = Value;
					break;
				case "INSTANCE_BRIDGE_STONE_COST":
					mBridgeStoneCost = Value;
					break;
				default:
					Debug.LogWarning("No override for this function [SetInstanceField] in ObstacleFunctionnality! FieldName : " + FieldName);
					break;
			}
		}

		/// <summary>
		/// Because of the else-if, when both keys are present only the gold cost is loaded and the
		/// stone cost keeps its previous value.
		/// </summary>
		public override void SetInstanceValues(Dictionary<string, Node> Element)
		{
			if (Element != null)
			{
				if (Element.ContainsKey("INSTANCE_NOMAD_GOLD_COST"))
				{
					mNomadGoldCost = Element.GetIntNodeSafe("INSTANCE_NOMAD_GOLD_COST").intValue;
				}
				else if (Element.ContainsKey("INSTANCE_BRIDGE_STONE_COST"))
				{
					mBridgeStoneCost = Element.GetIntNodeSafe("INSTANCE_BRIDGE_STONE_COST").intValue;
				}
			}
		}

		/// <summary>
		/// Picks the sprite by obstacle type; any type not listed falls back to a static sprite
		/// named after Info.buildingType.
		/// </summary>
		public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
		{
			if (Info.buildingTypeID == BuildingTypeID.Nomad_Obstacle)
			{
				Sprite toReturn = SpriteSet.InstanciateAnimatedSprite("nomad");
				// Starts the idle loop at a random point, so several nomads do not animate in
				// step.
				toReturn.PlayAnimRandom("idle_bottom");
				return toReturn;
			}
			else if (Info.buildingTypeID == BuildingTypeID.Bridge_Obstacle)
			{
				Sprite toReturn = SpriteSet.InstanciateSprite("bridge_broken_state1", false);
				// Steps one frame before placing it, and the Z comes from the fixed position, e.g.
				// a fixed Y of 100 gives Z = -100 - 30 = -130.
				toReturn.StepFrame();
				toReturn.SetZ(-mOwner.mBuildingFixPosition.y - BRIDGE_BACK_OFFSET);
				return toReturn;
			}
			else if (Info.buildingTypeID == BuildingTypeID.Bridge_Repaired)
			{
				Sprite toReturn = SpriteSet.InstanciateSprite("bridge_state1", false);
				return toReturn;
			}
			else if (Info.buildingTypeID == BuildingTypeID.Crocodile_Obstacle)
			{
				Sprite toReturn = SpriteSet.InstanciateAnimatedSprite("crocodile");
				return toReturn;
			}
			else if (Info.buildingTypeID == BuildingTypeID.Rock_Obstacle)
			{
				Sprite toReturn = SpriteSet.InstanciateAnimatedSprite("fallencomet");
				return toReturn;
			}

			return SpriteSet.InstanciateSprite(Info.buildingType);
		}

		public override RouteEngine.Location GetAvailableLocation()
		{
			// Looks for the closest free node to the first pair's A endpoint, passing the main
			// building location to the search.
			return RouteEngine.FindClosestAvailableNode(Obstacle.Pairs[0].A.Position, BuildingManager.GetMainBuildingLocation(), 1f);
		}

		/// <summary>
		/// Runs the base cleanup first, then records that it happened.
		/// </summary>
		public override void CleanSprites()
		{
			base.CleanSprites();
			mObstacleSpritesCleaned = true;
		}

		/// <summary>
		/// Plays the talk animation facing the opposite way, so the nomad looks at whoever comes
		/// from the given side: Bottom plays talk_top, Left plays talk_right.
		/// </summary>
		public void PlayNomadAnim(CharacterDirection direction)
		{
			// Play Anim Base on Opposite Direction
			switch (direction)
			{
				case CharacterDirection.Bottom:
					mOwner.mConstructingSprite.PlayAnim("talk_top", true);
					break;
				case CharacterDirection.Right:
					mOwner.mConstructingSprite.PlayAnim("talk_left", true);
					break;
				case CharacterDirection.Left:
					mOwner.mConstructingSprite.PlayAnim("talk_right", true);
					break;
				case CharacterDirection.Top:
					mOwner.mConstructingSprite.PlayAnim("talk_bottom", true);
					break;
			}
		}

		public void PlayCrocoAnim(CharacterDirection direction)
		{
		}

		public override void UpdateFunctionnality()
		{
			base.UpdateFunctionnality();
		}

		/// <summary>
		/// Same steps as the fire camp version: leave the route graph, mark destroyed, drop the
		/// collider, and refresh accessibility unless loading.
		/// </summary>
		public void DestroyObstacle(bool isBridge, bool isLoadingPhase)
		{
			RouteEngine.Remove(this.Obstacle);
			mIsObstacleDestroyed = true;
			
			//remove boxcollider when is destroyed
			GameObject.Destroy(mOwner.GetComponent<BoxCollider>());

			if (!isLoadingPhase)
			{
				BuildingManager.Instance().UpdateAccessibleBuildings();
			}
		}
	}

	/// <summary>
	/// Quarry behaviour that owns a separate pterodactyl sprite, switched between a dig animation,
	/// an idle loop and random alternate idles.
	/// </summary>
	public class QuarryFunctionnality : BaseFunctionnality
	{

		protected Sprite mPterodactyl;
		public Sprite Pterodactyl
		{
			get
			{
				return mPterodactyl;
			}
			set
			{
				mPterodactyl = value;
			}
		}

		/// <summary>
		/// Counts idle time; when it passes mRandomIdleWaitingDuration an alternate idle animation
		/// is queued.
		/// </summary>
		private Timer mRandomIdleTimer = new Timer();
		private float mRandomIdleWaitingDuration;

		private bool mIsIdle = true;
		/// <summary>
		/// Set when demolition starts; from then on the update stops driving the pterodactyl.
		/// </summary>
		private bool mIsDemolishing = false;

		public QuarryFunctionnality(Building Owner) : base(Owner) { }
		
		/// <summary>
		/// Frees only the pterodactyl; the base cleanup is not called here.
		/// </summary>
		public override void CleanSprites()
		{
			if (mPterodactyl != null)
			{
				mPterodactyl.FreeSprite();
				mPterodactyl = null;
			}
		}

		/// <summary>
		/// The flag is set before cleaning so the next update returns early instead of using the
		/// freed sprite.
		/// </summary>
		public override void IsEnteringDemolishPhase()
		{
			mIsDemolishing = true;
			this.CleanSprites();
		}

		/// <summary>
		/// Creates the pterodactyl on first use and places it at the owner's offset centre shifted
		/// by (-8, -5).
		/// </summary>
		void InitPterodactyl()
		{
			mPterodactyl = SpriteSet.InstanciateAnimatedSprite("pterodactyl_quarry", false);
			mPterodactyl.SetCenterPosition(mOwner.GetCenterPositionWithOffset2() + new Vector2 (-8,-5) );
			mPterodactyl.hidden = false;
		}

		public void StartPterodactylIdleAnim()
		{
			if (mPterodactyl == null)
			{
				InitPterodactyl();
			}

			// If the dig animation is still running, idle is deferred to its completion through
			// DelegateIdleAnim; otherwise idle starts now and any pending callback is cleared.
			if (mPterodactyl.IsAnimPlaying("quarry_bottom"))
			{
				mPterodactyl.SetAnimCompleteDelegate(DelegateIdleAnim);
			}
			else
			{
				mPterodactyl.PlayAnim("idle_bottom", true);
				mPterodactyl.SetAnimCompleteDelegate(null);
			}

			// Idle also restarts the random wait before the next alternate animation.
			mIsIdle = true;
			SetNextRandomAlternateAnim();
		}

		/// <summary>
		/// Plays the dig animation once at the given ratio and stops the idle timer so no alternate
		/// animation interrupts it.
		/// </summary>
		public void StartPterodactylDigAnim(float AnimRatio)
		{
			if (mPterodactyl == null)
			{
				InitPterodactyl();
			}
			mIsIdle = false;
			mRandomIdleTimer.stopTime();

			mPterodactyl.PlayAnim("quarry_bottom", false);
			mPterodactyl.SetAnimRatio(AnimRatio);
		}

		/// <summary>
		/// The base update always runs, even during demolition.
		/// </summary>
		public override void UpdateFunctionnality()
		{
			base.UpdateFunctionnality();

			if (mIsDemolishing) return;

			if (mIsIdle)
			{
				// Restarts the timer if something stopped it, so idle time keeps building up.
				if (!mRandomIdleTimer.IsTimerRunning()) mRandomIdleTimer.startTime();
				mRandomIdleTimer.Update();

				// After the wait runs out, PlayAlternateAnim is set as the next completion
				// callback rather than played at once, and a new random wait begins.
				if (mRandomIdleTimer.getTime() > mRandomIdleWaitingDuration)
				{
					mRandomIdleTimer.stopTime();
					mPterodactyl.SetAnimCompleteDelegate(PlayAlternateAnim);
					SetNextRandomAlternateAnim();
				}
			}

			// Keeps the pterodactyl one unit below the building's Z each frame, e.g. building Z
			// -200 gives -201.
			if (mOwner.mCurrentSprite != null && mPterodactyl != null)
			{
				mPterodactyl.SetZ(mOwner.mCurrentSprite.GetZ() - 1);
			}
		}

		/// <summary>
		/// Picks one of the two alternate idles with equal odds, then chains back to the normal
		/// idle when it completes.
		/// </summary>
		private void PlayAlternateAnim()
		{
			if (mPterodactyl != null)
			{
				float rand = UnityEngine.Random.value;
				if (rand < 0.5f)
				{
					mPterodactyl.PlayAnim("idle_alt2_bottom", true);
				}
				else
				{
					mPterodactyl.PlayAnim("idle_alt1_bottom", true);
				}
				mPterodactyl.SetAnimCompleteDelegate(DelegateIdleAnim);
			}
		}

		/// <summary>
		/// Returns to the looping idle and clears the callback, ending the alternate chain.
		/// </summary>
		private void DelegateIdleAnim()
		{
			if (mPterodactyl != null)
			{
				mPterodactyl.PlayAnim("idle_bottom", true);
				mPterodactyl.SetAnimCompleteDelegate(null);
			}
		}

		/// <summary>
		/// Resets and restarts the timer with a new wait; Random.Range with int arguments excludes
		/// the maximum, so the wait is a whole number from 10 to 14 seconds.
		/// </summary>
		private void SetNextRandomAlternateAnim()
		{
			mRandomIdleTimer.resetTime();
			mRandomIdleTimer.startTime();
			mRandomIdleWaitingDuration = UnityEngine.Random.Range(10, 15);
		}
	}

	/// <summary>
	/// Thief hideout behaviour: holds the spawn settings, picks thief skins and targets, and
	/// decides whether a thief may be dispatched.
	/// </summary>
	public class ThiefSpawnerFunctionnality : BaseFunctionnality
	{
		/// <summary>
		/// -1 means no character holds this spawner; TryToSpawnThief only dispatches while it is
		/// -1.
		/// </summary>
		private int mSpawnerLockedByCharacterID = -1;
		public int SpawnerLockedByCharacterID
		{
			get
			{
				return mSpawnerLockedByCharacterID;
			}
			set
			{
				mSpawnerLockedByCharacterID = value;
			}
		}

		// this serve as a global timer to spawn the thief
		private float mThiefRandomTimeInSeconds;
		public float ThiefRandomTimeInSeconds
		{
			get
			{
				return mThiefRandomTimeInSeconds;
			}
			private set
			{
				mThiefRandomTimeInSeconds = value;
			}
		}

		private int mMaximumGoldStolen;
		public int MaximumGoldStolen
		{
			get
			{
				return mMaximumGoldStolen;
			}
			private set
			{
				mMaximumGoldStolen = value;
			}
		}
		// keep the info of the building from which the thief come from
		private string mSpawningFrom = string.Empty;
		public string SpawningFrom
		{
			get
			{
				return mSpawningFrom;
			}
			private set
			{
				mSpawningFrom = value;
			}
		}
		private int mGoldPossesed;
		public int GoldPossesed
		{
			get
			{
				return mGoldPossesed;
			}
			private set
			{
				mGoldPossesed = value;
			}
		}

		private int mNormalSkinChances;
		public int NormalSkinChances
		{
			get
			{
				return mNormalSkinChances;
			}
			private set
			{
				mNormalSkinChances = value;
			}
		}

		private int mTreeSkinChances;
		public int TreeSkinChances
		{
			get
			{
				return mTreeSkinChances;
			}
			private set
			{
				mTreeSkinChances = value;
			}
		}

		private int mCamelSkinChances;
		public int CamelSkinChances
		{
			get
			{
				return mCamelSkinChances;
			}
			private set
			{
				mCamelSkinChances = value;
			}
		}

		private int mMinimumFrequencyInSeconds;
		public int MinimumFrequencyInSeconds
		{
			get
			{
				return mMinimumFrequencyInSeconds;
			}
			private set
			{
				mMinimumFrequencyInSeconds = value;
			}
		}
		private int mMaximumFrequencyInSeconds;
		public int MaximumFrequencyInSeconds
		{
			get
			{
				return mMaximumFrequencyInSeconds;
			}
			private set
			{
				mMaximumFrequencyInSeconds = value;
			}
		}

		public ThiefSpawnerFunctionnality(Building Owner) : base(Owner) { }

		public Building GetOwner()
		{
			return mOwner;
		}

		/// <summary>
		/// Writes ten '$'-separated fields; the spawn source string is last, so Deserialize reads
		/// it as splits[9].
		/// </summary>
		public override string Serialize()
		{
			StringBuilder bld = new StringBuilder(256);
			bld.Append(mThiefRandomTimeInSeconds.ToString());
			bld.Append('$');
			bld.Append(mMaximumGoldStolen.ToString());
			bld.Append('$');
			bld.Append(mGoldPossesed.ToString());
			bld.Append('$');
			bld.Append(mNormalSkinChances.ToString());
			bld.Append('$');
			bld.Append(mTreeSkinChances.ToString());
			bld.Append('$');
			bld.Append(mCamelSkinChances.ToString());
			bld.Append('$');
			bld.Append(mMinimumFrequencyInSeconds.ToString());
			bld.Append('$');
			bld.Append(mMaximumFrequencyInSeconds.ToString());
			bld.Append('$');
			bld.Append(mSpawnerLockedByCharacterID.ToString());
			bld.Append('$');
			bld.Append(mSpawningFrom);
			return bld.ToString();
		}

		/// <summary>
		/// Reads the ten fields in the same order Serialize writes them.
		/// </summary>
		public override void Deserialize(string s)
		{
			string[] splits = s.Split('$');

			mThiefRandomTimeInSeconds = (float)TypeConverter.ConvertType(splits[0], typeof(float));
			mMaximumGoldStolen = (int)TypeConverter.ConvertType(splits[1], typeof(int));
			mGoldPossesed = (int)TypeConverter.ConvertType(splits[2], typeof(int));
			mNormalSkinChances = (int)TypeConverter.ConvertType(splits[3], typeof(int));
			mTreeSkinChances = (int)TypeConverter.ConvertType(splits[4], typeof(int));
			mCamelSkinChances = (int)TypeConverter.ConvertType(splits[5], typeof(int));
			mMinimumFrequencyInSeconds = (int)TypeConverter.ConvertType(splits[6], typeof(int));
			mMaximumFrequencyInSeconds = (int)TypeConverter.ConvertType(splits[7], typeof(int));
			mSpawnerLockedByCharacterID = (int)TypeConverter.ConvertType(splits[8], typeof(int));
			mSpawningFrom = splits[9];
		}

		/// <summary>
		/// Loads the design values only; the random wait time and the lock ID are not set from
		/// here.
		/// </summary>
		public override void SetInstanceValues(Dictionary<string, Node> Element)
		{
			if (Element != null)
			{
				mMaximumGoldStolen = Element.GetIntNodeSafe("INSTANCE_MAXIMUM_GOLD_STOLEN").intValue;
				mGoldPossesed = Element.GetIntNodeSafe("INSTANCE_GOLD_POSSESED").intValue;
				mNormalSkinChances = Element.GetIntNodeSafe("INSTANCE_NORMAL_SKIN_CHANCES").intValue;
				mTreeSkinChances = Element.GetIntNodeSafe("INSTANCE_TREE_SKIN_CHANCES").intValue;
				mCamelSkinChances = Element.GetIntNodeSafe("INSTANCE_CAMEL_SKIN_CHANCES").intValue;
				mMinimumFrequencyInSeconds = Element.GetIntNodeSafe("INSTANCE_MINIMUM_FREQUENCY_IN_SECONDS").intValue;
				mMaximumFrequencyInSeconds = Element.GetIntNodeSafe("INSTANCE_MAXIMUM_FREQUENCY_IN_SECONDS").intValue;
				mSpawningFrom = Element.GetStringNodeSafe("INSTANCE_SPAWNING_FROM").stringValue;
			}
		}

		public override string GetStringInstanceField(string FieldName)
		{
			switch (FieldName)
			{
				case "INSTANCE_SPAWNING_FROM":
					return mSpawningFrom;

				default:
					Debug.LogWarning("FieldName unrecongnized in GetStringInstanceField() [ThiefSpawnerFunctionnality]! FieldName: " + FieldName);
					break;
			}
			return string.Empty;
		}

		/// <summary>
		/// The lock ID and random wait time are not exposed by name; unknown names log a warning
		/// and return 0.
		/// </summary>
		public override int GetIntInstanceField(string FieldName)
		{
			switch (FieldName)
			{
				case "INSTANCE_MAXIMUM_GOLD_STOLEN":
					{
						return mMaximumGoldStolen;
					}
				case "INSTANCE_GOLD_POSSESED":
					{
						return mGoldPossesed;
					}
				case "INSTANCE_NORMAL_SKIN_CHANCES":
					{
						return mNormalSkinChances;
					}
				case "INSTANCE_TREE_SKIN_CHANCES":
					{
						return mTreeSkinChances;
					}
				case "INSTANCE_CAMEL_SKIN_CHANCES":
					{
						return mCamelSkinChances;
					}
				case "INSTANCE_MINIMUM_FREQUENCY_IN_SECONDS":
					{
						return mMinimumFrequencyInSeconds;
					}
				case "INSTANCE_MAXIMUM_FREQUENCY_IN_SECONDS":
					{
						return mMaximumFrequencyInSeconds;
					}
				default:
					Debug.LogWarning("FieldName unrecongnized in GetIntInstanceField() [ThiefSpawnerFunctionnality]! FieldName: " + FieldName);
					break;
			}
			return 0;
		}

		public override void SetStringInstanceField(string FieldName, string Value)
		{
			switch (FieldName)
			{
				case "INSTANCE_SPAWNING_FROM":
					{
						mSpawningFrom = Value;
						break;
					}
				default:
					Debug.LogWarning("FieldName unrecongnized in SetStringInstanceField() [ThiefSpawnerFunctionnality]! FieldName: " + FieldName);
					break;
			}
		}

		public override void SetIntInstanceField(string FieldName, int Value)
		{
			switch (FieldName)
			{
				case "INSTANCE_MAXIMUM_GOLD_STOLEN":
					{
						mMaximumGoldStolen = Value;
						break;
					}
				case "INSTANCE_GOLD_POSSESED":
					{
						mGoldPossesed = Value;
						break;
					}
				case "INSTANCE_NORMAL_SKIN_CHANCES":
					{
						mNormalSkinChances = Value;
						break;
					}
				case "INSTANCE_TREE_SKIN_CHANCES":
					{
						mTreeSkinChances = Value;
						break;
					}
				case "INSTANCE_CAMEL_SKIN_CHANCES":
					{
						mCamelSkinChances = Value;
						break;
					}
				case "INSTANCE_MINIMUM_FREQUENCY_IN_SECONDS":
					{
						mMinimumFrequencyInSeconds = Value;
						break;
					}
				case "INSTANCE_MAXIMUM_FREQUENCY_IN_SECONDS":
					{
						mMaximumFrequencyInSeconds = Value;
						break;
					}
				default:
					Debug.LogWarning("FieldName unrecongnized in SetIntInstanceField() [ThiefSpawnerFunctionnality]! FieldName: " + FieldName);
					break;
			}
		}

		/// <summary>
		/// Sets the first wait time on init, keeping any value already loaded.
		/// </summary>
		public override void InitFunctionnality()
		{
			SetInitialThiefWaitingTime();
		}
		
		/// <summary>
		/// The underwater hideout always gives the Croco skin; otherwise a roll from 0 to 100 is
		/// compared with cumulative chances. For example, with normal 60 and tree 30, rolls 0–60
		/// give Normal, 61–90 give Tree, and 91–100 give Camel.
		/// </summary>
		public ThiefBuildingInfo.ThiefSkin GetRandomSkin()
		{
			if (mOwner.mBuildingInfo.buildingTypeID == BuildingTypeID.Thief_Hideout_Underwater)
				return ThiefBuildingInfo.ThiefSkin.Croco;
			
			int randomNumber = UnityEngine.Random.Range(0, 101);
			if (randomNumber <= mNormalSkinChances)
			{
				return ThiefBuildingInfo.ThiefSkin.Normal;
			}
			else if (randomNumber <= mNormalSkinChances + mTreeSkinChances)
			{
				return ThiefBuildingInfo.ThiefSkin.Tree;
			}
			return ThiefBuildingInfo.ThiefSkin.Camel;
		}

		/// <summary>
		/// Always rolls a new wait; with int bounds the maximum is excluded, e.g. 30 and 60 give 30
		/// to 59.
		/// </summary>
		public float UpdateThiefWaitingTime()
		{
			mThiefRandomTimeInSeconds = UnityEngine.Random.Range(mMinimumFrequencyInSeconds, mMaximumFrequencyInSeconds);
			return mThiefRandomTimeInSeconds;
		}
		/// <summary>
		/// Rolls only when the stored wait is zero, so a value restored by Deserialize survives
		/// initialisation.
		/// </summary>
		public float SetInitialThiefWaitingTime()
		{			
			if (mThiefRandomTimeInSeconds == 0.0f)
			{
				mThiefRandomTimeInSeconds = UnityEngine.Random.Range(mMinimumFrequencyInSeconds, mMaximumFrequencyInSeconds);
			}
			return mThiefRandomTimeInSeconds;
		}

		/// <summary>
		/// Any type ID other than urn or monolith gets the underwater sprite.
		/// </summary>
		public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
		{
			Sprite result = null;
			
			if (Info.buildingTypeID == BuildingTypeID.Thief_Hideout_Urn)
			{
				result = SpriteSet.InstanciateAnimatedSprite("thief_hideout1", false);
			}
			else if (Info.buildingTypeID == BuildingTypeID.Thief_Hideout_Monolith)
			{
				result = SpriteSet.InstanciateAnimatedSprite("thief_hideout2", false);
			}
			else
			{
				result = SpriteSet.InstanciateAnimatedSprite("thief_hideout_underwater", false);
			}
			
			return result;
		}

		/// <summary>
		/// Candidates are the main building plus every bank not in its default destroy or
		/// construction state; the list is shuffled and its first entry's unique ID returned.
		/// </summary>
		public int FindTarget()
		{
			List<Building> allBuildings = new List<Building>();

			//main building
			allBuildings.Add(BuildingManager.GetMainBuilding());

			//all banks
			List<Building> banks = BuildingManager.Instance().GetBuildingsOfType("bank", true);

			foreach (Building bank in banks)
			{
				if (bank.CurrentState.BuildingStateID == Building.BuildingStateID.Destroy_Default || bank.CurrentState.BuildingStateID == Building.BuildingStateID.Construction_Default)
				{
					continue;
				}

				allBuildings.Add(bank);
			}

			Shuffle<Building>(ref allBuildings);

			return allBuildings[0].GetUniqueID();
		}

		/// <summary>
		/// Swaps each index with a random index drawn from the whole list.
		/// </summary>
		private static void Shuffle<T>(ref List<T> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				int AnotherIndex = UnityEngine.Random.Range(0, list.Count);
				
				T Temporary = list[i];
				list[i] = list[AnotherIndex];
				list[AnotherIndex] = Temporary;
			}
		}
		
		/// <summary>
		/// Each frame runs the base animation update, checks the cheat key when cheats are on, and
		/// forces the hideout sprite's Z to -710.
		/// </summary>
		public override void UpdateFunctionnality()
		{
			// Animation
			base.UpdateFunctionnality();
			
			// Cheatcode
			if (ConfigSwitcher.IsCheatEnabled)
			{
				if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
				{
					SpawnThiefCheat();
				}
			}

			mOwner.mCurrentSprite.SetZ(-710f);
			
		}

		/// <summary>
		/// Asks a randomly chosen hideout, not necessarily this one, to try to spawn a thief.
		/// </summary>
		public void SpawnThiefCheat()
		{
			List<Building> thiefHideouts = BuildingManager.Instance().GetThiefHideouts(true);
			if (thiefHideouts.Count > 0)
			{
				int random = UnityEngine.Random.Range(0, thiefHideouts.Count);
				Building.ThiefSpawnerFunctionnality functionality = null;
				
				if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(thiefHideouts[random].BuildingFunctionnality, out functionality))
				{
					functionality.TryToSpawnThief();
				}
			}
		}

		/// <summary>
		/// Returns false when this spawner is locked, the target ID is negative, or the lock cap
		/// would be exceeded; otherwise it dispatches one thief from this spawner to the target and
		/// returns true.
		/// </summary>
		public bool TryToSpawnThief()
		{
			if (this.mSpawnerLockedByCharacterID == -1)
			{
				int callerID = mOwner.mUniqueID;
				int targetID = FindTarget();
				if (targetID < 0)
				{
					return false;
				}

				List<Building> allSpawners = BuildingManager.Instance().GetThiefHideouts(true);

				int totalCount = allSpawners.Count;
				int lockedCount = 0;

				foreach (Building spawner in allSpawners)
				{
					Building.ThiefSpawnerFunctionnality localFunc = null;

					if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ThiefSpawnerFunctionnality>(spawner.BuildingFunctionnality, out localFunc))
					{
						if (localFunc.SpawnerLockedByCharacterID != -1)
						{
							lockedCount++;
						}
					}
				}

				// At most half the hideouts, rounded down but never fewer than one, may be locked.
				// With 5 hideouts the cap is 2, so with 2 already locked 2 + 1 > 2 refuses the
				// spawn; with a single hideout, one spawn is allowed while none is locked.
				int maxAllowedLockedSpawners = Mathf.Max(totalCount / 2, 1);

				if (lockedCount + 1 > maxAllowedLockedSpawners)
				{
					return false;
				}

				CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Thief, new ThiefCharacter.CharacterAction_Thief_Steal(), 1, callerID, targetID);

				return true;
			}
			return false;
		}
	}

	public abstract partial class TradingFunctionnality : BaseFunctionnality
	{
		[SimpleAttribute]
		protected bool mIsTradeAvailable = false;

		public bool IsTradeAvailable
		{
			get
			{
				return mIsTradeAvailable;
			}
			set
			{
				mIsTradeAvailable = value;
			}
		}

		protected AudioSource mTraderAudio;
		public AudioSource TraderAudio
		{
			get
			{
				return mTraderAudio;
			}
			set
			{
				mTraderAudio = value;
			}
		}

		protected Sprite mTraderSprite;
		public Sprite TraderSprite
		{
			get
			{
				return mTraderSprite;
			}
			set
			{
				mTraderSprite = value;
			}
		}

		public TradingFunctionnality(Building Owner) : base(Owner) { }

		/// <summary>
		/// Any old trader sprite is removed first, so repeated calls leave one sprite; placement is
		/// done by the SetTraderPosition override.
		/// </summary>
		public void InstanciateTradeSprite(float alpha = 1f)
		{
			CleanTrader();
			
			mTraderSprite = SpriteSet.InstanciateAnimatedSprite("shopkeeper");
			mTraderSprite.PlayAnimRandom("idle_bottom");
			
			//set the position
			SetTraderPosition();
			
			//set the trader's Y position in regards of the building, so he always hide behind it
			mTraderSprite.SetZ(-mOwner.mCurrentSprite.GetCenterPosition().y + mOwner.mCurrentSprite.ReferencePointOffset.y - 1.0f);
			
			mTraderSprite.hidden = false;
			// Colour is black with the given alpha, so alpha 0 creates the trader hidden in
			// effect.
			mTraderSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, alpha));
		}

		/// <summary>
		/// Empty by default, which leaves the trader at its spawn position unless a subclass places
		/// it.
		/// </summary>
		public virtual void SetTraderPosition() { }

		/// <summary>
		/// Removes only the trader sprite; the base cleanup is not called here.
		/// </summary>
		public override void CleanSprites()
		{
			CleanTrader();
		}

		public override void IsEnteringDemolishPhase()
		{
			StopTrade();
		}

		void CleanTrader()
		{
			if (mTraderSprite != null)
			{
				RemoveSprite(mTraderSprite);
				mTraderSprite = null;
			}
		}

		/// <summary>
		/// Needs an existing trader sprite from InstanciateTradeSprite; it plays the offer sound
		/// and the warning animation, and hands off to TradeAvailableAnimComplete when the
		/// animation completes.
		/// </summary>
		public void TradeAvailable()
		{
			AlphaTweenTrader();

			AudioManager.PlayOneShotSFX("069_market_new_offer");
			mTraderSprite.PlayAnim("warning_bottom", true);
			mTraderSprite.SetAnimCompleteDelegate(TradeAvailableAnimComplete);
		}

	}
	#endregion
}
