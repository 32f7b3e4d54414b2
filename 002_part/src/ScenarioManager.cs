/*
 * Loads a per-level tutorial scenario from a text asset, parses each non-empty line into a
 * ScenarioEvent, and plays the events one at a time from a static queue. Update is meant to be
 * called every frame: it shows the head event once its entry trigger passes, then advances on a
 * sequence, an elapsed wait or a polled egg state, while SendTrigger advances on game triggers
 * that match the head event's exit trigger. Registered begin, command, unlock and end callbacks
 * let other code react to each event. A small text state (remaining count, activation flag,
 * open-section length) is saved and used to trim the queue when a level is resumed.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Static-only facade; the private constructor blocks instances, and all scenario state lives in
/// static fields shared across levels until ResetScenario or Load clears it.
/// </summary>
public class ScenarioManager
{
	/// <summary>
	/// Black letterbox bars created by TriggerLetterBox and animated by UpdateLetterBox; they stay
	/// null when no letterbox is showing.
	/// </summary>
	private static GameObject letterBoxPanelTop = null;
	private static GameObject letterBoxPanelBottom = null;

	public delegate void ScenarioEventDelegate( ScenarioEvent message );
	public delegate void ScenarioCommandDelegate( ScenarioCommand command );
	public delegate void ScenarioUnlockDelegate( ScenarioUnlocked unlock );

	private ScenarioManager() { }

	/// <summary>
	/// True from ActivateScenario until Update drains the queue; when it is false, both Update and
	/// SendTrigger return at once.
	/// </summary>
	public static bool ScenarioActivated { get; private set; }
	/// <summary>
	/// Set by SkipScenario and cleared again by Load.
	/// </summary>
	public static bool IsSkipping { get { return isSkipping; } }
	/// <summary>
	/// False while a scenario runs; set back to true by the "resumable" command or when the queue
	/// empties.
	/// </summary>
	public static bool IsResumableState { get { return isResumableState; } }

	/// <summary>
	/// Describes a condition that starts (TriggerIn) or ends (TriggerOut) an event. Game code sends
	/// concrete instances through SendTrigger, and the scenario's instance matches them through
	/// Validate or polls the world through IsSatisfied.
	/// </summary>
	public abstract class ScenarioTrigger
	{
		protected ScenarioTrigger() { }
		/// <summary>
		/// Shared instances, not copies: every event parsed without a "trigin" or "trigout" points
		/// at these two objects. That works because matching compares types and fields, not object
		/// identity.
		/// </summary>
		public static readonly ScenarioTrigger DefaultIn = new Sequence();
		public static readonly ScenarioTrigger Default = new NextButtonClicked();

		public class Sequence : ScenarioTrigger
		{
			public Sequence() { }
		}
		public class NextButtonClicked : ScenarioTrigger
		{
			public NextButtonClicked() { }
		}
		public class TooltipAppeared : ScenarioTrigger
		{
			public TooltipAppeared() { }
		}
		public class RentClicked : ScenarioTrigger
		{
			public RentClicked() { }
		}
		public class PlayClicked : ScenarioTrigger
		{
			public PlayClicked() { }
		}
		public class CameraFinished : ScenarioTrigger
		{
			public CameraFinished() { }
		}
		public class RentReady : ScenarioTrigger
		{
			public RentReady() { }
		}
		public class BonusClosed : ScenarioTrigger
		{
			public BonusClosed() { }
		}
		public class RewardScreenClosed : ScenarioTrigger
		{
			public RewardScreenClosed() { }
		}
		/// <summary>
		/// Matches only a MenuClicked that carries the same button UID.
		/// </summary>
		public class MenuClicked : ScenarioTrigger
		{
			public MenuClicked( Button button ) { ButtonID = button.UID; }
			public MenuClicked( int id ) { ButtonID = id; }
			public int ButtonID { get; private set; }

			/// <summary>
			/// The base check has already proven that other is a MenuClicked, so the cast cannot
			/// yield null here.
			/// </summary>
			public override bool Validate( ScenarioTrigger other )
			{
				if (!base.Validate( other ))
				{
					return false;
				}

				MenuClicked obj = other as MenuClicked;
				return ButtonID == obj.ButtonID;
			}
		}
		public class MenuRangeClicked : ScenarioTrigger
		{
			public MenuRangeClicked( Button button ) { ButtonID = button.UID; }
			public MenuRangeClicked( int min, int max ) { Min = min; Max = max; }
			public int ButtonID { get; private set; }
			public int Min { get; private set; }
			public int Max { get; private set; }

			/// <summary>
			/// Does not call the base check, because it matches a sent MenuClicked rather than
			/// another MenuRangeClicked; with Min 10 and Max 20, a click on button 15 matches and a
			/// click on button 21 does not (the bounds are inclusive).
			/// </summary>
			public override bool Validate( ScenarioTrigger other )
			{
				MenuClicked obj = other as MenuClicked;
				if (obj == null)
				{
					return false;
				}
				return obj.ButtonID >= Min && obj.ButtonID <= Max;
			}
		}
		/// <summary>
		/// Compares generic building type strings exactly, so case matters; CreateTrigger passes
		/// building names without lowercasing them.
		/// </summary>
		public class BuildingClicked : ScenarioTrigger
		{
			public BuildingClicked( Building building ) { this.StringType = building.GetBuildingInfo().GenericBuildingType; }
			public BuildingClicked( string type ) { this.StringType = type; }
			private String StringType;

			public override bool Validate( ScenarioTrigger other )
			{
				if (!base.Validate( other ))
				{
					return false;
				}

				BuildingClicked obj = other as BuildingClicked;
				return StringType == obj.StringType;
			}
		}
		public class CharacterActionDone : ScenarioTrigger
		{
			public CharacterActionDone( Character character ) { this.Character = character.GetCharacterType(); }
			/// <summary>
			/// Accepts "worker", "priest" or "thief" in any case; any other id is logged, and
			/// Character keeps the enum's default value.
			/// </summary>
			public CharacterActionDone( string id )
			{
				switch (id.ToLower())
				{
					case "worker": { this.Character = CharacterType.CharacterType_Worker; } break;
					case "priest": { this.Character = CharacterType.CharacterType_Priest; } break;
					case "thief": { this.Character = CharacterType.CharacterType_Thief; } break;
					default: { Debug.LogError( "Unknown character: " + id ); } break;
				}
			}
			public CharacterType Character { get; private set; }

			public override bool Validate( ScenarioTrigger other )
			{
				if (!base.Validate( other ))
				{
					return false;
				}

				CharacterActionDone obj = other as CharacterActionDone;
				return this.Character == obj.Character;
			}
		}
		public class BuildingActionDone : ScenarioTrigger
		{
			public BuildingActionDone( Building building ) { this.StringType = building.GetBuildingInfo().GenericBuildingType; }
			public BuildingActionDone( string type ) { this.StringType = type; }
			private String StringType;

			public override bool Validate( ScenarioTrigger other )
			{
				if (!base.Validate( other ))
				{
					return false;
				}

				BuildingActionDone obj = other as BuildingActionDone;
				return StringType == obj.StringType;
			}
		}
		/// <summary>
		/// Can complete either by a matching sent trigger or by polling, since IsSatisfied checks
		/// the world directly.
		/// </summary>
		public class BuildingExists : ScenarioTrigger
		{
			public BuildingExists( Building building ) { this.StringType = building.GetBuildingInfo().GenericBuildingType; }
			public BuildingExists( string type ) { this.StringType = type; }
			private String StringType;

			public override bool Validate( ScenarioTrigger other )
			{
				if (!base.Validate( other ))
				{
					return false;
				}

				BuildingExists obj = other as BuildingExists;
				return StringType == obj.StringType;
			}

			/// <summary>
			/// True as soon as at least one building of the type exists. As a side effect it stops
			/// the level timer each time it evaluates true, and both Update and SendTrigger may
			/// evaluate it.
			/// </summary>
			public override bool IsSatisfied
			{
				get
				{
					if (BuildingManager.Instance().GetBuildingsOfType( StringType, false ).Count > 0)
					{
						ResourceManager.Instance().StopLevelTimer();
						return true;
					}
					return false;
				}
			}
		}
		public class ObstacleRemoved : ScenarioTrigger
		{
			public ObstacleRemoved( string type ) { ObstacleType = type; }
			public string ObstacleType { get; private set; }

			public override bool Validate( ScenarioTrigger other )
			{
				if (!base.Validate( other ))
				{
					return false;
				}

				ObstacleRemoved obj = other as ObstacleRemoved;
				return ObstacleType == obj.ObstacleType;
			}
		}
		/// <summary>
		/// Exit trigger that Update handles itself: the shared waitTimer restarts when the event
		/// begins, and the event ends once the timer passes Seconds.
		/// </summary>
		public class Wait : ScenarioTrigger
		{
			public Wait( float seconds ) { Seconds = seconds; }
			public float Seconds { get; private set; }
		}
		/// <summary>
		/// A timed wait that also animates the letterbox bars over Seconds, in when LetterBoxIn is
		/// true and out otherwise.
		/// </summary>
		public class LetterBox : Wait
		{
			public LetterBox( float duration, bool letterBoxIn ) : base( duration ) { LetterBoxIn = letterBoxIn; }
			public bool LetterBoxIn { get; private set; }
		}
		public class Egg : ScenarioTrigger
		{
			public Egg() { }

			/// <summary>
			/// Looks only at the first "rockegg" building the manager returns and is true when it
			/// is in the egg-wait-mature state. Update polls this every frame while an Egg exit
			/// trigger is pending.
			/// </summary>
			public override bool IsSatisfied
			{
				get
				{
					if (BuildingManager.Instance().GetBuildingsOfType( "rockegg", false ).Count > 0)
					{
						if (BuildingManager.Instance().GetBuildingsOfType( "rockegg", false )[0].CurrentState is Building.EggWaitMatureState)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}
		}
		public class EmbellishMaturate : ScenarioTrigger
		{
			public EmbellishMaturate( string type ) { StringType = type; }
			private String StringType;

			/// <summary>
			/// Checks only the first building of the type: true, and the level timer is stopped,
			/// when that building is in the embellish-tree idle state.
			/// </summary>
			public override bool IsSatisfied
			{
				get
				{
					if(BuildingManager.Instance().GetBuildingsOfType( StringType, false ).Count > 0)
					{
						if(BuildingManager.Instance().GetBuildingsOfType( StringType, false )[0].CurrentState is Building.EmbellishTreeIdleState)
						{
							ResourceManager.Instance().StopLevelTimer();
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}
		}
		public class TreeHarvested : ScenarioTrigger
		{
			public TreeHarvested( string type ) { StringType = type; }
			private String StringType;

			/// <summary>
			/// Checks only the first building of the type and is true when it is in the
			/// embellish-tree wait-mature state.
			/// </summary>
			public override bool IsSatisfied
			{
				get
				{
					if(BuildingManager.Instance().GetBuildingsOfType( StringType, false ).Count > 0)
					{
						if(BuildingManager.Instance().GetBuildingsOfType( StringType, false )[0].CurrentState is Building.EmbellishTreeWaitMatureState)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
					else
					{
						return false;
					}
				}
			}
		}
		public class LevelClicked : ScenarioTrigger
		{
			public LevelClicked( int id ) { LevelId = id; }
			public float LevelId { get; private set; }
		}

		/// <summary>
		/// Base rule for matching: the two triggers must have exactly the same runtime type, and
		/// null never matches. Subclasses with data compare their fields after this check.
		/// </summary>
		public virtual bool Validate( ScenarioTrigger other )
		{
			if (other == null)
			{
				return false;
			}

			return this.GetType() == other.GetType();
		}

		/// <summary>
		/// Poll-based completion; false unless a subclass checks game state.
		/// </summary>
		public virtual bool IsSatisfied
		{
			get
			{
				return false;
			}
		}
	}

	/// <summary>
	/// What an event locks or unlocks. Each value is passed to the unlock callbacks when its event
	/// begins, and UnlockAll is sent once the queue empties.
	/// </summary>
	public abstract class ScenarioUnlocked
	{
		protected ScenarioUnlocked() { }
		public static readonly ScenarioUnlocked Default = new None();
		public static readonly ScenarioUnlocked UnlockAll = new Everything();

		public class None : ScenarioUnlocked
		{
			public None() { }
		}
		public class Everything : ScenarioUnlocked
		{
			public Everything() { }
		}
		public class Bonus : ScenarioUnlocked
		{
			public Bonus() { }
		}
		public class Timer : ScenarioUnlocked
		{
			public Timer() { }
		}
		public class Menu : ScenarioUnlocked
		{
			public Menu( int uid ) { UID = uid; }
			public int UID { get; private set; }
		}
		public class MenuRange : ScenarioUnlocked
		{
			public MenuRange( int min, int max ) { Min = min; Max = max; }
			public int Min { get; private set; }
			public int Max { get; private set; }
		}
		public class Building : ScenarioUnlocked
		{
			public Building( string typeName ) { TypeName = typeName; }
			public string TypeName { get; private set; }
		}
		public class Other : ScenarioUnlocked
		{
			public Other( string param ) { Param = param; }
			public string Param { get; private set; }
		}
		public class Level : ScenarioUnlocked
		{
			public Level( int id ) { LevelId = id; }
			public int LevelId { get; private set; }
		}
	}

	/// <summary>
	/// Action attached to an event. It is delivered through the command callbacks, which always
	/// include OnCommand for the section and resumable actions.
	/// </summary>
	public abstract class ScenarioCommand
	{
		protected ScenarioCommand() { }
		public static readonly ScenarioCommand Default = new None();

		public class None : ScenarioCommand
		{
			public None() { }
		}
		public class Simple : ScenarioCommand
		{
			public Simple( string action ) { Action = action; }
			public string Action { get; private set; }
		}
		public class Camera : ScenarioCommand
		{
			public Camera( string action, string position, string speed ) 
			{
				Action = action;
				// The position must be three comma-separated integers; "100,200,0" gives (100,
				// 200, 0). A missing component or a decimal value throws, and Load then drops the
				// line.
				Position = new Vector3( int.Parse( position.Split( ',' )[0], CultureInfo.InvariantCulture ), int.Parse( position.Split( ',' )[1], CultureInfo.InvariantCulture ), int.Parse( position.Split( ',' )[2], CultureInfo.InvariantCulture ) );
				Duration = float.Parse( speed, CultureInfo.InvariantCulture );
			}
			public string Action { get; private set; }
			public Vector3 Position { get; private set; }
			public float Duration { get; private set; }
		}
		public class DisplayTooltip : ScenarioCommand
		{
			public DisplayTooltip( int id, int submenu ) { ID = id; SubMenu = submenu; }
			/// <summary>
			/// SubMenu -1 is the value used when the script gives no submenu; the parser always
			/// uses this constructor.
			/// </summary>
			public DisplayTooltip( int id ) { ID = id; SubMenu = -1; }
			public int ID { get; private set; }
			public int SubMenu { get; private set; }
		}
		public class HideTooltip : ScenarioCommand
		{
			public HideTooltip() { }
		}
	}
	/// <summary>
	/// What the tutorial animation points at; kept on the event for the begin callbacks.
	/// </summary>
	public abstract class ScenarioAnimationTarget
	{
		protected ScenarioAnimationTarget() { }
		public static readonly ScenarioAnimationTarget Default = new None();

		public class None : ScenarioAnimationTarget
		{
			public None() { }
		}
		public class Button : ScenarioAnimationTarget
		{
			public Button( int id, int submenu ) { ID = id; SubMenu = submenu; }
			public Button( int id ) { ID = id; SubMenu = -1; }
			public int ID { get; private set; }
			public int SubMenu { get; private set; }
		}
		public class ButtonRange : ScenarioAnimationTarget
		{
			public ButtonRange( int min, int max ) { Min = min; Max = max; }
			public int Min { get; private set; }
			public int Max { get; private set; }
		}
		public class Building : ScenarioAnimationTarget
		{
			public Building( BuildingInfo type ) { this.StringType = type.GenericBuildingType; }
			public Building( string type ) { this.StringType = type; }
			private String StringType;
			/// <summary>
			/// The type "all" matches any building; otherwise the generic types must be equal.
			/// </summary>
			public bool Match( BuildingInfo other )
			{
				if (StringType == "all") { return true; }
				return StringType == other.GenericBuildingType;
			}
		}
		/// <summary>
		/// These string targets are lowercased on construction, so comparisons against them should
		/// use lowercase.
		/// </summary>
		public class HUD : ScenarioAnimationTarget
		{
			public HUD( string target ) { Target = target.ToLower(); }
			public string Target { get; private set; }
		}
		public class Level : ScenarioAnimationTarget
		{
			public Level( string target ) { Target = target.ToLower(); }
			public string Target { get; private set; }
		}
		public class Bonus : ScenarioAnimationTarget
		{
			public Bonus( string target ) { Target = target.ToLower(); }
			public string Target { get; private set; }
		}
		public class Misc : ScenarioAnimationTarget
		{
			public Misc( string target ) { Target = target.ToLower(); }
			public string Target { get; private set; }
		}
	}

	/// <summary>
	/// One parsed script line. It is immutable after construction, and every field gets a value
	/// because ParseAndCreateEvent starts from defaults.
	/// </summary>
	public class ScenarioEvent
	{
		public ScenarioEvent( ScenarioCommand command, TutorialAnimationType animType, ScenarioAnimationTarget target, DialogCharacter character, string message, ScenarioTrigger triggerIn, ScenarioTrigger triggerOut, ScenarioUnlocked unlocked )
		{
			this.Command = command;
			this.AnimType = animType;
			this.Target = target;
			this.Character = character;
			this.Message = message;
			this.TriggerIn = triggerIn;
			this.TriggerOut = triggerOut;
			this.Unlocked = unlocked;
		}
		public ScenarioCommand Command { get; private set; }
		public TutorialAnimationType AnimType { get; private set; }
		public ScenarioAnimationTarget Target { get; private set; }
		public DialogCharacter Character { get; private set; }
		public string Message { get; private set; }
		public ScenarioTrigger TriggerIn { get; private set; }
		public ScenarioTrigger TriggerOut { get; private set; }
		public ScenarioUnlocked Unlocked { get; private set; }
	}

	/// <summary>
	/// Pending events; the head is the event being shown or waiting for its entry trigger. Events
	/// leave only through SetNextEvent or SkipScenario.
	/// </summary>
	private static Queue<ScenarioEvent> scenarioEvents = new Queue<ScenarioEvent>();
	/// <summary>
	/// inSection and sectionLength count events finished since the "startsection" command, so that
	/// a save made mid-section resumes at the section start.
	/// </summary>
	private static bool inSection = false;
	private static int sectionLength = 0;
	private static ScenarioDisplay display = null;
	private static ScenarioDialogDisplay dialogDisplay = null;
	/// <summary>
	/// True when the head event has not yet begun; Update then tests its entry trigger and fires
	/// the begin-side callbacks exactly once.
	/// </summary>
	private static bool newEvent = false;
	private static Timer waitTimer;
	/// <summary>
	/// Most recent trigger sent through SendTrigger, kept for one frame so that the trigger ending
	/// one event can also satisfy the next event's TriggerIn.
	/// </summary>
	private static ScenarioTrigger lastTrigger = null;
	private static bool isSkipping = false;
	private static bool isResumableState = true;

	public static TutorialAnimation TutorialAnimation = null;

	/// <summary>
	/// Creates the display from its prefab on first use, so any caller, including the box-position
	/// getters, can cause it to be instantiated.
	/// </summary>
	private static ScenarioDisplay DisplayBox
	{
		get
		{
			if (display == null)
			{
				display = (GameObject.Instantiate( AssetLoader.Load<GameObject>( "Prefabs/ScenarioDisplay" ) ) as GameObject).GetComponent<ScenarioDisplay>();
			}
			return display;
		}
	}
	private static ScenarioDialogDisplay DialogDisplayBox
	{
		get
		{
			if (dialogDisplay == null)
			{
				dialogDisplay = (GameObject.Instantiate( AssetLoader.Load<GameObject>( "Prefabs/ScenarioDialogDisplay" ) ) as GameObject).GetComponent<ScenarioDialogDisplay>();
			}
			return dialogDisplay;
		}
	}

	/// <summary>
	/// These read the field rather than the property, so they report false without creating the
	/// display when it does not exist yet.
	/// </summary>
	public static bool ScenarioDisplayed { get { return display != null && display.IsVisible(); } }
	public static bool ScenarioCanContinue { get { return display != null && display.CanClickToContinue(); } }

	private static ScenarioEventDelegate beginEventCallback = null;
	private static ScenarioEventDelegate endEventCallback = null;
	private static ScenarioCommandDelegate commandCallback = null;
	private static ScenarioUnlockDelegate unlockCallback = null;

	/// <summary>
	/// Resets all callbacks and flags first, so listeners must register again after every level
	/// load.
	/// </summary>
	public static void OnLevelWasLoaded( int level )
	{
		ResetScenario();

		if (!ConfigSwitcher.IsScenarioDisabled)
		{
			Load( level );
		}
	}

	/// <summary>
	/// Rebuilds the queue from "Scenarios/&lt;level&gt;", or from "Scenarios/4-1" on level 4 when
	/// the profile has the boost flag. If the asset is missing it returns before ActivateScenario.
	/// </summary>
	public static void Load( int level )
	{
		scenarioEvents.Clear();
		isSkipping = false;

		// in case there are event on the first load
		newEvent = true;

		TextAsset file;
		// For level 4 with HasReceiveBoost equal to 1 the asset name is "4-1"; every other case
		// uses the bare level number.
		if (level == 4 && SaveGameGlobals.Instance.CurrentProfile.HasReceiveBoost == 1)
		{
			file = AssetLoader.Load<TextAsset>( "Scenarios/" + level + "-1" );
		}
		else
		{
			file = AssetLoader.Load<TextAsset>( "Scenarios/" + level );
		}

		if (file == null)
		{
			return;
		}

		// The synthetic first event is "nil": an empty message with a default Sequence entry and a
		// NextButtonClicked exit that parsing turns into Sequence, so it begins and ends on the
		// next frames and hands off to the first real line.
		StringReader reader = new StringReader( file.text );

		// load first event by default (blank) because all triggers
		// are tied to the previous scenarios end trigger
		scenarioEvents.Enqueue( ParseAndCreateEvent( "nil" ) );

		string line;
		// Lines are trimmed and blank ones skipped; each remaining line becomes one event, in file
		// order.
		while ((line = reader.ReadLine()) != null)
		{
			line = line.Trim();
			if (string.IsNullOrEmpty( line ))
			{
				continue;
			}

			// A line that fails to parse is logged with its text and left out, and loading
			// continues with the next line.
			try
			{
				ScenarioEvent next = ParseAndCreateEvent( line );
				scenarioEvents.Enqueue( next );
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError( line + "\n" + e );
			}
		}

		ActivateScenario();
	}

	/// <summary>
	/// OnCommand is re-added right after clearing, so section tracking and the resumable flag keep
	/// working whatever listeners were registered before.
	/// </summary>
	public static void ResetScenario()
	{
		beginEventCallback = null;
		endEventCallback = null;
		commandCallback = null;
		commandCallback += OnCommand;
		unlockCallback = null;
		lastTrigger = null;
		ScenarioActivated = false;
		inSection = false;
		sectionLength = 0;
	}

	/// <summary>
	/// Built-in command listener that keeps the section counters and the resumable flag in step
	/// with the script. Command names arrive lowercased from ParseCommand.
	/// </summary>
	public static void OnCommand( ScenarioCommand command )
	{
		if (command is ScenarioCommand.Simple)
		{
			string action = (command as ScenarioCommand.Simple).Action;
			if (action == "startsection")
			{
				inSection = true;
			}
			else if (action == "endsection")
			{
				inSection = false;
				sectionLength = 0;
			}
			else if (action == "resumable")
			{
				isResumableState = true;
			}
		}
	}

	/// <summary>
	/// Plays out the remaining events at once, firing the same callbacks as normal play. It stops
	/// before any event whose entry trigger is BuildingExists, which then has to begin through
	/// Update once a building of that type exists.
	/// </summary>
	public static void SkipScenario()
	{
		isSkipping = true;

		while (scenarioEvents.Count > 0)
		{
			// Section counting matches SetNextEvent, so a save made after a skip still trims the
			// queue correctly.
			ScenarioEvent next = scenarioEvents.Peek();
			if (inSection)
			{
				++sectionLength;
			}

			// Force callbacks to be executed
			if (newEvent)
			{
				// Begin-side callbacks run for the head only if it has not begun yet, which avoids
				// repeating them for an event already on screen.
				if(null != beginEventCallback)
				{
					beginEventCallback( next );
				}
				if (null != commandCallback)
				{
					commandCallback( next.Command );
				}
				if (null != unlockCallback)
				{
					unlockCallback( next.Unlocked );
				}
			}
			// The head is dequeued as the argument of this end-callback call.
			if (null != endEventCallback)
			{
				endEventCallback( scenarioEvents.Dequeue() );
			}

			// Last chance!
			if (scenarioEvents.Count == 0)
			{
				break;
			}

			// Look ahead at the new head to decide whether skipping may continue.
			next = scenarioEvents.Peek();

			// Special case!
			if (next.TriggerIn is ScenarioTrigger.BuildingExists)
			{
				// Stops with newEvent still set, so the next Update tests this event's entry
				// trigger normally.
				break;
			}

			// Marks the new head as not yet begun, so the next pass fires its begin callbacks.
			newEvent = true;
		}
	}

	private static ScenarioEvent ParseAndCreateEvent( string line )
	{
		// Tokens are split on spaces and tabs, so a message must be a single token; the first
		// token is always the message and the rest are keyword-argument groups.
		string[] data = line.Split( new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
		int curToken = 0;

		ScenarioCommand command = ScenarioCommand.Default;
		TutorialAnimationType animType = TutorialAnimationType.none;
		ScenarioAnimationTarget target = ScenarioAnimationTarget.Default;
		DialogCharacter character = DialogCharacter.Character2;
		ScenarioTrigger triggerIn = ScenarioTrigger.DefaultIn;
		ScenarioTrigger triggerOut = ScenarioTrigger.Default;
		ScenarioUnlocked unlocked = ScenarioUnlocked.Default;

		// A first token of "nil" yields an empty message and DialogCharacter.None; a later
		// "character" keyword can still override the character.
		string message = ParseMessage( data, ref curToken, ref character );

		// Each keyword handler reads its own arguments and advances curToken past them. An unknown
		// keyword is logged, and the following dictionary lookup throws, which makes Load drop the
		// whole line.
		while (curToken < data.Length)
		{
			string parseCmd = data[curToken++].ToLower();
			if (!parseCommands.ContainsKey( parseCmd ))
			{
				Debug.LogError( "Unrecognized token: " + parseCmd );
			}
			parseCommands[parseCmd]( data, ref curToken, ref command, ref animType, ref target, ref character, ref triggerIn, ref triggerOut, ref unlocked );
		}

		// If the event has no message and it's not meant to be part of a sequence,
		// then the next button click would never be reachable
		if(message.Length == 0 && triggerOut is ScenarioTrigger.NextButtonClicked)
		{
			// A silent event would otherwise wait forever for a next-button click, because the
			// click-to-continue option is only shown with a message. With Sequence it advances on
			// the following frame instead.
			triggerOut = new ScenarioTrigger.Sequence();
		}

		ScenarioEvent scenarioEvent = new ScenarioEvent( command, animType, target, character, message, triggerIn, triggerOut, unlocked );
		return scenarioEvent;
	}

	private static string ParseMessage( string[] tokens, ref int curToken, ref DialogCharacter character )
	{
		string message = tokens[curToken++];
		if (message == "nil")
		{
			character = DialogCharacter.None;
			return string.Empty;
		}

		return message;
	}

	private delegate void ParseCommandDelegate(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked );

	/// <summary>
	/// Keywords are matched after lowercasing; later keywords on a line overwrite fields set by
	/// earlier ones, for example "trigout" after "animlock".
	/// </summary>
	private static readonly Dictionary<string, ParseCommandDelegate> parseCommands
		= new Dictionary<string, ParseCommandDelegate>
	{
		{ "command",	ParseCommand },
		{ "animlock",	ParseAnimLock },
		{ "trigout",	ParseTrigOut },
		{ "anim",		ParseAnim },
		{ "tooltip",	ParseTooltip },
		{ "character",	ParseCharacter },
		{ "lock",		ParseLock },
		{ "trigin",		ParseTrigIn }
	};

	private static void ParseCommand(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked )
	{
		// "zoomin:" or "translate" text makes a camera command split on ':' into action, position
		// and speed, so "translate:100,200,0:1.5" gives action "translate" and a duration of 1.5.
		// Any other word becomes a simple command.
		string trigger = tokens[curToken++].ToLower();
		if (trigger.Contains( "zoomin:" ) || trigger.Contains( "translate" ))
		{
			command = new ScenarioCommand.Camera( trigger.Split( ':' )[0], trigger.Split( ':' )[1], trigger.Split( ':' )[2] );
		}
		else
		{
			command = new ScenarioCommand.Simple( trigger );
		}
	}

	private static void ParseAnimLock(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked )
	{
		// animlock sets the animation, its target, the exit trigger and the unlock all from one
		// category and parameter; "animlock arrow button 5" gives Button(5), MenuClicked(5) and
		// Menu(5).
		animType = ParseAnimType( tokens[curToken++].ToLower() );

		string category = tokens[curToken++].ToLower();
		string param = tokens[curToken++];

		target = CreateAnimTarget( category, param, tokens, ref curToken );
		// For buttonrange, CreateAnimTarget consumed the max token, so step back to let
		// CreateTrigger read the same token again.
		if (category == "buttonrange") { curToken--; } // Undo token increment in this case
		// The category doubles as the trigger name; categories CreateTrigger does not know, such
		// as hud, are logged and give a null exit trigger.
		triggerOut = CreateTrigger( category, param, tokens, ref curToken );
		// Step back a second time so CreateUnlock also reads the max; "animlock arrow buttonrange
		// 10 20" yields ButtonRange, MenuRangeClicked and MenuRange, all with bounds 10 and 20.
		if (category == "buttonrange") { curToken--; } // Undo token increment in this case
		unlocked = CreateUnlock( category, param, tokens, ref curToken );
	}

	private static void ParseTrigIn(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked )
	{
		triggerIn = ParseTrigger( tokens, ref curToken );
	}

	private static void ParseTrigOut(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked )
	{
		triggerOut = ParseTrigger( tokens, ref curToken );
	}

	private static void ParseAnim(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked )
	{
		animType = ParseAnimType( tokens[curToken++].ToLower() );
		target = ParseAnimTarget( tokens, ref curToken );
	}

	private static void ParseTooltip(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked )
	{
		// "tooltip nil" hides the tooltip and takes no more tokens; otherwise the category token
		// is read but not checked, and the next token must be an integer id, so "tooltip button 7"
		// shows tooltip 7.
		string category = tokens[curToken++].ToLower();
		if (category == "nil")
		{
			command = new ScenarioCommand.HideTooltip();
			return;
		}
		string param = tokens[curToken++];

		command = new ScenarioCommand.DisplayTooltip( int.Parse( param, CultureInfo.InvariantCulture ) );
	}

	private static void ParseCharacter(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked )
	{
		// Enum.Parse is case-sensitive here and throws on an unknown name, which makes Load drop
		// the line.
		character = (DialogCharacter)Enum.Parse( typeof( DialogCharacter ), tokens[curToken++] );
	}

	private static void ParseLock(
		string[] tokens, ref int curToken,
		ref ScenarioCommand command,
		ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
		ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked )
	{
		string category = tokens[curToken++].ToLower();
		// With an empty param, CreateUnlock reads its argument from the next token, so "lock
		// button 5" gives Menu(5).
		unlocked = CreateUnlock( category, string.Empty, tokens, ref curToken );
	}

	private static ScenarioTrigger ParseTrigger( string[] tokens, ref int curToken )
	{
		string trigger = tokens[curToken++];
		return CreateTrigger( trigger, string.Empty, tokens, ref curToken );
	}

	/// <summary>
	/// When param is empty, each case that needs an argument reads it from the next token;
	/// ParseAnimLock passes a non-empty param, so nothing extra is read then. Unknown names are
	/// logged and give null.
	/// </summary>
	private static ScenarioTrigger CreateTrigger( string trigger, string param, string[] tokens, ref int curToken )
	{
		switch(trigger.ToLower())
		{
			case "sequence": { return new ScenarioTrigger.Sequence(); }
			case "nextbuttonclicked": { return new ScenarioTrigger.NextButtonClicked(); }
			case "tooltipappeared": { return new ScenarioTrigger.TooltipAppeared(); }
			case "other":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					if (param == "rent") { return new ScenarioTrigger.RentClicked(); }
					if (param == "play") { return new ScenarioTrigger.PlayClicked(); }
					if (param == "rentready") { return new ScenarioTrigger.RentReady(); }
					if (param == "bonusclosed") { return new ScenarioTrigger.BonusClosed(); }
					if (param == "rewardscreenclosed") { return new ScenarioTrigger.RewardScreenClosed(); }

					Debug.LogError( "Unknown other trigger: " + param );
					return null;
				}
			case "button":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					return new ScenarioTrigger.MenuClicked( int.Parse( param, CultureInfo.InvariantCulture ) );
				}
			case "buttonrange":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					// The max is always read from the token stream, even when param already holds
					// the min.
					string param2 = tokens[curToken++].ToLower();

					return new ScenarioTrigger.MenuRangeClicked( int.Parse( param, CultureInfo.InvariantCulture ), int.Parse( param2, CultureInfo.InvariantCulture ) );
				}
			case "building":
				{
					// Building-type arguments keep their case, unlike the lowercased numeric and
					// "other" arguments.
					if (param.Length == 0) { param = tokens[curToken++]; }

					return new ScenarioTrigger.BuildingClicked( param );
				}
			case "character":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }

					return new ScenarioTrigger.CharacterActionDone( param );
				}
			case "buildingactiondone":
				{
					if (param.Length == 0) { param = tokens[curToken++]; }

					return new ScenarioTrigger.BuildingActionDone( param );
				}
			case "buildingexists":
				{
					if (param.Length == 0) { param = tokens[curToken++]; }

					return new ScenarioTrigger.BuildingExists( param );
				}
			case "obstacleremoved":
				{
					if (param.Length == 0) { param = tokens[curToken++]; }

					return new ScenarioTrigger.ObstacleRemoved( param );
				}
			case "wait":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }

					return new ScenarioTrigger.Wait( float.Parse( param, CultureInfo.InvariantCulture ) );
				}
			case "egg":
				{
					return new ScenarioTrigger.Egg();
				}
			case "embellishmaturate":
				{
					if (param.Length == 0) { param = tokens[curToken++]; }

					return new ScenarioTrigger.EmbellishMaturate( param );
				}
			case "treeharvested":
				{
					if (param.Length == 0) { param = tokens[curToken++]; }

					return new ScenarioTrigger.TreeHarvested( param );
				}
			case "level":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }

					return new ScenarioTrigger.LevelClicked( int.Parse( param, CultureInfo.InvariantCulture ) );
				}
			case "letterboxin":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					return new ScenarioTrigger.LetterBox( float.Parse( param, CultureInfo.InvariantCulture ), true );
				}
			case "letterboxout":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					return new ScenarioTrigger.LetterBox( float.Parse( param, CultureInfo.InvariantCulture ), false );
				}
			case "camerafinished":
				{
					return new ScenarioTrigger.CameraFinished();
				}
		}

		Debug.LogError( "Unknown Trigger: " + trigger );
		return null;
	}

	/// <summary>
	/// Maps script names to animation types; an unknown name is logged and gives none rather than
	/// throwing.
	/// </summary>
	private static TutorialAnimationType ParseAnimType( string type )
	{
		switch (type)
		{
			case "firstset": return TutorialAnimationType.firstSet;
			case "secondset": return TutorialAnimationType.secondSet;
			case "arrow_click": return TutorialAnimationType.arrow_down_click;
			case "arrow": return TutorialAnimationType.arrow_on_top_down;
			case "arrow_up": return TutorialAnimationType.arrow_up;
			case "arrow_under_gui": return TutorialAnimationType.arrow_down;
			case "arrow_right": return TutorialAnimationType.arrow_on_top_right;
			case "destroy": return TutorialAnimationType.destroy;
			case "joy": return TutorialAnimationType.joy;
			case "gold": return TutorialAnimationType.gold;
			case "stone": return TutorialAnimationType.stone;
			case "thief": return TutorialAnimationType.thief;
			case "thief_freeze": return TutorialAnimationType.thief_freeze;
			case "thief_shake": return TutorialAnimationType.thief_shake;
			case "arrow_upgrade_indicator": return TutorialAnimationType.arrow_upgrade_indicator;
		}

		Debug.LogError( "Unknown AnimType: " + type );
		return TutorialAnimationType.none;
	}

	private static ScenarioAnimationTarget ParseAnimTarget( string[] tokens, ref int curToken )
	{
		string category = tokens[curToken++].ToLower();
		string param = tokens[curToken++];

		return CreateAnimTarget( category, param, tokens, ref curToken );
	}

	/// <summary>
	/// The category must already be lowercase. Only buttonrange reads an extra token, which is why
	/// ParseAnimLock steps back after it; an unknown category is logged and gives null.
	/// </summary>
	private static ScenarioAnimationTarget CreateAnimTarget( string category, string param, string[] tokens, ref int curToken )
	{
		switch (category)
		{
			case "button": { return new ScenarioAnimationTarget.Button( int.Parse( param, CultureInfo.InvariantCulture ) ); }
			case "buttonrange":
				{
					string param2 = tokens[curToken++].ToLower();
					return new ScenarioAnimationTarget.ButtonRange( int.Parse( param, CultureInfo.InvariantCulture ), int.Parse( param2, CultureInfo.InvariantCulture ) );
				}
			case "building": { return new ScenarioAnimationTarget.Building( param ); }
			case "hud": { return new ScenarioAnimationTarget.HUD( param ); }
			case "level": { return new ScenarioAnimationTarget.Level( param ); }
			case "bonus": { return new ScenarioAnimationTarget.Bonus( param ); }
			case "other": { return new ScenarioAnimationTarget.Misc( param ); }
		}

		Debug.LogError( "Unknown AnimTarget: " + category );
		return null;
	}

	/// <summary>
	/// Same rule as CreateTrigger: an argument is read from the tokens only when param is empty.
	/// The lone-word categories at the end take no argument.
	/// </summary>
	private static ScenarioUnlocked CreateUnlock( string category, string param, string[] tokens, ref int curToken )
	{
		switch (category)
		{
			case "button":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					return new ScenarioUnlocked.Menu( int.Parse( param, CultureInfo.InvariantCulture ) );
				}

			case "buttonrange":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					string param2 = tokens[curToken++].ToLower();
					return new ScenarioUnlocked.MenuRange( int.Parse( param, CultureInfo.InvariantCulture ), int.Parse( param2, CultureInfo.InvariantCulture ) );
				}

			case "building":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					return new ScenarioUnlocked.Building( param );
				}

			case "level":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					return new ScenarioUnlocked.Level( int.Parse( param, CultureInfo.InvariantCulture ) );
				}

			case "other":
				{
					if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
					return new ScenarioUnlocked.Other( param );
				}

			case "unlocked": { return new ScenarioUnlocked.Everything(); }
			case "everything": { return new ScenarioUnlocked.None(); }
			case "timer": { return new ScenarioUnlocked.Timer(); }
			case "bonus": { return new ScenarioUnlocked.Bonus(); }
		}

		Debug.LogError( "Unknown Unlock: " + category + " : " + param );
		return null;
	}

	/// <summary>
	/// The timer is recreated so wait triggers start from a fresh instance. The scenario counts as
	/// non-resumable while it is active.
	/// </summary>
	public static void ActivateScenario()
	{
		ScenarioActivated = !ConfigSwitcher.IsScenarioDisabled;
		waitTimer = new Timer();
		if (ScenarioActivated)
		{
			isResumableState = false;
		}
	}

	public static void RegisterBeginEvent( ScenarioEventDelegate callback )
	{
		beginEventCallback += callback;
	}

	public static void UnregisterBeginEvent( ScenarioEventDelegate callback )
	{
		beginEventCallback -= callback;
	}

	public static void RegisterEndEvent( ScenarioEventDelegate callback )
	{
		endEventCallback += callback;
	}

	public static void UnregisterEndEvent( ScenarioEventDelegate callback )
	{
		endEventCallback -= callback;
	}

	public static void RegisterCommand( ScenarioCommandDelegate callback )
	{
		commandCallback += callback;
	}

	public static void UnregisterCommand( ScenarioCommandDelegate callback )
	{
		commandCallback -= callback;
	}

	public static void RegisterLock( ScenarioUnlockDelegate callback )
	{
		unlockCallback += callback;
	}

	public static void UnregisterLock( ScenarioUnlockDelegate callback )
	{
		unlockCallback -= callback;
	}

	/// <summary>
	/// Per-frame driver. It does nothing unless a scenario is active, a level or the world map is
	/// loaded, and the consumables screen is either hidden or in its tutorial.
	/// </summary>
	public static void Update()
	{
		if(!ScenarioActivated ||
			(!LevelLoader.IsLoaded && !WorldMapGUI.IsLoaded) ||
			(ConsumablesManager.IsVisible && !ConsumablesManager.Instance().IsInTutorial))
		{
			return;
		}

		// Found by name on the first active frame; the lookup throws if no TutorialAnimation
		// object exists in the scene.
		if(TutorialAnimation == null)
		{
			TutorialAnimation = GameObject.Find( "TutorialAnimation" ).GetComponent<TutorialAnimation>();
		}

		if (scenarioEvents.Count == 0)
		{
			// Finishing the queue sends UnlockAll, closes both displays, marks the state
			// resumable, reports the tutorial end and uses a pending bonus; the ScenarioActivated
			// reset below keeps this from running twice.
			if (unlockCallback != null)
			{
				// Unlock all elements
				unlockCallback( ScenarioUnlocked.UnlockAll );
			}
			ScenarioActivated = false;
			DisplayBox.CloseDialog();
			DialogDisplayBox.CloseDialog();

			isResumableState = true;

			InGameMetrics.Instance().EventOnTutorialEnd();

			if (ConsumablesManager.IsScenarioStarting())
			{
				ConsumablesManager.Instance().UseBonus();
			}
			return;
		}

		ScenarioEvent next = scenarioEvents.Peek();
		// Begin phase, run once per event. Any TriggerIn except Sequence must match the trigger
		// sent since the last frame or be satisfied by polling; otherwise the displays close and
		// the check repeats on the next frame.
		if (newEvent)
		{
			// Only run this pop-up if the next event isn't a sequence
			// and the pop-up isn't already satisfied
			if(!(next.TriggerIn is ScenarioTrigger.Sequence) && !next.TriggerIn.Validate( lastTrigger )
				&& !next.TriggerIn.IsSatisfied)
			{
				// Clearing it means a stale trigger can only open the event on the frame right
				// after it was sent.
				lastTrigger = null;
				DisplayBox.CloseDialog();
				DialogDisplayBox.CloseDialog();
				return;
			}

			newEvent = false;

			if (beginEventCallback != null)
			{
				beginEventCallback( next );
			}
			if (commandCallback != null)
			{
				commandCallback( next.Command );
			}
			if (unlockCallback != null)
			{
				unlockCallback( next.Unlocked );
			}

			// A message starting with "DIALOG_" goes to the dialog box. A message containing ':'
			// is read as "KEY:x,y", so "HINT:120,40" shows HINT at (120, 40). Any other text shows
			// at Vector2.zero.
			if (!string.IsNullOrEmpty( next.Message ))
			{
				// The click-to-continue option is offered only when the event waits for the next
				// button.
				bool canClickToContinue = next.TriggerOut is ScenarioTrigger.NextButtonClicked;
				bool hasSkipButton = false;

				if (next.Message.StartsWith( "DIALOG_" ))
				{
					DialogDisplayBox.SetText( next.Character, next.Message, canClickToContinue, hasSkipButton);
				}
				else if (next.Message.Contains( ":" ))
				{
					// A message of the form "KEY:x,y" shows KEY with the box placed at (x, y).
					string[] messageSplit = next.Message.Split( ':' );
					// Throws if the part after ':' lacks two comma-separated numbers; unlike parse
					// errors, this happens during play rather than while loading.
					var boxPosition = new Vector2( float.Parse( messageSplit[ 1 ].Split( ',' )[ 0 ], CultureInfo.InvariantCulture ), float.Parse( messageSplit[1].Split( ',' )[1], CultureInfo.InvariantCulture ) );
					DisplayBox.SetText( next.Character, next.Message.Split( ':' )[0], canClickToContinue, hasSkipButton, boxPosition);
				}
				else
				{
					DisplayBox.SetText( next.Character, next.Message, canClickToContinue, hasSkipButton, Vector2.zero);
				}
			}
			else
			{
				DisplayBox.CloseDialog();
				DialogDisplayBox.CloseDialog();
			}

			// LetterBox extends Wait, so a letterbox event both restarts the timer here and
			// creates its bars below.
			if (next.TriggerOut is ScenarioTrigger.Wait)
			{
				waitTimer.resetTime();
				waitTimer.startTime();
			}
			// Bars are only created for the "in" direction; an "out" event animates the bars left
			// over from an earlier "in".
			if (next.TriggerOut is ScenarioTrigger.LetterBox)
			{
				TriggerLetterBox(((ScenarioTrigger.LetterBox)next.TriggerOut).LetterBoxIn);
			}
		}
		else
		{
			// if a trigger is triggered before newEvent is set to true, it should be ignored
			lastTrigger = null;


			// Running phase: a Sequence ends on the frame after it begins, a Wait when the timer
			// passes Seconds, and an Egg when its poll succeeds. Other exit triggers end only
			// through SendTrigger.
			if (next.TriggerOut is ScenarioTrigger.Sequence)
			{
				SetNextEvent();
			}
			else if (next.TriggerOut is ScenarioTrigger.Wait)
			{
				// The timer advances only while this branch runs, so time spent in the
				// early-return cases at the top of Update does not count.
				waitTimer.Update();

				// update the trigger letterbox
				if (next.TriggerOut is ScenarioTrigger.LetterBox)
				{
					UpdateLetterBox( (ScenarioTrigger.LetterBox)next.TriggerOut );
				}

				var wait = next.TriggerOut as ScenarioTrigger.Wait;
				// The comparison is strict, so the event ends on the first frame after Seconds is
				// exceeded.
				if (waitTimer.getTime() > wait.Seconds)
				{
					SetNextEvent();
				}
				
			}
			else if (next.TriggerOut is ScenarioTrigger.Egg)
			{
				if(next.TriggerOut.IsSatisfied)
				{
					SetNextEvent();
				}
			}
		}
	}

	/// <summary>
	/// Creates two black FlatBox panels with zero height when In is true; UpdateLetterBox then
	/// grows them. A false argument does nothing here.
	/// </summary>
	public static void TriggerLetterBox( bool In)
	{
		if (In)
		{
			letterBoxPanelTop = GameObject.Instantiate(AssetLoader.Load<GameObject>( "Prefabs/FlatBox" )) as GameObject;
			letterBoxPanelTop.name = "LetterBoxPanelTop";
			letterBoxPanelTop.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.black);
			letterBoxPanelTop.transform.localScale = new Vector3( Screen.width, 0 );
			letterBoxPanelTop.transform.position = new Vector3( 512f, -512f - 256f, -720f );

			letterBoxPanelBottom = GameObject.Instantiate(AssetLoader.Load<GameObject>( "Prefabs/FlatBox" )) as GameObject;
			letterBoxPanelBottom.name = "LetterBoxPanelBottom";
			letterBoxPanelBottom.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.black);
			letterBoxPanelBottom.transform.localScale = new Vector3( 1024, 0 );
			letterBoxPanelBottom.transform.position = new Vector3( 512f, 0, -720f );
		}
	}

	private static void UpdateLetterBox(ScenarioTrigger.LetterBox letterBoxEvent)
	{
		// Progress from 0 to 1 over the wait, reversed when letterboxing out. With Seconds 2 and
		// 0.5 elapsed, percent is 0.25, so the bars are 12.5 high, the top bar sits at y -6.25 and
		// the bottom bar at y -761.75.
		float percent = Mathf.Clamp01(waitTimer.getTime() / letterBoxEvent.Seconds);
		if (!letterBoxEvent.LetterBoxIn)
		{
			percent = 1f - percent;
		}
		letterBoxPanelTop.transform.position = new Vector3( letterBoxPanelTop.transform.position.x, percent * -50f / 2f, -720f);
		letterBoxPanelBottom.transform.position = new Vector3( letterBoxPanelBottom.transform.position.x, -512f - 256f + 25f * percent, -720f );
		letterBoxPanelTop.transform.localScale = new Vector3( letterBoxPanelTop.transform.localScale.x, 50f * percent );
		letterBoxPanelBottom.transform.localScale = new Vector3( letterBoxPanelTop.transform.localScale.x, 50f * percent );

		// Once an outgoing animation reaches 0, the bars are destroyed and the fields cleared,
		// ready for the next "in".
		if(percent <= 0f && !letterBoxEvent.LetterBoxIn)
		{
			GameObject.Destroy( letterBoxPanelTop );
			GameObject.Destroy( letterBoxPanelBottom );
			letterBoxPanelTop = null;
			letterBoxPanelBottom = null;
		}
	}

	/// <summary>
	/// Entry point for game events. The trigger is kept for the next begin check and ends the head
	/// event when it matches that event's TriggerOut or when that trigger's poll already succeeds.
	/// </summary>
	public static void SendTrigger( ScenarioTrigger trigger )
	{
		if (scenarioEvents.Count == 0 || !ScenarioActivated)
		{
			return;
		}

		lastTrigger = trigger;

		ScenarioEvent next = scenarioEvents.Peek();
		if (next.TriggerOut.Validate( trigger ) || next.TriggerOut.IsSatisfied)
		{
			SetNextEvent();
		}
	}

	/// <summary>
	/// The only normal way to finish an event: dequeue it, count it inside an open section, notify
	/// end listeners, and mark the new head for its begin phase on the next Update.
	/// </summary>
	private static void SetNextEvent()
	{
		ScenarioEvent finished = scenarioEvents.Dequeue();
		if (inSection)
		{
			++sectionLength;
		}
		if (null != endEventCallback)
		{
			endEventCallback( finished );
		}
		newEvent = true;
	}

	/// <summary>
	/// Saves "count:::activated:::sectionLength"; with 12 events left, an active scenario and 3
	/// events into a section, the text is "12:::True:::3".
	/// </summary>
	public static void Serialize()
	{
		string state = string.Empty;
		state += scenarioEvents.Count.ToString() + ":::";
		state += ScenarioActivated.ToString() + ":::";
		state += sectionLength.ToString();

		SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateScenarios = state;
	}

	/// <summary>
	/// Must run after Load has rebuilt the full queue. It drops events from the front until
	/// remaining plus section events are left, so "12:::True:::3" keeps 15 and replays the open
	/// section from its start.
	/// </summary>
	public static void Deserialize()
	{
		string state = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateScenarios;
		string[] props = state.Split( new string[] { ":::" }, StringSplitOptions.None );
		int eventCount = (int)TypeConverter.ConvertType( props[0], typeof( int ) );
		int sectionCount = (int)TypeConverter.ConvertType( props[2], typeof( int ) );

		while (scenarioEvents.Count != (eventCount + sectionCount))
		{
			scenarioEvents.Dequeue();
		}
	}

	public static Vector3 GetBoxPosition()
	{
		return DisplayBox.GetPostion();
	}

	/// <summary>
	/// Left edge of the display box, its centre x minus half its width; x 400 and width 200 give
	/// 300. The right edge is computed the same way with a plus.
	/// </summary>
	public static float GetBoxLeftPosition()
	{
		return DisplayBox.GetPostion().x - (DisplayBox.GetWidth() / 2);
	}

	public static float GetBoxRightPosition()
	{
		return DisplayBox.GetPostion().x + (DisplayBox.GetWidth() / 2);
	}
}
