/*
 * Base class for the behaviour a Building carries beside its state machine. It holds the owning
 * building and supplies default, mostly empty, virtual hooks for saving, loading, named field
 * access, lifecycle events, and sprite and route queries. Subclasses override only what they need.
 * GetThisFunctionnality lets callers test whether a building's functionality is of a given
 * subclass and get it back typed.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Building : MonoBehaviour
{
	public class BaseFunctionnality
	{
		#region Functionnality static helper
		public static bool GetThisFunctionnality<T>(BaseFunctionnality FunctionnalityToTest, out T FunctionnalityClass) where T : BaseFunctionnality
		{
			// Returns true with the cast object when the instance is T or derives from it;
			// otherwise it sets the out value to null and returns false, which WaitWorkerState
			// relies on for mEmbellishFunc.
			if(FunctionnalityToTest is T)
			{
				FunctionnalityClass = (T)FunctionnalityToTest;
				return true;
			}
			
			FunctionnalityClass = null;
			return false;
		}
		#endregion

		protected Building mOwner;

		public BaseFunctionnality(Building Owner)
		{
			mOwner = Owner;
		}

		#region Functionnality virtual function
		public virtual string Serialize()
		{
			// Subclasses with no saved data serialize to the literal "empty".
			return "empty";
		}

		public virtual void Deserialize (string s)
		{
		}
		
		public virtual int GetIntInstanceField(string FieldName)
		{
			// The named field getters and setters here only log a warning; the getters return 0,
			// 0f or an empty string, so a subclass must override them to expose real fields.
			Debug.LogWarning("No override for this function [GetInstanceField] in child called! FieldName : "+FieldName);
			return 0;
		}
		
		public virtual void SetIntInstanceField(string FieldName, int Value)
		{
			Debug.LogWarning("No override for this function [SetInstanceField] in child called! FieldName : "+FieldName);
		}
		
		public virtual float GetFloatInstanceField(string FieldName)
		{
			Debug.LogWarning("No override for this function [GetInstanceField] in child called! FieldName : "+FieldName);
			return 0f;
		}
		
		public virtual void SetFloatInstanceField(string FieldName, float Value)
		{
			Debug.LogWarning("No override for this function [SetInstanceField] in child called! FieldName : "+FieldName);
		}
		
		public virtual string GetStringInstanceField(string FieldName)
		{
			Debug.LogWarning("No override for this function [GetInstanceField] in child called! FieldName : "+FieldName);
			return string.Empty;
		}
		
		public virtual void SetStringInstanceField(string FieldName, string Value)
		{
			Debug.LogWarning("No override for this function [SetInstanceField] in child called! FieldName : "+FieldName);
		}
		
		public virtual void SetInstanceValues(Dictionary<string, Node> Element)
		{
		}
		
		public virtual void InitFunctionnality()
		{}
		
		public virtual void IsEnteringDemolishPhase()
		{}
		
		public virtual void UpdateFunctionnality()
		{
		}
		
		public virtual void OnScenarioCommand(ScenarioManager.ScenarioCommand command)
		{}
		
		public virtual void TransitionCompleted()
		{}
		
		public virtual void CleanSprites()
		{
			
		}
		
		public virtual RouteEngine.Location GetAvailableLocation()
		{
			// The main building takes the closest node below its offset center; any other building
			// takes the closest available node from its own position toward the main building's
			// location.
			if(mOwner.mBuildingInfo.buildingTypeID == BuildingTypeID.MainBuilding)
				return RouteEngine.FindClosestNode(mOwner.GetCenterPositionWithOffset2(), RouteEngine.Direction.Bottom);
			
			return RouteEngine.FindClosestAvailableNode(mOwner.mLocation.Position, BuildingManager.GetMainBuildingLocation(), 1f);
		}
		
		public virtual Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
		{
			// Main buildings use a fixed sprite; every other type uses the sprite named by its
			// buildingType.
			if(Info.buildingTypeID == BuildingTypeID.MainBuilding)
				return SpriteSet.InstanciateSprite("mainbuilding_state1", true);
			
			return SpriteSet.InstanciateSprite(Info.buildingType, true);
		}
		#endregion
	}
}
