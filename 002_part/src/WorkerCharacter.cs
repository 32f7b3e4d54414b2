/*
 * Defines the worker unit: it binds its animations for the current mount, supplies one nested
 * action class per job, and handles what happens when a job ends. Each action class sets the
 * worker's wait at its destination: UpdateWaitingCharacter starts the building's side of the job
 * and plays an animation, UpdateActionDuration fills mActionDuration, and some classes fill
 * Payload in BeginDispatch. When the timed job finishes, TimedActionFinished routes the worker
 * back to the main building and spawns a collectible from the IncomePayload. It then returns one
 * builder to ResourceManager and switches to a delay state. The state they share is mDestination,
 * mActionDuration, Payload and the spruce type that CharacterManager reports globally.
 */
using System;
using UnityEngine;
using static RouteEngine;

/// <summary>
/// Worker unit; the nested action classes below cast their Character sender back to this type to
/// reach its destination, duration and payload fields.
/// </summary>
public class WorkerCharacter : Character
{
	/// <summary>
	/// Calls base.Start first so the base character is set up, then sets the spruce-up speed from
	/// the spruce type CharacterManager currently reports.
	/// </summary>
	public override void Start()
	{
		base.Start();

		SetCurrentSpruceUpSpeed(CharacterManager.Instance().GetCurrentSpruceType());
	}

    /// <summary>
    /// Clears the helper, then binds each AnimationAction to a clip name on a sprite, choosing the
    /// sprites by spruce type. Bindings after the switch are shared by every spruce type. A spruce
    /// type that matches no case gets only those shared bindings.
    /// </summary>
    protected override void InitAnimationHelper(SpruceType SpruceType, ref CharacterAnimationBindingHelper AnimationHelper)
    {
        AnimationHelper.ResetHelper();

        // The worker's own sprite is created hidden and is always used for the shared bindings at
        // the end, even when a mount is present.
        Sprite mainSprite = SpriteSet.InstanciateAnimatedSprite("worker");
        mainSprite.hidden = true;

        switch (SpruceType)
        {
            // No mount: every binding uses the worker sprite. The "build" clip is registered
            // together with a group, and Upgrade, Repair and Destroy are then added to that same
            // group.
            case SpruceType.SpruceType_None:
                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Run, "run", mainSprite, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Walk, "walk", mainSprite, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Idle, "idle", mainSprite, 8);

                AnimationHelper.AddAnimationAction(AnimationAction.Worker_DoActionOnEmbellish, "collecttree", mainSprite, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Hit, "hit", mainSprite, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Stunned, "stunned", mainSprite, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Construct, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy, "build", mainSprite, 1);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Upgrade, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Repair, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Destroy, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);
                break;
            // First mount set: idle, run and build go on the sprite named mountCamelWalk, while
            // walk, spit, hit and stunned go on mountCamelRun. The bindings follow these calls,
            // not the variable names.
            case SpruceType.SpruceType_FirstSet:
                Sprite mountCamelWalk = SpriteSet.InstanciateAnimatedSprite("camel1");
                Sprite mountCamelRun = SpriteSet.InstanciateAnimatedSprite("camel2");

                mountCamelWalk.hidden = true;
                mountCamelRun.hidden = true;

                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Idle, "idle", mountCamelWalk, 8);
                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Run, "run", mountCamelWalk, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Spit, "spit", mountCamelRun, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Walk, "walk", mountCamelRun, 15);

                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Hit, "hit", mountCamelRun, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Stunned, "stunned", mountCamelRun, 15);

                // Collecting from an embellishment keeps the worker sprite even while mounted.
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_DoActionOnEmbellish, "collecttree", mainSprite, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Construct, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy, "build", mountCamelWalk, 1);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Upgrade, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Repair, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Destroy, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);
                break;
            // Second mount set uses three sprites. Walk, hit and stunned share the third, build
            // uses the run sprite, and spit uses the idle sprite.
            case SpruceType.SpruceType_SecondSet:

                Sprite mountSecondSetIdle = SpriteSet.InstanciateAnimatedSprite("elephant1");
                Sprite mountSecondSetRun = SpriteSet.InstanciateAnimatedSprite("elephant2");
                Sprite mountSecondSetWalkAndHit = SpriteSet.InstanciateAnimatedSprite("elephant3");

                mountSecondSetIdle.hidden = true;
                mountSecondSetRun.hidden = true;
                mountSecondSetWalkAndHit.hidden = true;

                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Idle, "idle", mountSecondSetIdle, 8);
                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Run, "run", mountSecondSetRun, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Generic_Walk, "walk", mountSecondSetWalkAndHit, 15);

                AnimationHelper.AddAnimationAction(AnimationAction.Worker_DoActionOnEmbellish, "collecttree", mainSprite, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Hit, "hit", mountSecondSetWalkAndHit, 15);
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Stunned, "stunned", mountSecondSetWalkAndHit, 15);
                // The construct group is built the same way as in the other cases, so Upgrade,
                // Repair and Destroy follow whichever sprite "build" is bound to here.
                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Construct, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy, "build", mountSecondSetRun, 1);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Upgrade, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Repair, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);
                AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_Destroy, AnimationGroup.Worker_Construct_Upgrade_Repair_Destroy);

                AnimationHelper.AddAnimationAction(AnimationAction.Worker_Spit, "spit", mountSecondSetIdle, 15);
                break;
        }

        // Worker-only idle is bound to the worker sprite for every spruce type, separate from
        // Generic_Idle, which may be bound to a mount sprite.
        AnimationHelper.AddAnimationAction(AnimationAction.Worker_Idle_OnlyWorker, "idle", mainSprite, 8);
        // Digging at a quarry, repairing a bridge and removing a rock all join one group
        // registered with the "quarry" clip.
        AnimationHelper.AddAnimationAction(AnimationAction.Worker_DigQuarry, AnimationGroup.Worker_Quarry_RemoveRock_RepairBridge, "quarry", mainSprite, 15);
        AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_RepairBridge, AnimationGroup.Worker_Quarry_RemoveRock_RepairBridge);
        AnimationHelper.AddAnimationToGroup(AnimationAction.Worker_RemoveRock, AnimationGroup.Worker_Quarry_RemoveRock_RepairBridge);

        AnimationHelper.AddAnimationAction(AnimationAction.Worker_OpenTreasure, "treasure", mainSprite, 1);
        AnimationHelper.AddAnimationAction(AnimationAction.Generic_EndDance, "enddance", mainSprite, 8);
    }

    /// <summary>
    /// Identifies this unit as a worker for code that branches on CharacterType.
    /// </summary>
    public override CharacterType GetCharacterType() { return CharacterType.CharacterType_Worker; }

    #region CharacterActions
    /// <summary>
    /// Base for all worker actions. Every method casts sender with "as", so it expects a
    /// WorkerCharacter; any other sender gives null and the first member access throws.
    /// </summary>
    public abstract class WorkerActionType : ActionType
	{
		#region ActionType implementation

		/// <summary>
		/// The base end-of-path handling runs only when the origin differs from the destination, or
		/// when the origin is the main building. Example: a worker whose origin and destination are
		/// the same non-main location skips the base handling entirely.
		/// </summary>
		public override void EndOfPathReached (Character sender)
		{
			WorkerCharacter worker_char = sender as WorkerCharacter;

			// fix for worker that need continuous Charactering
			if (worker_char.mOriginLocation != worker_char.mDestinationLocation || worker_char.mOriginLocation == BuildingManager.GetMainBuildingLocation())
			{
				base.EndOfPathReached(sender);
			}
		}
		
		/// <summary>
		/// Default duration for worker actions: the build time of the destination's pending
		/// building info, scaled by CharacterManager's speedup factor.
		/// </summary>
		public override void UpdateActionDuration (Character sender)
		{
			WorkerCharacter worker = sender as WorkerCharacter;
			
			// Pending info is read, not current info, so the time is that of what is being placed
			// or built.
			worker.mActionDuration = worker.mDestination.GetPendingBuildingInfo().TimeToBuildInSeconds;
			// The four egg builds keep the raw time. Example: with TimeToBuildInSeconds 10 and a
			// factor of 0.5, a house build waits 5 seconds while an egg build waits 10.
			if(Type != (int)CharacterAction.Build_Fast_Egg && Type != (int)CharacterAction.Build_Food_Egg && Type != (int)CharacterAction.Build_Stone_Egg && Type != (int)CharacterAction.Build_Slow_Egg)
			{
				worker.mActionDuration *= CharacterManager.Instance().GetCharacterTypeSpeedup();
			}
		}
		
		#endregion
	}

    /// <summary>
    /// Demolishing a building. It overrides the default duration to use the current building info,
    /// and scales it for every case.
    /// </summary>
    public class CharacterAction_Demolish : WorkerActionType
	{
		#region ActionType implementation

		public override int Type {
			get {
                return (int)CharacterAction.Demolish;
			}
		}

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker_sender = sender as WorkerCharacter;

            // Only the character whose mCharacterID is 0 starts the building's demolish action and
            // is taken off BigBrother's suspect list; a character with any other ID only animates.
            if (worker_sender.mCharacterID == 0)
            {
                worker_sender.mDestination.StartAction(Building.BuildingAction.Demolish);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

            // always destroy something with top animation
            worker_sender.PlayAnim(AnimationAction.Worker_Destroy, CharacterDirection.Top, true);

            // Every UpdateWaitingCharacter in this file ends with this call, after the animation
            // has been chosen.
            AddAnimalIfNeeded(sender);
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;

            // Current info is used here because the building being demolished already exists; no
            // egg exemption applies.
            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
		
		#endregion
	}

	/// <summary>
	/// Eating at a building. Unlike most actions there is no mCharacterID check, so every worker
	/// that reaches this point starts the Eat action and leaves the suspect list.
	/// </summary>
	public class CharacterAction_EaterMode : WorkerActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.EaterMode;
			}
		}
		
		public override void UpdateWaitingCharacter (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			
			worker_sender.mDestination.StartAction(Building.BuildingAction.Eat);

            BigBrother.Instance().RemoveCharacterToSuspectList(sender);

            AddAnimalIfNeeded(sender);
		}
		
		public override void UpdateActionDuration (Character sender)
		{
            WorkerCharacter worker = sender as WorkerCharacter;

            // int.MaxValue makes the timed wait effectively endless, so this action does not
            // finish through its duration.
            worker.mActionDuration = int.MaxValue;
		}
		
		#endregion
	}
	
	/// <summary>
	/// Shared waiting step for all build actions. The concrete subclasses only supply Type, and
	/// that value alone picks the animation here and, in WorkerActionType, decides whether the
	/// speedup applies.
	/// </summary>
	public abstract class WorkerBuildActionType : WorkerActionType
	{
        protected WorkerBuildActionType()
            : base() { }

		public override void UpdateWaitingCharacter(Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			
			// As with demolish, only the character with mCharacterID 0 starts the building's Build
			// action and leaves the suspect list.
			if(worker_sender.mCharacterID == 0)
			{
                worker_sender.mDestination.StartAction(Building.BuildingAction.Build);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

            // Egg builds play the placement sound on each call of this method, then the egg
            // placement animation facing Top.
            if (Type == (int)CharacterAction.Build_Fast_Egg ||
                Type == (int)CharacterAction.Build_Food_Egg ||
                Type == (int)CharacterAction.Build_Stone_Egg ||
                Type == (int)CharacterAction.Build_Slow_Egg )
            {
                AudioManager.PlayOneShotSFX("041_egg_place");
                worker_sender.PlayAnim(AnimationAction.Worker_PlaceEgg, CharacterDirection.Top, true);
            }
            else
            if(Type == (int)CharacterAction.Build_Embellish01 ||
                Type == (int)CharacterAction.Build_Embellish02 ||
                Type == (int)CharacterAction.Build_Embellish03 ||
                Type == (int)CharacterAction.Build_Embellish04 ||
                Type == (int)CharacterAction.Build_Embellish05 ||
                Type == (int)CharacterAction.Build_Embellish06)
            {
                worker_sender.PlayAnim(AnimationAction.Worker_OpenTreasure, CharacterDirection.Top, true);
            }
            else
            {
                // always build something with back animation
                worker_sender.PlayAnim(AnimationAction.Worker_Construct, CharacterDirection.Top, true);
            }
            // Runs for every build type, after whichever animation was picked.
            AddAnimalIfNeeded(sender);
		}
	}
	
	
	/// <summary>
	/// Each class from here through Build_Embellish06 only returns its CharacterAction value. The
	/// waiting behaviour and duration come from WorkerBuildActionType and WorkerActionType.
	/// </summary>
	public class CharacterAction_Build_Home_1 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Home_1;
			}
		}
		
		#endregion
	}
	
	public class CharacterAction_Build_Home_2 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Home_2;
			}
		}
		
		#endregion
	}
	
	public class CharacterAction_Build_Home_3 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Home_3;
			}
		}
		
		#endregion
	}
	
	public class CharacterAction_Build_Home_4 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Home_4;
			}
		}
		
		#endregion
	}

    /// <summary>
    /// The four egg types are the ones matched by the speedup exemption in WorkerActionType and by
    /// the egg branch in WorkerBuildActionType.
    /// </summary>
    public class CharacterAction_Build_Food_Egg : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)CharacterAction.Build_Food_Egg;
            }
        }
    }

    public class CharacterAction_Build_Stone_Egg : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)CharacterAction.Build_Stone_Egg;
            }
        }
    }

    public class CharacterAction_Build_Slow_Egg : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)CharacterAction.Build_Slow_Egg;
            }
        }
    }

    public class CharacterAction_Build_Fast_Egg : WorkerBuildActionType
    {
        public override int Type
        {
            get
            {
                return (int)CharacterAction.Build_Fast_Egg;
            }
        }
    }
	
	public class CharacterAction_Build_MainBuilding : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_MainBuilding;
			}
		}
		
		#endregion
	}
	
	public class CharacterAction_Build_Quarry : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Quarry;
			}
		}
		
		#endregion
	}
	
	public class CharacterAction_Build_Market : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Market;
			}
		}
		
		#endregion
	}
	
	public class CharacterAction_Build_Pyramid : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Pyramid;
			}
		}
		
		#endregion
	}
	
	public class CharacterAction_Build_Bank : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Bank;
			}
		}
		
		#endregion
	}

	/// <summary>
	/// Embellishment types 01 to 06 are matched by the treasure-animation branch of
	/// WorkerBuildActionType.
	/// </summary>
	public class CharacterAction_Build_Embellish01 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Embellish01;
            }
        }
		
		#endregion
	}

	public class CharacterAction_Build_Embellish02 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Embellish02;
            }
        }
		
		#endregion
	}

	public class CharacterAction_Build_Embellish03 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Embellish03;
			}
		}
		
		#endregion
	}
	
	public class CharacterAction_Build_Embellish04 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Embellish04;
			}
		}
		
		#endregion
	}

	public class CharacterAction_Build_Embellish05 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Embellish05;
            }
        }
		
		#endregion
	}

	public class CharacterAction_Build_Embellish06 : WorkerBuildActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Build_Embellish06;
			}
		}
		
		#endregion
	}


	/// <summary>
	/// Removing a rock. The worker faces the rock, the job yields stone through its payload, and
	/// the duration comes from the current building info, scaled.
	/// </summary>
	public class CharacterAction_Demolish_Rock : WorkerActionType
	{
		#region ActionType implementation
		public override int Type {
			get {
                return (int)CharacterAction.Demolish_Rock;
			}
		}
		
		/// <summary>
		/// Per-direction sprite offset. Top and Bottom are exact negations of each other, as are
		/// Left and Right. Any other direction gets no offset.
		/// </summary>
		public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
		{
			switch (dirAnim) 
			{
			case CharacterDirection.Bottom:
				return new Vector2(20f ,-32f);
			case CharacterDirection.Right:
				return new Vector2(-51f ,-10f);
			case CharacterDirection.Left:
				return new Vector2(51f ,10f);
			case CharacterDirection.Top:
				return new Vector2(-20f ,32f);
			}
			return Vector2.zero;
		}  
		
		
		/// <summary>
		/// Only a worker that carries stuff gives its builder back, and it also sends the
		/// CharacterActionDone trigger. A worker without cargo frees nothing here.
		/// </summary>
		public override void FreeCharacter(Character sender)
		{
			WorkerCharacter cstm_sender = sender as WorkerCharacter;
			if (cstm_sender.CarriesStuff)
			{
				ResourceManager.Instance().FreeBuilders(1);
				ScenarioManager.SendTrigger (new ScenarioManager.ScenarioTrigger.CharacterActionDone(sender));
			}
		}

        public override void UpdateWaitingCharacter(Character sender)
        {
            WorkerCharacter worker_sender = sender as WorkerCharacter;

            Vector2 offset;
            // Direction is taken from the worker's position with mOffset removed toward the grid
            // cell centre of the destination. TimedActionFinished uses the same base position.
            Vector2 destinationPosition = Grid.Instance().GetScreenCenterPosition(worker_sender.mDestination.GridPosX, worker_sender.mDestination.GridPosY);
            CharacterDirection dirAnim = GetDirection(worker_sender.CenterPosition - worker_sender.mOffset, destinationPosition, out offset);

            // Unlike demolish, the animation is chosen from the computed direction and plays
            // before the ID check.
            worker_sender.PlayAnim(AnimationAction.Worker_RemoveRock, dirAnim, true);

            if (worker_sender.mCharacterID == 0)
            {
                worker_sender.mDestination.StartAction(Building.BuildingAction.Demolish);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

            AddAnimalIfNeeded(sender);
        }

        /// <summary>
        /// The payload's second value is the rock's CollectedStone, and its first value is 0.
        /// TimedActionFinished later turns this payload into a collectible.
        /// </summary>
        public override void BeginDispatch(Character sender)
        {
            WorkerCharacter cstm_sender = sender as WorkerCharacter;
            cstm_sender.Payload = new IncomePayload(0, cstm_sender.mDestination.GetBuildingInfo().CollectedStone);
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;

            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
		
		#endregion
	}
	
	/// <summary>
	/// Upgrading a building. Only the character with mCharacterID 0 starts the Upgrade action. The
	/// duration is the inherited default: pending build time, scaled.
	/// </summary>
	public class CharacterAction_Upgrade : WorkerActionType
	{
		#region ActionType implementation
		public override int Type 
		{
			get 
			{
				return (int)CharacterAction.Upgrade;
			}
		}
		
		public override void UpdateWaitingCharacter(Character sender)
		{
			WorkerCharacter cstm_sender = sender as WorkerCharacter;
			if (cstm_sender.mCharacterID == 0)
			{
                cstm_sender.mDestination.StartAction(Building.BuildingAction.Upgrade);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

            // always upgrade with back animation
            cstm_sender.PlayAnim(AnimationAction.Worker_Upgrade, CharacterDirection.Top, true);

            AddAnimalIfNeeded(sender);
        }

        #endregion
	}
	
	/// <summary>
	/// Working on an embellishment. The duration depends on which state the destination left to get
	/// where it is.
	/// </summary>
	public class CharacterAction_DoActionOnEmbellish : WorkerActionType
	{
		#region ActionType implementation
		public override int Type 
		{
			get 
			{
				return (int)CharacterAction.DoActionOnEmbellish;
			}
		}
		
		public override void UpdateWaitingCharacter(Character sender)
		{
			WorkerCharacter cstm_sender = sender as WorkerCharacter;
			if (cstm_sender.mCharacterID == 0)
			{
				cstm_sender.mDestination.StartAction(Building.BuildingAction.DoActionOnEmbellish);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

            cstm_sender.PlayAnim(AnimationAction.Worker_DoActionOnEmbellish, CharacterDirection.Top, true);
            AddAnimalIfNeeded(sender);
        }

        /// <summary>
        /// Two cases: repairing an embellishment that needs care takes its repair cost in seconds
        /// times the speedup, and any other visit takes the plain collect time with no speedup.
        /// </summary>
        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;

            // The check reads the state the destination transitioned from, not its current state.
            if (worker.mDestination.CurrentState.TransitionData.myTransitionFrom == Building.BuildingStateID.Wait_EmbellishCivillizationNeedsCare)
            {
                // The "as" cast expects the building info to be CivilizationEmbellishInfo whenever
                // this branch is taken; any other type gives null and the next line throws.
                CivilizationEmbellishInfo civiInfo = worker.mDestination.GetBuildingInfo() as CivilizationEmbellishInfo;
                worker.mActionDuration = civiInfo.MalfunctionnalFullRepairCostInSecond * CharacterManager.Instance().GetCharacterTypeSpeedup();
            }
            else
            {
                worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToCollectInSeconds;
            }
        }
		
		#endregion
	}
	
	
	/// <summary>
	/// Quarry trades. Each level sets its own stone payload and duration from QuarryBuildingInfo,
	/// and these override the default duration, so no speedup is applied.
	/// </summary>
	public abstract class WorkerTradeActionType : WorkerActionType
	{
		#region ActionType implementation
		
		/// <summary>
		/// Unlike rock removal, only the builder is freed; no scenario trigger is sent.
		/// </summary>
		public override void FreeCharacter (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			if(worker_sender.CarriesStuff)
			{
				ResourceManager.Instance().FreeBuilders(1);
			}
		}
		
		/// <summary>
		/// There is no mCharacterID check, so every trading worker starts Dig and leaves the
		/// suspect list on each call.
		/// </summary>
		public override void UpdateWaitingCharacter (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			
			worker_sender.PlayAnim (AnimationAction.Worker_DigQuarry, CharacterDirection.Top, true);
			worker_sender.mDestination.StartAction(Building.BuildingAction.Dig);
            BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            AddAnimalIfNeeded(sender);
		}
		#endregion
	}
	
	/// <summary>
	/// Level 1 trade: stone amount and time come from the Trade_1 fields that match the current
	/// spruce type.
	/// </summary>
	public class CharacterAction_WorkerTrade_Level1 : WorkerTradeActionType 
	{
		#region ActionType implementation
		public override int Type 
		{
			get 
			{
                return (int)CharacterAction.WorkerTrade_Level1;
			}
		}
		
		public override void BeginDispatch (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;

            // The switch has no default, so a spruce type outside these three leaves Payload as it
            // was.
            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case SpruceType.SpruceType_None:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_1_Stone);
                    break;
                case SpruceType.SpruceType_FirstSet:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_1_FirstSet_Stone);
                    break;
                case SpruceType.SpruceType_SecondSet:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_1_SecondSet_Stone);
                    break;
            }
        }
		
		public override void UpdateActionDuration (Character sender)
		{
			WorkerCharacter worker = sender as WorkerCharacter;

            // Likewise, an unmatched spruce type leaves mActionDuration unchanged. For a matched
            // type the time is taken as is, with no speedup.
            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case SpruceType.SpruceType_None:                    
				    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_1_TimeInSecond;
                    break;
                case SpruceType.SpruceType_FirstSet:
                    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_1_FirstSet_TimeInSecond;
                    break;
                case SpruceType.SpruceType_SecondSet:
                    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_1_SecondSet_TimeInSecond;
                    break;
            }            
		}
		
		#endregion
	}
	
	/// <summary>
	/// Level 2 trade: same structure as level 1, reading the Trade_2 fields.
	/// </summary>
	public class CharacterAction_WorkerTrade_Level2 : WorkerTradeActionType 
	{
		#region ActionType implementation
		public override int Type 
		{
			get 
			{
                return (int)CharacterAction.WorkerTrade_Level2;
			}
		}
		
		public override void BeginDispatch (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;

            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case SpruceType.SpruceType_None:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_2_Stone);
                    break;
                case SpruceType.SpruceType_FirstSet:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_2_FirstSet_Stone);
                    break;
                case SpruceType.SpruceType_SecondSet:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_2_SecondSet_Stone);
                    break;
            }
        }
		
		public override void UpdateActionDuration (Character sender)
		{
			WorkerCharacter worker = sender as WorkerCharacter;

            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case SpruceType.SpruceType_None:
                    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_2_TimeInSecond;
                    break;
                case SpruceType.SpruceType_FirstSet:
                    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_2_FirstSet_TimeInSecond;
                    break;
                case SpruceType.SpruceType_SecondSet:
                    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_2_SecondSet_TimeInSecond;
                    break;
            }                        
		}
		
		#endregion
	}

	/// <summary>
	/// Level 3 trade: same structure as level 1, reading the Trade_3 fields.
	/// </summary>
	public class CharacterAction_WorkerTrade_Level3 : WorkerTradeActionType 
	{
		#region ActionType implementation
		public override int Type 
		{
			get 
			{
                return (int)CharacterAction.WorkerTrade_Level3;
			}
		}
		
		public override void BeginDispatch (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;

            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case SpruceType.SpruceType_None:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_3_Stone);
                    break;
                case SpruceType.SpruceType_FirstSet:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_3_FirstSet_Stone);
                    break;
                case SpruceType.SpruceType_SecondSet:
                    worker_sender.Payload = new IncomePayload(0, (worker_sender.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_3_SecondSet_Stone);
                    break;
            }
        }
		
		public override void UpdateActionDuration (Character sender)
		{
			WorkerCharacter worker = sender as WorkerCharacter;


            switch (CharacterManager.Instance().GetCurrentSpruceType())
            {
                case SpruceType.SpruceType_None:
                    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_3_TimeInSecond;
                    break;
                case SpruceType.SpruceType_FirstSet:
                    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_3_FirstSet_TimeInSecond;
                    break;
                case SpruceType.SpruceType_SecondSet:
                    worker.mActionDuration = (worker.mDestination.GetBuildingInfo() as QuarryBuildingInfo).Trade_3_SecondSet_TimeInSecond;
                    break;
            }                       
		}
		
		#endregion
	}


	/// <summary>
	/// This class reports Dig_Beartrap as its type. It starts the building's Upgrade action and
	/// plays the treasure-opening animation.
	/// </summary>
	public class CharacterAction_Dig_Bearplant : WorkerActionType
	{
		#region ActionType implementation
		
        public override int Type
        {
            get
            {
                return (int)CharacterAction.Dig_Beartrap;
            }
        }
					
		public override void UpdateWaitingCharacter (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			
			if(worker_sender.mCharacterID == 0)
			{
                worker_sender.mDestination.StartAction(Building.BuildingAction.Upgrade);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

            // always open something with back animation
            worker_sender.PlayAnim(AnimationAction.Worker_OpenTreasure, CharacterDirection.Top, true);

            AddAnimalIfNeeded(sender);
        }

        /// <summary>
        /// The duration uses the current building info's build time times the speedup; the same
        /// formula is used for treasure digging and object collection.
        /// </summary>
        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;

            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
		
		#endregion
	}
	
	/// <summary>
	/// Treasure digging: the same steps as the Dig_Beartrap class, with its own Type value.
	/// </summary>
	public class CharacterAction_Dig_Treasure : WorkerActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Dig_Treasure;
			}
		}
		
		public override void UpdateWaitingCharacter (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			
			if(worker_sender.mCharacterID == 0)
			{
                worker_sender.mDestination.StartAction(Building.BuildingAction.Upgrade);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

            // always open something with back animation
            worker_sender.PlayAnim(AnimationAction.Worker_OpenTreasure, CharacterDirection.Top, true);

            AddAnimalIfNeeded(sender);
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;

            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
		
		#endregion
	}
	
	/// <summary>
	/// Collecting an object from a building: the same steps as the two dig actions, with its own
	/// Type value.
	/// </summary>
	public class CharacterAction_Collect_Object_Building : WorkerActionType
	{
		#region ActionType implementation
		public override int Type {
			get {
                return (int)CharacterAction.Collect_Object_building;
			}
		}

		public override void UpdateWaitingCharacter (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			
			if(worker_sender.mCharacterID == 0)
			{
                worker_sender.mDestination.StartAction(Building.BuildingAction.Upgrade);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

            // always open something with back animation
            worker_sender.PlayAnim(AnimationAction.Worker_OpenTreasure, CharacterDirection.Top, true);

            AddAnimalIfNeeded(sender);
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;

            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
		
		#endregion
	}

	/// <summary>
	/// Bridge repair. It uses the Upgrade building action and a direction-dependent repair
	/// animation. The duration comes from the pending building info.
	/// </summary>
	public class CharacterAction_Repair_Bridge : WorkerActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Repair_Bridge;
			}
		}

		/// <summary>
		/// Top and Bottom map to no offset. A direction outside the four listed logs an error and
		/// also returns zero.
		/// </summary>
		public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
		{
						switch (dirAnim) 
			{
			case CharacterDirection.Right:
				return new Vector2(-41f ,-11f);
			case CharacterDirection.Left:
				return new Vector2(44f ,4f);
			case CharacterDirection.Top:
				return new Vector2(0f ,0f);
			case CharacterDirection.Bottom:
				return new Vector2(0f ,0f);
            default:
                Debug.LogError("DIRECTION NOT REDEFINED : " + dirAnim);
                return Vector2.zero;
			}
		}  

		public override void UpdateWaitingCharacter (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			
			if(worker_sender.mCharacterID == 0)
			{
                worker_sender.mDestination.StartAction(Building.BuildingAction.Upgrade);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }
			
            Vector2 offset;
            Vector2 destinationPosition = Grid.Instance().GetScreenCenterPosition(worker_sender.mDestination.GridPosX, worker_sender.mDestination.GridPosY);
            // Facing is computed the same way as for rock removal, so the animation points toward
            // the bridge cell.
            CharacterDirection dirAnim = GetDirection(worker_sender.CenterPosition - worker_sender.mOffset, destinationPosition, out offset);
			worker_sender.PlayAnim(AnimationAction.Worker_RepairBridge,dirAnim, true);

            AddAnimalIfNeeded(sender);
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;

            worker.mActionDuration = worker.mDestination.GetPendingBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }
		#endregion
	}
	

	/// <summary>
	/// Removing a crocodile. It starts the Demolish building action and plays the spit animation
	/// toward the obstacle. A matching crocodile animation is played on the obstacle itself.
	/// </summary>
	public class CharacterAction_Remove_Crocodile : WorkerActionType
	{
		#region ActionType implementation
		
		public override int Type {
			get {
                return (int)CharacterAction.Remove_Crocodile;
			}
		}
		
		/// <summary>
		/// As with rocks, Top and Bottom offsets are exact negations; other directions get no
		/// offset.
		/// </summary>
		public override Vector2 GetPositionOffset(CharacterDirection dirAnim)
		{
			switch (dirAnim) 
			{
			case CharacterDirection.Bottom:
				return new Vector2(32f ,-52f);
			case CharacterDirection.Right:
				return new Vector2(-45f ,0f);
			case CharacterDirection.Left:
				return new Vector2(55f ,10f);
			case CharacterDirection.Top:
				return new Vector2(-32f ,52f);
			}
			return Vector2.zero;
		}  
		
		public override void UpdateWaitingCharacter (Character sender)
		{
			WorkerCharacter worker_sender = sender as WorkerCharacter;
			
			if(worker_sender.mCharacterID == 0)
			{
                worker_sender.mDestination.StartAction(Building.BuildingAction.Demolish);

                BigBrother.Instance().RemoveCharacterToSuspectList(sender);
            }

			Vector2 offset = Vector2.zero;
            Vector2 destinationPosition = Grid.Instance().GetScreenCenterPosition(worker_sender.mDestination.GridPosX, worker_sender.mDestination.GridPosY);
            CharacterDirection dirAnim = GetDirection(worker_sender.CenterPosition - worker_sender.mOffset, destinationPosition, out offset);
			worker_sender.PlayAnim(AnimationAction.Worker_Spit,dirAnim, true);

            // The crocodile animation plays only when the destination has an
            // ObstacleFunctionnality. Otherwise the worker still spits and continues normally.
            Building.ObstacleFunctionnality obsFunc = null;
            if (Building.BaseFunctionnality.GetThisFunctionnality<Building.ObstacleFunctionnality>(worker_sender.mDestination.BuildingFunctionnality, out obsFunc))
            {
                // The same direction the worker uses is passed on, so both animations are keyed to
                // one facing.
                obsFunc.PlayCrocoAnim(dirAnim);
            }

            AddAnimalIfNeeded(sender);
        }

        public override void UpdateActionDuration(Character sender)
        {
            WorkerCharacter worker = sender as WorkerCharacter;

            worker.mActionDuration = worker.mDestination.GetBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }		
		#endregion
	}
	
	#endregion
	/// <summary>
	/// Returns a new sprite for the current mount, using the same first sprite names as
	/// InitAnimationHelper; returns null when there is no mount or for any other spruce type.
	/// </summary>
	protected override Sprite GetMountsprite()
	{
        switch (CharacterManager.Instance().GetCurrentSpruceType())
        {
            case SpruceType.SpruceType_None:
                break;
            case SpruceType.SpruceType_FirstSet:
                return SpriteSet.InstanciateAnimatedSprite("camel1");
            case SpruceType.SpruceType_SecondSet:
                return SpriteSet.InstanciateAnimatedSprite("elephant1");
            default:                
                break;
        }             
        return null;
	}

	
	/// <summary>
	/// The end dance picks a random variant, always facing Bottom.
	/// </summary>
	protected override void UpdateDance()
	{ 
        PlayAnimRandom(AnimationAction.Generic_EndDance, CharacterDirection.Bottom);
	}

    /// <summary>
    /// Called when the timed job ends. It routes back to the main building, using the current
    /// position as the first path node because the worker may have been offset. It then spawns loot
    /// and releases the builder. mPath must have at least one node for the first-node overwrite.
    /// </summary>
    protected override void TimedActionFinished()
	{
		//  reset path so worker goes back to main building
		mPath = CalculatePathToDestination (mDestinationLocation, GetMainBuildingLocation());
		// take CURRENT position
		mPath[0] = new Location("CurrentPos", CenterPosition - mOffset);
		
		// The trigger is sent after the path is set, so listeners see the worker already routed
		// home.
		ScenarioManager.SendTrigger( new ScenarioManager.ScenarioTrigger.CharacterActionDone(this) );

        IncomePayload cstmpayload = Payload as IncomePayload;
		// Only an IncomePayload produces a collectible. It is placed near the destination centre
		// at offset (-30, 50), or at (-10, 40) when the destination is an obstacle.
		if(cstmpayload != null)
		{
			Vector2 offset = new Vector2(-30f, 50f);
			
			if (mDestination.GetBuildingInfo().IsObstacle)
			{
				offset = new Vector2(-10f, 40f);
			}
			CreateCollectibleItem(cstmpayload, mDestination.GetCenterPositionWithOffset2(), offset);
		}
		
		// Destroy is called on Payload whatever its type, so Payload is expected to be set by this
		// point; it is then cleared so the next job starts empty.
		Payload.Destroy();
		Payload = null;

        // Only quarry trades are reported to the metrics.
        if (Action is WorkerTradeActionType)
        {
            InGameMetrics.Instance().EventOnQuarryDeal(Action);
        }

		// One builder is returned for every finished job.
		ResourceManager.Instance().FreeBuilders(1);
		
		// The worker then enters its delay state before doing anything else.
		State = new CharacterDelayAction(this);
	}
	
	/// <summary>
	/// Releasing the worker is left to the current action: the rock and trade actions free a
	/// builder only when CarriesStuff is true.
	/// </summary>
	protected override void FreeCharacter ()
	{
		Action.FreeCharacter (this);
	}
	


	/// <summary>
	/// Run is the default movement. Walk is used only when the worker is carrying cargo and its
	/// state is CharacterStateRunning_Backhome.
	/// </summary>
	protected override AnimationAction GetMovementAnimationAction()
	{
		// if we are a worker carrying stuff, and coming back, we walk
		if (CarriesStuff && State is CharacterStateRunning_Backhome)
		{
			return AnimationAction.Generic_Walk;
		}

		return AnimationAction.Generic_Run;
	}

    /// <summary>
    /// Lists the actions that report needing an idle animal. The listed actions return true, while
    /// the other builds, Demolish, Upgrade, EaterMode and Remove_Crocodile return false.
    /// </summary>
    public override bool IsStateNeedIdleAnimal(Character.ActionType.CharacterAction CharacterAction)
    {
        switch (CharacterAction)
        {
            case Character.ActionType.CharacterAction.Build_Food_Egg:
            case Character.ActionType.CharacterAction.Build_Stone_Egg:
            case Character.ActionType.CharacterAction.Build_Fast_Egg:
            case Character.ActionType.CharacterAction.Build_Slow_Egg:
            case Character.ActionType.CharacterAction.Demolish_Rock:
            case Character.ActionType.CharacterAction.DoActionOnEmbellish:
            case Character.ActionType.CharacterAction.WorkerTrade_Level1:
            case Character.ActionType.CharacterAction.WorkerTrade_Level2:
            case Character.ActionType.CharacterAction.WorkerTrade_Level3:
            case Character.ActionType.CharacterAction.Dig_Beartrap:
            case Character.ActionType.CharacterAction.Dig_Treasure:
            case Character.ActionType.CharacterAction.Collect_Object_building:
            case Character.ActionType.CharacterAction.Repair_Bridge:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Cancelling frees one builder, unless the worker is currently in the stun state.
    /// </summary>
    protected override void CancelActionSpecific()
    {
        if (!(State is CharacterStunAction))
        {
            ResourceManager.Instance().FreeBuilders(1);
        }
    }

    /// <summary>
    /// Overridden as empty, so whatever the base skin update does never runs for workers.
    /// </summary>
    protected override void UpdateCharacterSkin()
    {
        return;
    }
}
