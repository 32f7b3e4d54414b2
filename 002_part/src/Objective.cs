/*
 * Tracks one game objective: a set of numeric requirements on resources, building counts, spruce
 * state and event counters, all of which must hold at the same time, plus an on-screen label
 * beside the objective text that shows progress. The requirement fields are filled through the
 * properties, then Init picks one headline requirement (its kind, its building or event id, and
 * its target count), and Update is then called repeatedly. On its first call Update builds the
 * label next to mObjectiveTextMesh, so the textMesh setter must have run before that. Later calls
 * refresh the label and send trail effects from new buildings toward it. The objective is marked
 * complete once every requirement has held past COMPLETION_DELAY with no trail still in flight,
 * and any requirement that stops holding cancels that completion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class Objective
{
	/// <summary>
	/// Chooses how the progress label is computed. Build compares mRequiredCount with a building
	/// count and Event compares it with an event counter. Others keeps the label at the required
	/// count, which leaves it blank or hidden, and UpdateObjectiveText never changes it afterwards.
	/// </summary>
	enum ObjectiveType
	{
		Build=0,
		Event=1,
		Others=2
	}
	
	/// <summary>
	/// Threshold that mCompletedTimer.getTime must exceed, with no feedback trail pending, before
	/// Update sets mIsCompleted. It is in whatever unit the Timer reports.
	/// </summary>
	const  float  COMPLETION_DELAY = 1.3f;
    /// <summary>
    /// Set only by Update after the delay has passed. It is cleared again whenever the requirement
    /// check fails, so completion can be lost and reached again.
    /// </summary>
    private bool  mIsCompleted = false;
    private bool  mLocked = false;
    /// <summary>
    /// Compared with the entries of mObjectiveWithPercent to decide whether the label shows a
    /// percentage or a remaining count.
    /// </summary>
    private string  mDescription = string.Empty;
	
	/// <summary>
	/// Assigned through the textMesh setter. Its position and rendered size anchor both the
	/// remaining-count label and the completion trail, so it must be set before the first Update.
	/// </summary>
	private UnityEngine.TextMesh mObjectiveTextMesh;

	public UnityEngine.TextMesh ObjectiveTextMesh {
		get {
			return mObjectiveTextMesh;
		}
	}
	
	/// <summary>
	/// Created by CreateRemainingCountLabel on the first Update, so RemainingObjectiveTextMesh
	/// returns null before that frame.
	/// </summary>
	private UnityEngine.TextMesh mRemainingTextMesh;
	/// <summary>
	/// True from the frame the completion timer starts until a requirement fails. Unlike
	/// IsCompleted, it does not wait for COMPLETION_DELAY or for pending trails to land.
	/// </summary>
	public bool ObjectiveCompletionStartedOrCompleted {
		get;
		private set;
	}
	
	public UnityEngine.TextMesh RemainingObjectiveTextMesh
	{
		get {
			return mRemainingTextMesh;
		}
	}
	
	/// <summary>
	/// Write-only. It calls BuildingManager's Update before storing the mesh that the label and the
	/// completion trail are positioned from.
	/// </summary>
	public UnityEngine.TextMesh textMesh {
		set {
			BuildingManager.Instance().Update();
			mObjectiveTextMesh = value;
		}
	}
	
	public string Description { get { return mDescription; } set { this.mDescription = value; } }
	
	/// <summary>
	/// Holds either a BuildingTypeID or an ObjectiveEventManager.ObjectiveEvent cast to int,
	/// depending on mObjectiveType. Init sets it, and the label code casts it back to the matching
	/// enum.
	/// </summary>
	int mRequiredType;
	ObjectiveType mObjectiveType = ObjectiveType.Build;
	/// <summary>
	/// Number of feedback trails in flight toward the label. ShowFeedback increments it and
	/// EndTrail decrements it. While it is nonzero, completion is postponed and UpdateObjectiveText
	/// offsets its comparisons by it.
	/// </summary>
	int mPendingFeedback = 0;
	/// <summary>
	/// Count currently shown on the label. It lags the live remaining count while trails fly, and
	/// EndTrail steps it down by one as each trail lands.
	/// </summary>
	int mRemainingCount = 0;
	/// <summary>
	/// Target count of the headline requirement, taken from FirstRequiredValue in Init. Both the
	/// remaining count and the percentage are measured against it.
	/// </summary>
	int mRequiredCount = 0;
	/// <summary>
	/// Once Update sets this, it suppresses the trail that would otherwise run across the objective
	/// text on completion.
	/// </summary>
	bool mDontDisplaycompletionFeedback = false;

	/// <summary>
	/// Makes Update create and fill the label once, on its first call.
	/// </summary>
	bool mFirstFrame = true;
	
    /// <summary>
    /// Each Required property below reads and writes one backing int. Every value defaults to zero
    /// and acts as a lower bound that Update compares with a live count, so a zero requirement is
    /// met by any non-negative count.
    /// </summary>
    public int  RequiredBuilder { get { return mRequiredBuilder; } set { this.mRequiredBuilder = value; } }
	
    public int  RequiredGold { get { return mRequiredGold; } set { this.mRequiredGold = value; } }
	
    public int  RequiredHouseLevel1_0 { get { return mRequiredHouseLevel1_0; } set { this.mRequiredHouseLevel1_0 = value; } }
	
    public int  RequiredHouseLevel1_1 { get { return mRequiredHouseLevel1_1; } set { this.mRequiredHouseLevel1_1 = value; } }
	
    public int  RequiredHouseLevel1_2 { get { return mRequiredHouseLevel1_2; } set { this.mRequiredHouseLevel1_2 = value; } }
	
    public int  RequiredHouseLevel1_3 { get { return mRequiredHouseLevel1_3; } set { this.mRequiredHouseLevel1_3 = value; } }
	
    public int  RequiredHouseLevel2_0 { get { return mRequiredHouseLevel2_0; } set { this.mRequiredHouseLevel2_0 = value; } }
	
    public int  RequiredHouseLevel2_1 { get { return mRequiredHouseLevel2_1; } set { this.mRequiredHouseLevel2_1 = value; } }
	
    public int  RequiredHouseLevel2_2 { get { return mRequiredHouseLevel2_2; } set { this.mRequiredHouseLevel2_2 = value; } }
	
    public int  RequiredHouseLevel2_3 { get { return mRequiredHouseLevel2_3; } set { this.mRequiredHouseLevel2_3 = value; } }
	
    public int  RequiredHouseLevel3_0 { get { return mRequiredHouseLevel3_0; } set { this.mRequiredHouseLevel3_0 = value; } }
	
    public int  RequiredHouseLevel3_1 { get { return mRequiredHouseLevel3_1; } set { this.mRequiredHouseLevel3_1 = value; } }
	
    public int  RequiredHouseLevel3_2 { get { return mRequiredHouseLevel3_2; } set { this.mRequiredHouseLevel3_2 = value; } }
	
    public int  RequiredHouseLevel3_3 { get { return mRequiredHouseLevel3_3; } set { this.mRequiredHouseLevel3_3 = value; } }
	
    public int  RequiredHouseLevel4_0 { get { return mRequiredHouseLevel4_0; } set { this.mRequiredHouseLevel4_0 = value; } }
	
    public int  RequiredHouseLevel4_1 { get { return mRequiredHouseLevel4_1; } set { this.mRequiredHouseLevel4_1 = value; } }
	
    public int  RequiredHouseLevel4_2 { get { return mRequiredHouseLevel4_2; } set { this.mRequiredHouseLevel4_2 = value; } }
	
    public int  RequiredHouseLevel4_3 { get { return mRequiredHouseLevel4_3; } set { this.mRequiredHouseLevel4_3 = value; } }
	
    public int  RequiredJoy { get { return mRequiredJoy; } set { this.mRequiredJoy = value; } }
	
    public int  RequiredMarket { get { return mRequiredMarket; } set { this.mRequiredMarket = value; } }
	
    /// <summary>
    /// RequiredPort is stored in mRequiredWindmill. Update compares that field with the count of
    /// special_buildings01_state4 buildings.
    /// </summary>
    public int  RequiredPort { get { return mRequiredWindmill; } set { this.mRequiredWindmill = value; } }
	
    public int  RequiredPriest { get { return mRequiredPriest; } set { this.mRequiredPriest = value; } }
	
    public int  RequiredSpecialBuilding { get { return mRequiredSpecialBuilding; } set { this.mRequiredSpecialBuilding = value; } }
	
    public int  RequiredQuarry { get { return mRequiredQuarry; } set { this.mRequiredQuarry = value; } }
	
    public int  RequiredStone { get { return mRequiredStone; } set { this.mRequiredStone = value; } }
	
    public int  RequiredBank { get { return mRequiredBank; } set { this.mRequiredBank = value; } }
	
    public int  RequiredEmbellishAny { get { return mRequiredEmbellishAny; } set { this.mRequiredEmbellishAny = value; } }
	
    public int  RequiredEmbellish01 { get { return mRequiredEmbellish01; } set { this.mRequiredEmbellish01 = value; } }
	
    public int  RequiredEmbellish02 { get { return mRequiredEmbellish02; } set { this.mRequiredEmbellish02 = value; } }
	
    public int  RequiredEmbellish03 { get { return mRequiredEmbellish03; } set { this.mRequiredEmbellish03 = value; } }
	
    public int  RequiredEmbellish04 { get { return mRequiredEmbellish04; } set { this.mRequiredEmbellish04 = value; } }
	
    public int  RequiredEmbellish05 { get { return mRequiredEmbellish05; } set { this.mRequiredEmbellish05 = value; } }
	
    public int  RequiredEmbellish06 { get { return mRequiredEmbellish06; } set { this.mRequiredEmbellish06 = value; } }
	
    public int  RequiredZeroResource { get { return mRequiredZeroResource; } set { this.mRequiredZeroResource = value; } }
	
    public int  RequiredFirstSpruceUp { get { return mRequiredFirstSpruceUp; } set { this.mRequiredFirstSpruceUp = value; } }
	
    public int  RequiredSecondSpruceUp { get { return mRequiredSecondSpruceUp; } set { this.mRequiredSecondSpruceUp = value; } }
	
    public int  RequiredBridgesRepaired { get { return mRequiredBridgesRepaired; } set { this.mRequiredBridgesRepaired = value; } }
	
    public int  RequiredRockObstacle { get { return mRequiredRockObstacle; } set { this.mRequiredRockObstacle = value; } }
	
    /// <summary>
    /// RequiredCarnivorousPlant is stored in mRequiredNomad. Update compares it with
    /// EventCarnivorousPlantFed, and FirstRequiredEventType maps it to CarnivorousPlantFed.
    /// </summary>
    public int  RequiredCarnivorousPlant { get { return mRequiredNomad; } set { this.mRequiredNomad = value; } }
	
    public int  RequiredFoodEgg { get { return mRequiredFoodEgg; } set { this.mRequiredFoodEgg = value; } }
	
    public int  RequiredFastEgg { get { return mRequiredFastEgg; } set { this.mRequiredFastEgg = value; } }
	
    public int  RequiredSlowEgg { get { return mRequiredSlowEgg; } set { this.mRequiredSlowEgg = value; } }
	
    public int  RequiredStoneEgg { get { return mRequiredStoneEgg; } set { this.mRequiredStoneEgg = value; } }
	
    public int  RequiredBeartrapPlant { get { return mRequiredBeartrapPlant; } set { this.mRequiredBeartrapPlant = value; } }
	
    public int  RequiredTreasure { get { return mRequiredTreasure; } set { this.mRequiredTreasure = value; } }
	
    public int  RequiredObjectBuilding { get { return mRequiredObjectBuilding; } set { this.mRequiredObjectBuilding = value; } }
	
    public int  RequiredHiddenTreasure { get { return mRequiredHiddenTreasure; } set { this.mRequiredHiddenTreasure = value; } }
	
    /// <summary>
    /// RequiredSaberToothCleared is stored in mRequiredThiefCleared. Update checks that field
    /// against EventSaberToothCleared.
    /// </summary>
    public int  RequiredSaberToothCleared { get { return mRequiredThiefCleared; } set { this.mRequiredThiefCleared = value; } }
	
    public int  RequiredPortActivated { get { return mRequiredPortActivated; } set { this.mRequiredPortActivated = value; } }
	
    public int  RequiredCrocodileCleared { get { return mRequiredCrocodileCleared; } set { this.mRequiredCrocodileCleared = value; } }
	
    public int  RequiredSaberToothFed { get { return mRequiredSaberToothFed; } set { this.mRequiredSaberToothFed = value; } }

    public int  RequiredMarketDeal { get { return mRequiredMarketDeal; } set { this.mRequiredMarketDeal = value; } }
	
    public int  RequiredPortDeal { get { return mRequiredPortDeal; } set { this.mRequiredPortDeal = value; } }
	
    public int  RequiredAnyEgg { get { return mRequiredAnyEgg; } set { this.mRequiredAnyEgg = value; } }
	
    public int  RequiredXGoldFromMarket { get { return mRequiredXGoldFromMarket; } set { this.mRequiredXGoldFromMarket = value; } }
	
    /// <summary>
    /// RequiredXGoldFromTemple is stored in mRequiredXGoldFromBank. Update checks that field
    /// against EventXGoldFromTemple.
    /// </summary>
    public int  RequiredXGoldFromTemple { get { return mRequiredXGoldFromBank; } set { this.mRequiredXGoldFromBank = value; } }
	
    public int  RequiredEmbellishAny_Harvested { get { return mRequiredEmbellishAny_Harvested; } set { this.mRequiredEmbellishAny_Harvested = value; } }
	
    public int  RequiredEmbellish01_Harvested { get { return mRequiredEmbellish01_Harvested; } set { this.mRequiredEmbellish01_Harvested = value; } }
	
    public int  RequiredEmbellish02_Harvested { get { return mRequiredEmbellish02_Harvested; } set { this.mRequiredEmbellish02_Harvested = value; } }
	
    public int  RequiredEmbellish03_Harvested { get { return mRequiredEmbellish03_Harvested; } set { this.mRequiredEmbellish03_Harvested = value; } }
	
    public int  RequiredEmbellish04_Harvested { get { return mRequiredEmbellish04_Harvested; } set { this.mRequiredEmbellish04_Harvested = value; } }
	
    public int  RequiredEmbellish05_Harvested { get { return mRequiredEmbellish05_Harvested; } set { this.mRequiredEmbellish05_Harvested = value; } }
	
    public int  RequiredEmbellish06_Harvested { get { return mRequiredEmbellish06_Harvested; } set { this.mRequiredEmbellish06_Harvested = value; } }
	
    public int  RequiredXGoldFromEmbellishAny { get { return mRequiredXGoldFromEmbellishAny; } set { this.mRequiredXGoldFromEmbellishAny = value; } }
	
    public int  RequiredXGoldFromEmbellish01 { get { return mRequiredXGoldFromEmbellish01; } set { this.mRequiredXGoldFromEmbellish01 = value; } }
	
    public int  RequiredXGoldFromEmbellish02 { get { return mRequiredXGoldFromEmbellish02; } set { this.mRequiredXGoldFromEmbellish02 = value; } }
	
    public int  RequiredXGoldFromEmbellish03 { get { return mRequiredXGoldFromEmbellish03; } set { this.mRequiredXGoldFromEmbellish03 = value; } }
	
    public int  RequiredXGoldFromEmbellish04 { get { return mRequiredXGoldFromEmbellish04; } set { this.mRequiredXGoldFromEmbellish04 = value; } }
	
    public int  RequiredXGoldFromEmbellish05 { get { return mRequiredXGoldFromEmbellish05; } set { this.mRequiredXGoldFromEmbellish05 = value; } }
	
    public int  RequiredXGoldFromEmbellish06 { get { return mRequiredXGoldFromEmbellish06; } set { this.mRequiredXGoldFromEmbellish06 = value; } }
	
    public int  RequiredNomadDealerPaid { get { return mRequiredNomadDealerPaid; } set { this.mRequiredNomadDealerPaid = value; } }
	
    public int  RequiredNomadDealerPaidInGold { get { return mRequiredNomadDealerPaidInGold; } set { this.mRequiredNomadDealerPaidInGold = value; } }
	
    public int  RequiredNomadDealerPaidInStone { get { return mRequiredNomadDealerPaidInStone; } set { this.mRequiredNomadDealerPaidInStone = value; } }
	
    public int  RequiredXGoldNomadDealer { get { return mRequiredXGoldNomadDealer; } set { this.mRequiredXGoldNomadDealer = value; } }
	
    public int  RequiredXStoneNomadDealer { get { return mRequiredXStoneNomadDealer; } set { this.mRequiredXStoneNomadDealer = value; } }

    /// <summary>
    /// Backing fields for the requirement properties, all zero until a property setter assigns
    /// them.
    /// </summary>
    int  mRequiredGold = 0;
    int  mRequiredStone = 0;
    int  mRequiredJoy = 0;
    int  mRequiredBuilder = 0;
    int  mRequiredPriest = 0;
    int  mRequiredHouseLevel1_0 = 0;
    int  mRequiredHouseLevel1_1 = 0;
    int  mRequiredHouseLevel1_2 = 0;
    int  mRequiredHouseLevel1_3 = 0;
    int  mRequiredHouseLevel2_0 = 0;
    int  mRequiredHouseLevel2_1 = 0;
    int  mRequiredHouseLevel2_2 = 0;
    int  mRequiredHouseLevel2_3 = 0;
    int  mRequiredHouseLevel3_0 = 0;
    int  mRequiredHouseLevel3_1 = 0;
    int  mRequiredHouseLevel3_2 = 0;
    int  mRequiredHouseLevel3_3 = 0;
    int  mRequiredHouseLevel4_0 = 0;
    int  mRequiredHouseLevel4_1 = 0;
    int  mRequiredHouseLevel4_2 = 0;
    int  mRequiredHouseLevel4_3 = 0;
    int  mRequiredSpecialBuilding = 0;
    int  mRequiredQuarry = 0;
    int  mRequiredMarket = 0;
    int  mRequiredBank = 0;
    int  mRequiredWindmill = 0;
    int  mRequiredEmbellishAny = 0;
    int  mRequiredEmbellish01 = 0;
    int  mRequiredEmbellish02 = 0;
    int  mRequiredEmbellish03 = 0;
    int  mRequiredEmbellish04 = 0;
    int  mRequiredEmbellish05 = 0;
    int  mRequiredEmbellish06 = 0;
    int  mRequiredZeroResource = 0;
    int  mRequiredFirstSpruceUp = 0;
    int  mRequiredSecondSpruceUp = 0;
    int  mRequiredBridgesRepaired = 0;
    int  mRequiredRockObstacle = 0;
    int  mRequiredNomad = 0;
    int  mRequiredFoodEgg = 0;
    int  mRequiredFastEgg = 0;
    int  mRequiredSlowEgg = 0;
    int  mRequiredStoneEgg = 0;
    int  mRequiredBeartrapPlant = 0;
    int  mRequiredTreasure = 0;
    int  mRequiredObjectBuilding = 0;
    int  mRequiredHiddenTreasure = 0;
    int  mRequiredThiefCleared = 0;
    int  mRequiredPortActivated = 0;
    int  mRequiredCrocodileCleared = 0;
    int  mRequiredSaberToothFed = 0;
    int  mRequiredMarketDeal = 0;
    int  mRequiredPortDeal = 0;
    int  mRequiredAnyEgg = 0;
    int  mRequiredXGoldFromMarket = 0;
    int  mRequiredXGoldFromBank = 0;
    int  mRequiredEmbellishAny_Harvested = 0;
    int  mRequiredEmbellish01_Harvested = 0;
    int  mRequiredEmbellish02_Harvested = 0;
    int  mRequiredEmbellish03_Harvested = 0;
    int  mRequiredEmbellish04_Harvested = 0;
    int  mRequiredEmbellish05_Harvested = 0;
    int  mRequiredEmbellish06_Harvested = 0;
    int  mRequiredXGoldFromEmbellishAny = 0;
    int  mRequiredXGoldFromEmbellish01 = 0;
    int  mRequiredXGoldFromEmbellish02 = 0;
    int  mRequiredXGoldFromEmbellish03 = 0;
    int  mRequiredXGoldFromEmbellish04 = 0;
    int  mRequiredXGoldFromEmbellish05 = 0;
    int  mRequiredXGoldFromEmbellish06 = 0;
    int  mRequiredNomadDealerPaid = 0;
    int  mRequiredNomadDealerPaidInGold = 0;
    int  mRequiredNomadDealerPaidInStone = 0;
    int  mRequiredXGoldNomadDealer = 0;
    int  mRequiredXStoneNomadDealer = 0;
	
	/// <summary>
	/// Description keys whose label shows percentage progress instead of a count.
	/// UpdateRemainingCount fills the list and looks up mDescription in it.
	/// </summary>
	List<string> mObjectiveWithPercent = new List<string>();	
	
	/// <summary>
	/// Restates the field defaults: empty description, every requirement zero, no completion
	/// started, and type Build until Init decides otherwise through DetermineObjectiveActionType.
	/// </summary>
	public Objective()
	{	
		mDescription = string.Empty;
				
		mRequiredGold = 0;
		mRequiredStone = 0;
		mRequiredJoy = 0;
		mRequiredBuilder = 0;
		mRequiredPriest = 0;
		mRequiredHouseLevel1_0 = 0;
		mRequiredHouseLevel1_1 = 0;
		mRequiredHouseLevel1_2 = 0;
		mRequiredHouseLevel1_3 = 0;
		mRequiredHouseLevel2_0 = 0;
		mRequiredHouseLevel2_1 = 0;
		mRequiredHouseLevel2_2 = 0;
		mRequiredHouseLevel2_3 = 0;
		mRequiredHouseLevel3_0 = 0;
		mRequiredHouseLevel3_1 = 0;
		mRequiredHouseLevel3_2 = 0;
		mRequiredHouseLevel3_3 = 0;
		mRequiredHouseLevel4_0 = 0;
		mRequiredHouseLevel4_1 = 0;
		mRequiredHouseLevel4_2 = 0;
		mRequiredHouseLevel4_3 = 0;
		mRequiredSpecialBuilding = 0;
		mRequiredQuarry = 0;
		mRequiredMarket = 0;
		mRequiredBank = 0;
		mRequiredWindmill = 0;
		mRequiredEmbellishAny = 0;
		mRequiredEmbellish01 = 0;
		mRequiredEmbellish02 = 0;
		mRequiredEmbellish03 = 0;
		mRequiredEmbellish04 = 0;
		mRequiredEmbellish05 = 0;
		mRequiredEmbellish06 = 0;
		mRequiredZeroResource = 0;
		mRequiredFirstSpruceUp = 0;
		mRequiredSecondSpruceUp = 0;
		mRequiredBridgesRepaired = 0;
		mRequiredRockObstacle = 0;
		mRequiredNomad = 0;
		mRequiredFoodEgg = 0;
		mRequiredFastEgg = 0;
		mRequiredSlowEgg = 0;
		mRequiredStoneEgg = 0;
		mRequiredBeartrapPlant = 0;
		mRequiredTreasure = 0;
		mRequiredObjectBuilding = 0;
		mRequiredHiddenTreasure = 0;
		mRequiredThiefCleared = 0;
		mRequiredPortActivated = 0;
		mRequiredCrocodileCleared = 0;
		mRequiredSaberToothFed = 0;
		mRequiredMarketDeal = 0;
		mRequiredPortDeal = 0;
		mRequiredAnyEgg = 0;
		mRequiredXGoldFromMarket = 0;
		mRequiredXGoldFromBank = 0;
		mRequiredEmbellishAny_Harvested = 0;
		mRequiredEmbellish01_Harvested = 0;
		mRequiredEmbellish02_Harvested = 0;
		mRequiredEmbellish03_Harvested = 0;
		mRequiredEmbellish04_Harvested = 0;
		mRequiredEmbellish05_Harvested = 0;
		mRequiredEmbellish06_Harvested = 0;
		mRequiredXGoldFromEmbellishAny = 0;
		mRequiredXGoldFromEmbellish01 = 0;
		mRequiredXGoldFromEmbellish02 = 0;
		mRequiredXGoldFromEmbellish03 = 0;
		mRequiredXGoldFromEmbellish04 = 0;
		mRequiredXGoldFromEmbellish05 = 0;
		mRequiredXGoldFromEmbellish06 = 0;
		mRequiredNomadDealerPaid = 0;
		mRequiredNomadDealerPaidInGold = 0;
		mRequiredNomadDealerPaidInStone = 0;
		mRequiredXGoldNomadDealer = 0;
		mRequiredXStoneNomadDealer = 0;
		
		ObjectiveCompletionStartedOrCompleted = false;
		
		mObjectiveType = ObjectiveType.Build;
		
		
	}
		
    /// <summary>
    /// Scans the requirement fields in a fixed priority order and returns the first nonzero one, or
    /// 0 when none is set. Init stores the result as mRequiredCount. Resources come first, so an
    /// objective that sets gold 100 and one quarry yields 100.
    /// </summary>
    public int  FirstRequiredValue
	{
        get {
            if (mRequiredGold != 0)
			{
                return this.mRequiredGold;
			}
            if (mRequiredStone != 0)
			{
                return this.mRequiredStone;
			}
            if (mRequiredJoy != 0)
			{
                return this.mRequiredJoy;
			}
            if (mRequiredBuilder != 0)
			{
                return this.mRequiredBuilder;
			}
            if (mRequiredPriest != 0)
			{
                return this.mRequiredPriest;
			}
            if (mRequiredHouseLevel1_0 != 0)
			{
                return this.mRequiredHouseLevel1_0;
			}
            if (mRequiredHouseLevel1_1 != 0)
			{
                return this.mRequiredHouseLevel1_1;
			}
            if (mRequiredHouseLevel1_2 != 0)
			{
                return this.mRequiredHouseLevel1_2;
			}
            if (mRequiredHouseLevel1_3 != 0)
			{
                return this.mRequiredHouseLevel1_3;
			}
            if (mRequiredHouseLevel2_0 != 0)
			{
                return this.mRequiredHouseLevel2_0;
			}
            if (mRequiredHouseLevel2_1 != 0)
			{
                return this.mRequiredHouseLevel2_1;
			}
            if (mRequiredHouseLevel2_2 != 0)
			{
                return this.mRequiredHouseLevel2_2;
			}
            if (mRequiredHouseLevel2_3 != 0)
			{
                return this.mRequiredHouseLevel2_3;
			}
            if (mRequiredHouseLevel3_0 != 0)
			{
                return this.mRequiredHouseLevel3_0;
			}
            if (mRequiredHouseLevel3_1 != 0)
			{
                return this.mRequiredHouseLevel3_1;
			}
            if (mRequiredHouseLevel3_2 != 0)
			{
                return this.mRequiredHouseLevel3_2;
			}
            if (mRequiredHouseLevel3_3 != 0)
			{
                return this.mRequiredHouseLevel3_3;
			}
            if (mRequiredHouseLevel4_0 != 0)
			{
                return this.mRequiredHouseLevel4_0;
			}
            if (mRequiredHouseLevel4_1 != 0)
			{
                return this.mRequiredHouseLevel4_1;
			}
            if (mRequiredHouseLevel4_2 != 0)
			{
                return this.mRequiredHouseLevel4_2;
			}
            if (mRequiredHouseLevel4_3 != 0)
			{
                return this.mRequiredHouseLevel4_3;
			}
            if (mRequiredSpecialBuilding != 0)
			{
                return this.mRequiredSpecialBuilding;
			}
            if (mRequiredQuarry != 0)
			{
                return this.mRequiredQuarry;
			}
            if (mRequiredMarket != 0)
			{
                return this.mRequiredMarket;
			}
            if (mRequiredBank != 0)
			{
                return this.mRequiredBank;
			}
            if (mRequiredWindmill != 0)
			{
                return this.mRequiredWindmill;
			}
			
            // For the any-embellishment requirement, the result is the sum of the six individual
            // embellishment fields, not mRequiredEmbellishAny itself. For example, Embellish01 = 2
            // and Embellish04 = 1 returns 3.
            if (mRequiredEmbellishAny != 0)
			{
                return this.mRequiredEmbellish01 +this.mRequiredEmbellish02 +this.mRequiredEmbellish03 +this.mRequiredEmbellish04 +this.mRequiredEmbellish05 +this.mRequiredEmbellish06;
			}
            if (mRequiredEmbellish01 != 0)
			{
                return this.mRequiredEmbellish01;
			}
            if (mRequiredEmbellish02 != 0)
			{
                return this.mRequiredEmbellish02;
			}
            if (mRequiredEmbellish03 != 0)
			{
                return this.mRequiredEmbellish03;
			}
            if (mRequiredEmbellish04 != 0)
			{
                return this.mRequiredEmbellish04;
			}
            if (mRequiredEmbellish05 != 0)
			{
                return this.mRequiredEmbellish05;
			}
            if (mRequiredEmbellish06 != 0)
			{
                return this.mRequiredEmbellish06;
			}
            if (mRequiredFirstSpruceUp != 0)
			{
                return this.mRequiredFirstSpruceUp;
			}
            if (mRequiredSecondSpruceUp != 0)
			{
                return this.mRequiredSecondSpruceUp;
			}
            if (mRequiredBridgesRepaired != 0)
			{
                return this.mRequiredBridgesRepaired;
			}
            if (mRequiredRockObstacle != 0)
			{
                return this.mRequiredRockObstacle;
			}
            if (mRequiredNomad != 0)
			{
                return this.mRequiredNomad;
			}
            if (mRequiredFoodEgg != 0)
			{
                return this.mRequiredFoodEgg;
			}
            if (mRequiredFastEgg != 0)
			{
                return this.mRequiredFastEgg;
			}
            if (mRequiredSlowEgg != 0)
			{
                return this.mRequiredSlowEgg;
			}
            if (mRequiredStoneEgg != 0)
			{
                return this.mRequiredStoneEgg;
			}
            if (mRequiredBeartrapPlant != 0)
			{
                return this.mRequiredBeartrapPlant;
			}
            
			// Treasure is tested before HiddenTreasure and ObjectBuilding here, which is not the
			// order FirstRequiredEventType uses.
			if (mRequiredTreasure != 0)
			{
                return this.mRequiredTreasure;
			}
			
            if (mRequiredHiddenTreasure != 0)
			{
                return this.mRequiredHiddenTreasure;
			}
            if (mRequiredObjectBuilding != 0)
			{
                return this.mRequiredObjectBuilding;
			}
            if (mRequiredThiefCleared != 0)
			{
                return this.mRequiredThiefCleared;
			}
            if (mRequiredSaberToothFed != 0)
			{
                return this.mRequiredSaberToothFed;
			}
            if (mRequiredPortActivated != 0)
			{
                return this.mRequiredPortActivated;
			}
            if (mRequiredCrocodileCleared != 0)
			{
                return this.mRequiredCrocodileCleared;
			}
            if (mRequiredMarketDeal != 0)
			{
                return this.mRequiredMarketDeal;
			}
            if (mRequiredPortDeal != 0)
			{
                return this.mRequiredPortDeal;
			}
            if (mRequiredAnyEgg != 0)
			{
                return this.mRequiredAnyEgg;
			}
            if (mRequiredXGoldFromMarket != 0)
			{
                return this.mRequiredXGoldFromMarket;
			}
            if (mRequiredXGoldFromBank != 0)
			{
                return this.mRequiredXGoldFromBank;
			}
            if (mRequiredEmbellishAny_Harvested != 0)
			{
                return this.mRequiredEmbellishAny_Harvested;
			}
            if (mRequiredEmbellish01_Harvested != 0)
			{
                return this.mRequiredEmbellish01_Harvested;
			}
            if (mRequiredEmbellish02_Harvested != 0)
			{
                return this.mRequiredEmbellish02_Harvested;
			}
            if (mRequiredEmbellish03_Harvested != 0)
			{
                return this.mRequiredEmbellish03_Harvested;
			}
            if (mRequiredEmbellish04_Harvested != 0)
			{
                return this.mRequiredEmbellish04_Harvested;
			}
            if (mRequiredEmbellish05_Harvested != 0)
			{
                return this.mRequiredEmbellish05_Harvested;
			}
            if (mRequiredEmbellish06_Harvested != 0)
			{
                return this.mRequiredEmbellish06_Harvested;
			}
            if (mRequiredXGoldFromEmbellishAny != 0)
			{
                return this.mRequiredXGoldFromEmbellishAny;
			}
            if (mRequiredXGoldFromEmbellish01 != 0)
			{
                return this.mRequiredXGoldFromEmbellish01;
			}
            if (mRequiredXGoldFromEmbellish02 != 0)
			{
                return this.mRequiredXGoldFromEmbellish02;
			}
            if (mRequiredXGoldFromEmbellish03 != 0)
			{
                return this.mRequiredXGoldFromEmbellish03;
			}
            if (mRequiredXGoldFromEmbellish04 != 0)
			{
                return this.mRequiredXGoldFromEmbellish04;
			}
            if (mRequiredXGoldFromEmbellish05 != 0)
			{
                return this.mRequiredXGoldFromEmbellish05;
			}
            if (mRequiredXGoldFromEmbellish06 != 0)
			{
                return this.mRequiredXGoldFromEmbellish06;
			}
            if (mRequiredNomadDealerPaid != 0)
			{
                return this.mRequiredNomadDealerPaid;
			}
            if (mRequiredNomadDealerPaidInGold != 0)
			{
                return this.mRequiredNomadDealerPaidInGold;
			}
            if (mRequiredNomadDealerPaidInStone != 0)
			{
                return this.mRequiredNomadDealerPaidInStone;
			}
            if (mRequiredXGoldNomadDealer != 0)
			{
                return this.mRequiredXGoldNomadDealer;
			}
            if (mRequiredXStoneNomadDealer != 0)
			{
                return this.mRequiredXStoneNomadDealer;
			}
            
			// The zero-resource requirement is checked only after every other field, so it
			// supplies the count only when nothing else is set.
			if (mRequiredZeroResource != 0)
			{
                return this.mRequiredZeroResource;
			}
			// With no requirement set, Init stores 0 and the objective becomes Others, so
			// UpdateRemainingCount hides the label.
			return 0;

        }
    }
	
	/// <summary>
	/// Returns the building type of the first nonzero house, quarry, market, bank or
	/// single-embellishment requirement, or BuildingTypeID.None if there is none. House fields map
	/// as LevelN_M to HouseNN_State(M+1); for example, RequiredHouseLevel2_0 gives House02_State1.
	/// Resources, special buildings, RequiredPort and EmbellishAny have no entry here, so they
	/// never make an objective Build.
	/// </summary>
	public BuildingTypeID FirstRequiredBuildingType {
	
		get {		
            if (mRequiredHouseLevel1_0 != 0)
			{
                return BuildingTypeID.House01_State1;
			}
            if (mRequiredHouseLevel1_1 != 0)
			{
                return BuildingTypeID.House01_State2;
			}
            if (mRequiredHouseLevel1_2 != 0)
			{
                return BuildingTypeID.House01_State3;
			}
            if (mRequiredHouseLevel1_3 != 0)
			{
                return BuildingTypeID.House01_State4;
			}
            if (mRequiredHouseLevel2_0 != 0)
			{
                return BuildingTypeID.House02_State1;
			}
            if (mRequiredHouseLevel2_1 != 0)
			{
                return BuildingTypeID.House02_State2;
			}
            if (mRequiredHouseLevel2_2 != 0)
			{
                return BuildingTypeID.House02_State3;
			}
            if (mRequiredHouseLevel2_3 != 0)
			{
                return BuildingTypeID.House02_State4;
			}
            if (mRequiredHouseLevel3_0 != 0)
			{
                return BuildingTypeID.House03_State1;
			}
            if (mRequiredHouseLevel3_1 != 0)
			{
                return BuildingTypeID.House03_State2;
			}
            if (mRequiredHouseLevel3_2 != 0)
			{
                return BuildingTypeID.House03_State3;
			}
            if (mRequiredHouseLevel3_3 != 0)
			{
                return BuildingTypeID.House03_State4;
			}
            if (mRequiredHouseLevel4_0 != 0)
			{
                return BuildingTypeID.House04_State1;
			}
            if (mRequiredHouseLevel4_1 != 0)
			{
                return BuildingTypeID.House04_State2;
			}
            if (mRequiredHouseLevel4_2 != 0)
			{
                return BuildingTypeID.House04_State3;
			}
            if (mRequiredHouseLevel4_3 != 0)
			{
                return BuildingTypeID.House04_State4;
			}
            if (mRequiredQuarry != 0)
			{
                return BuildingTypeID.Quarry;
			}
            if (mRequiredMarket != 0)
			{
                return BuildingTypeID.Market;
			}
            if (mRequiredBank != 0)
			{
                return BuildingTypeID.Bank;
			}
            if (mRequiredEmbellish01 != 0)
			{
                return BuildingTypeID.Embelish01;
			}
            if (mRequiredEmbellish02 != 0)
			{
                return BuildingTypeID.Embelish02;
			}
            if (mRequiredEmbellish03 != 0)
			{
                return BuildingTypeID.Embelish03;
			}
            if (mRequiredEmbellish04 != 0)
			{
                return BuildingTypeID.Embelish04;
			}
            if (mRequiredEmbellish05 != 0)
			{
                return BuildingTypeID.Embelish05;
			}
            if (mRequiredEmbellish06 != 0)
			{
                return BuildingTypeID.Embelish06;
			}
			
			return BuildingTypeID.None;
		}
		
		}
	
	
	
	/// <summary>
	/// Returns the event for the first nonzero event-counter requirement, checked from bridges down
	/// to the nomad dealer fields. BridgeRepaired is both the first match and the fallback when no
	/// event field is set, and DetermineObjectiveActionType reads that value as no event.
	/// </summary>
	public ObjectiveEventManager.ObjectiveEvent FirstRequiredEventType
	{
		
		
		get {
			
            if (mRequiredBridgesRepaired != 0)
			{
				return ObjectiveEventManager.ObjectiveEvent.BridgeRepaired;

			}
            if (mRequiredRockObstacle != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.RockDemolished;
			}
            if (mRequiredNomad != 0)
            {
               return            ObjectiveEventManager.ObjectiveEvent.CarnivorousPlantFed;
			}
            if (mRequiredFoodEgg != 0)
            {
               return            ObjectiveEventManager.ObjectiveEvent.FoodEggProduced;
			}
            if (mRequiredFastEgg != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.FastEggProduced;
			}
            if (mRequiredSlowEgg != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.SlowEggProduced;
			}
            if (mRequiredStoneEgg != 0)
            {
                return            ObjectiveEventManager.ObjectiveEvent.StoneEggProduced;
			}
            if (mRequiredBeartrapPlant != 0)
            {
               return            ObjectiveEventManager.ObjectiveEvent.BeartrapPlantFound;
			}
            
			if (mRequiredTreasure != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.TreasureFound;
			}
			
            if (mRequiredObjectBuilding != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.ObjectBuildingCollected;
			}
            if (mRequiredHiddenTreasure != 0)
            {
               return            ObjectiveEventManager.ObjectiveEvent.HidenTreasureFound;
			}
            if (mRequiredThiefCleared != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.SaberToothCleared;
			}

            if (mRequiredPortActivated != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.PortActivated;
			}
            if (mRequiredMarketDeal != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.MarketDeal;
			}
            
			if (mRequiredPortDeal != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.PortDeal;
			}

			if (mRequiredCrocodileCleared != 0)
				{
                return ObjectiveEventManager.ObjectiveEvent.CrocodileCleared;
				}
            
			if (mRequiredAnyEgg != 0)
            {
                return            ObjectiveEventManager.ObjectiveEvent.AnyEggProduced;
			}
            if (mRequiredXGoldFromMarket != 0)
            {
                return ObjectiveEventManager.ObjectiveEvent.XGoldFromMarket;
			}
            if (mRequiredXGoldFromBank != 0)
            {
               return            ObjectiveEventManager.ObjectiveEvent.XGoldFromTemple;
			}
            if (mRequiredEmbellishAny_Harvested != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.EmbellishAny_Harvested;
			}
            if (mRequiredEmbellish01_Harvested != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.Embellish01_Harvested;
			}
            if (mRequiredEmbellish02_Harvested != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.Embellish02_Harvested;
			}
            if (mRequiredEmbellish03_Harvested != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.Embellish03_Harvested;
			}
            if (mRequiredEmbellish04_Harvested != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.Embellish04_Harvested;
			}
            if (mRequiredEmbellish05_Harvested != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.Embellish05_Harvested;
			}
            if (mRequiredEmbellish06_Harvested != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.Embellish06_Harvested;
			}
            // These entries go through the public properties, which read the same backing fields
            // as the direct checks above.
            if (RequiredXGoldFromEmbellishAny != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XGoldFromEmbellishAny;
			}
            if (RequiredXGoldFromEmbellish01 != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XGoldFromEmbellish01;
			}
            if (RequiredXGoldFromEmbellish02 != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XGoldFromEmbellish02;
			}
            if (RequiredXGoldFromEmbellish03 != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XGoldFromEmbellish03;
			}
            if (RequiredXGoldFromEmbellish04 != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XGoldFromEmbellish04;
			}
            if (RequiredXGoldFromEmbellish05 != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XGoldFromEmbellish05;
			}
            if (RequiredXGoldFromEmbellish06 != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XGoldFromEmbellish06;
			}
            if (RequiredNomadDealerPaid != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.NomadDealerPaid;
			}
            if (RequiredNomadDealerPaidInGold != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.NomadDealerPaidInGold;
			}
            if (RequiredNomadDealerPaidInStone != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.NomadDealerPaidInStone;
			}
            if (RequiredXGoldNomadDealer != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XGoldNomadDealer;
			}
            if (RequiredXStoneNomadDealer != 0)
			{
                return ObjectiveEventManager.ObjectiveEvent.XStoneNomadDealer;
			}
			return ObjectiveEventManager.ObjectiveEvent.BridgeRepaired;
		}
	}
	
    public void  UnLock()
	{
        this.mLocked = false;
    }
	
    public bool  IsLocked()
	{
        return mLocked;
    }
	
    /// <summary>
    /// True only after the delay has passed and all trails have landed. It turns false again as
    /// soon as Update finds a requirement unmet.
    /// </summary>
    public bool  IsCompleted()
	{
        return mIsCompleted;
    }
	/// <summary>
	/// Call this after the requirement properties are set and before the first Update, which reads
	/// mRequiredType and mRequiredCount to build the label. Type and count come from separate
	/// priority scans, so they are sure to describe the same requirement when a single field is
	/// nonzero. For example, three of RequiredHouseLevel1_0 gives Build, House01_State1 and a count
	/// of 3.
	/// </summary>
	public void Init()
	{
		DetermineObjectiveActionType();
		if (mObjectiveType == ObjectiveType.Event)
			mRequiredType = (int)FirstRequiredEventType;
		else
			mRequiredType = (int)FirstRequiredBuildingType;
		mRequiredCount = FirstRequiredValue;
	}
	
	/// <summary>
	/// Measures how long all requirements have held. While it runs, completion has started but has
	/// not yet been confirmed.
	/// </summary>
	Timer mCompletedTimer = new Timer();
    public void  Update()
	{
		// The label is created here rather than in Init, so Init does not depend on the objective
		// text mesh having been assigned.
		if (mFirstFrame)
		{
			UpdateInitialObjectiveText();
			mFirstFrame = false;
		}
		
		// Advanced every frame before the checks below query it.
		mCompletedTimer.Update();
		
		// Label tracking runs only while completion is neither pending nor reached, so no progress
		// trails start once the timer is running.
		if (!mCompletedTimer.IsTimerRunning() && !mIsCompleted)
		{
			UpdateObjectiveText();
		}
		
        // Every requirement must hold at once, and each is a >= comparison. The embellishment
        // total and the twelve-term special-building total are compared with the any-embellishment
        // and special-building requirements. Zero-resource passes when unset, or when gold and
        // stone are both exactly 0. Each spruce check turns a bool into 1 or 0, so only 0 and 1
        // are meaningful spruce requirements.
        if (ResourceManager.Instance().GetGold() >= mRequiredGold
            && ResourceManager.Instance().GetStone() >= mRequiredStone
            && ResourceManager.Instance().GetJoy() >= mRequiredJoy
            && ResourceManager.Instance().GetBuilders() >= mRequiredBuilder
            && ResourceManager.Instance().GetPriests() >= mRequiredPriest
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House01_State1) >= mRequiredHouseLevel1_0
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House01_State2) >= mRequiredHouseLevel1_1
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House01_State3) >= mRequiredHouseLevel1_2
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House01_State4) >= mRequiredHouseLevel1_3
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House02_State1) >= mRequiredHouseLevel2_0
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House02_State2) >= mRequiredHouseLevel2_1
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House02_State3) >= mRequiredHouseLevel2_2
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House02_State4) >= mRequiredHouseLevel2_3
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House03_State1) >= mRequiredHouseLevel3_0
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House03_State2) >= mRequiredHouseLevel3_1
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House03_State3) >= mRequiredHouseLevel3_2
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House03_State4) >= mRequiredHouseLevel3_3
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House04_State1) >= mRequiredHouseLevel4_0
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House04_State2) >= mRequiredHouseLevel4_1
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House04_State3) >= mRequiredHouseLevel4_2
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House04_State4) >= mRequiredHouseLevel4_3
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Quarry) >= mRequiredQuarry
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Market) >= mRequiredMarket
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Bank) >= mRequiredBank
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings01_state4) >= mRequiredWindmill
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish01) >= mRequiredEmbellish01
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish02) >= mRequiredEmbellish02
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish03) >= mRequiredEmbellish03
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish04) >= mRequiredEmbellish04
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish05) >= mRequiredEmbellish05
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish06) >= mRequiredEmbellish06
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish01) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish02) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish03) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish04) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish05) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Embelish06) >= mRequiredEmbellishAny
            && ((mRequiredZeroResource == 0) || (mRequiredZeroResource > 0 && ResourceManager.Instance().GetGold() == 0 && ResourceManager.Instance().GetStone() == 0))
            && Convert.ToInt32(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_FirstSet) >= mRequiredFirstSpruceUp
            && Convert.ToInt32(CharacterManager.Instance().GetCurrentSpruceType() == SpruceType.SpruceType_SecondSet) >= mRequiredSecondSpruceUp
            && ObjectiveEventManager.Instance().EventBridgeRepaired >= mRequiredBridgesRepaired
            && ObjectiveEventManager.Instance().EventRockDemolished >= mRequiredRockObstacle
            && ObjectiveEventManager.Instance().EventCarnivorousPlantFed >= mRequiredNomad
            && ObjectiveEventManager.Instance().EventFoodEggProduced >= mRequiredFoodEgg
            && ObjectiveEventManager.Instance().EventFastEggProduced >= mRequiredFastEgg
            && ObjectiveEventManager.Instance().EventSlowEggProduced >= mRequiredSlowEgg
            && ObjectiveEventManager.Instance().EventStoneEggProduced >= mRequiredStoneEgg
            && ObjectiveEventManager.Instance().EventBeartrapPlantFound >= mRequiredBeartrapPlant
            && ObjectiveEventManager.Instance().EventTreasureFound >= mRequiredTreasure
            && ObjectiveEventManager.Instance().EventObjectBuildingCollected >= mRequiredObjectBuilding
            && ObjectiveEventManager.Instance().EventHiddenTreasureFound >= mRequiredHiddenTreasure
            && ObjectiveEventManager.Instance().EventSaberToothCleared >= mRequiredThiefCleared
            && ObjectiveEventManager.Instance().EventPortActivated >= mRequiredPortActivated
            && ObjectiveEventManager.Instance().EventCrocodileCleared >= mRequiredCrocodileCleared
            && ObjectiveEventManager.Instance().EventSaberToothFed >= mRequiredSaberToothFed
            && ObjectiveEventManager.Instance().EventMarketDeal >= mRequiredMarketDeal
            && ObjectiveEventManager.Instance().EventPortDeal >= mRequiredPortDeal
            && ObjectiveEventManager.Instance().EventAnyEggProduced >= mRequiredAnyEgg
            && ObjectiveEventManager.Instance().EventXGoldFromMarket >= mRequiredXGoldFromMarket
            && ObjectiveEventManager.Instance().EventXGoldFromTemple >= mRequiredXGoldFromBank
            && ObjectiveEventManager.Instance().EventEmbellishAny_Harvested >= mRequiredEmbellishAny_Harvested
            && ObjectiveEventManager.Instance().EventEmbellish01_Harvested >= mRequiredEmbellish01_Harvested
            && ObjectiveEventManager.Instance().EventEmbellish02_Harvested >= mRequiredEmbellish02_Harvested
            && ObjectiveEventManager.Instance().EventEmbellish03_Harvested >= mRequiredEmbellish03_Harvested
            && ObjectiveEventManager.Instance().EventEmbellish04_Harvested >= mRequiredEmbellish04_Harvested
            && ObjectiveEventManager.Instance().EventEmbellish05_Harvested >= mRequiredEmbellish05_Harvested
            && ObjectiveEventManager.Instance().EventEmbellish06_Harvested >= mRequiredEmbellish06_Harvested
            && ObjectiveEventManager.Instance().EventXGoldFromEmbellishAny >= mRequiredXGoldFromEmbellishAny
            && ObjectiveEventManager.Instance().EventXGoldFromEmbellish01 >= mRequiredXGoldFromEmbellish01
            && ObjectiveEventManager.Instance().EventXGoldFromEmbellish02 >= mRequiredXGoldFromEmbellish02
            && ObjectiveEventManager.Instance().EventXGoldFromEmbellish03 >= mRequiredXGoldFromEmbellish03
            && ObjectiveEventManager.Instance().EventXGoldFromEmbellish04 >= mRequiredXGoldFromEmbellish04
            && ObjectiveEventManager.Instance().EventXGoldFromEmbellish05 >= mRequiredXGoldFromEmbellish05
            && ObjectiveEventManager.Instance().EventXGoldFromEmbellish06 >= mRequiredXGoldFromEmbellish06
            && ObjectiveEventManager.Instance().EventNomadDealerPaid >= mRequiredNomadDealerPaid
            && ObjectiveEventManager.Instance().EventNomadDealerPaidInGold >= mRequiredNomadDealerPaidInGold
            && ObjectiveEventManager.Instance().EventNomadDealerPaidInStone >= mRequiredNomadDealerPaidInStone
            && ObjectiveEventManager.Instance().EventXGoldNomadDealer >= mRequiredXGoldNomadDealer
            && ObjectiveEventManager.Instance().EventXStoneNomadDealer >= mRequiredXStoneNomadDealer
            && BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings01_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings02_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings03_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings04_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings05_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings06_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings07_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings08_state5) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings09_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings10_state4) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.special_buildings11_state5) + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.stone_extractor01_state2) >= mRequiredSpecialBuilding)
        {
            if (!mIsCompleted)
            {
                // The flag is set right away, while mIsCompleted waits for the delay and for the
                // trails below.
                ObjectiveCompletionStartedOrCompleted = true;
                mCompletedTimer.startTime();
            }
        }
        else
        {
            // Any failed requirement cancels a pending completion and revokes a finished one.
            // Stopping and zeroing the timer makes a later success start the delay from zero.
            ObjectiveCompletionStartedOrCompleted = false;
            mIsCompleted = false;
            mCompletedTimer.resetTime();
            mCompletedTimer.stopTime();
        }
		
		// A trail still flying while completion is under way suppresses the completion trail. For
		// example, the final building's trail starts in UpdateObjectiveText just before the timer
		// starts this same frame, so this flag gets set.
		if (mCompletedTimer.IsTimerRunning() && mPendingFeedback != 0)
		{
			mDontDisplaycompletionFeedback = true;
		}
		
		// Completion is confirmed only after the delay has passed and every progress trail has
		// landed, so the label reaches its final value first.
		if ( mCompletedTimer.IsTimerRunning()
			&& mCompletedTimer.getTime() > COMPLETION_DELAY  && mPendingFeedback == 0)
		{
			if (!mDontDisplaycompletionFeedback)
			{				
				// The trail runs from just left of the objective text to 5 units past its rendered
				// right edge. The y coordinates are negated, as in the other trail calls.
				Vector3 objPos = mObjectiveTextMesh.transform.position;
				
				TrailEffect trail = new TrailEffect();
				trail.Init(50, -800, new Vector2(objPos.x, -objPos.y + 7), new Vector2(objPos.x + mObjectiveTextMesh.renderer.bounds.size.x+5, -objPos.y + 2), TrailEffect.Type.Default);
			}
			AudioManager.PlaySFXWithHandle("014_task_update", false, false);	
			// The timer is stopped on completion, so the branch above does not fire again until
			// the requirements fail and succeed anew.
			mIsCompleted = true;
			mCompletedTimer.resetTime();
			mCompletedTimer.stopTime();
		}
    }
	
	/// <summary>
	/// Creates the label and fills it with the live remaining count, without a trail. For example,
	/// if three quarries are required and one is built, 3 - 1 = 2, so mRemainingCount becomes 2 and
	/// the label shows 2. For Others, the count stays equal to mRequiredCount.
	/// </summary>
	void UpdateInitialObjectiveText()
	{
		CreateRemainingCountLabel();
		
		int remainingCount = mRequiredCount;
		if (mObjectiveType == ObjectiveType.Build)
		{
			remainingCount = mRequiredCount - BuildingManager.Instance().GetBuildingCount((BuildingTypeID)mRequiredType);
		}
		else if (mObjectiveType == ObjectiveType.Event)
		{
			remainingCount = mRequiredCount - ObjectiveEventManager.Instance().GetEventCount((ObjectiveEventManager.ObjectiveEvent)mRequiredType);
		}
		
		mRemainingCount = remainingCount;
		UpdateRemainingCount(remainingCount);
	}

	/// <summary>
	/// Build takes precedence whenever any building-type requirement is set. An event requirement
	/// other than the BridgeRepaired fallback makes the objective Event. Everything else, including
	/// resource-only and special-building objectives, is Others.
	/// </summary>
	void DetermineObjectiveActionType()
	{
		if (FirstRequiredBuildingType != BuildingTypeID.None)
		{
			mObjectiveType = ObjectiveType.Build;
		}
		else if (FirstRequiredEventType != ObjectiveEventManager.ObjectiveEvent.BridgeRepaired)
		{
			mObjectiveType = ObjectiveType.Event;
		}
		else
			mObjectiveType = ObjectiveType.Others;
	}
	
	/// <summary>
	/// Compares the live remaining count with the shown count plus the trails in flight. A change
	/// that the pending trails cannot explain updates the label at once. Otherwise, progress starts
	/// a trail through ShowFeedback, and the label steps down only when that trail ends. Others
	/// objectives are left untouched.
	/// </summary>
	void UpdateObjectiveText()
	{
		int remainingCount = 0;		
		if (mObjectiveType == ObjectiveType.Build)
		{
			remainingCount = mRequiredCount - BuildingManager.Instance().GetBuildingCount((BuildingTypeID)mRequiredType);
			// Remaining rose beyond what is shown, for example because a required building was
			// removed. With shown 1, pending 0 and live 2, the check 2 > 1 holds, so the label
			// jumps to live minus pending, which is 2.
			if (remainingCount > mRemainingCount + mPendingFeedback)
			{
				mRemainingCount = remainingCount - mPendingFeedback;
				UpdateRemainingCount(mRemainingCount);
			} else if (remainingCount != mRemainingCount && mRequiredCount != remainingCount) // Objective made some progress.
			{
				// The last needed building starts a trail only while the completion timer is idle.
				if (remainingCount == 0)
				{
					if (!mCompletedTimer.IsTimerRunning())
						ShowFeedback();
				} else if (remainingCount + mPendingFeedback < mRemainingCount)
				{
					// Example trace: required 3, shown 2, pending 0, live 1. Since 1 + 0 < 2, one
					// trail starts and pending becomes 1. On the next frame 1 + 1 < 2 fails, so no
					// second trail is sent for the same building. When the trail lands, EndTrail
					// shows 1.
					ShowFeedback();
				}
			}
		} 
		else if (mObjectiveType == ObjectiveType.Event)
		{
			remainingCount = mRequiredCount - ObjectiveEventManager.Instance().GetEventCount((ObjectiveEventManager.ObjectiveEvent)mRequiredType);
			// For events, a drop below shown plus pending updates the label directly. For example,
			// with required 5 and shown 3, the counter rising from 2 to 3 gives live 2 < 3, so the
			// label shows 2 with no trail.
			if (remainingCount < mRemainingCount + mPendingFeedback)
			{
				mRemainingCount = remainingCount - mPendingFeedback;
				UpdateRemainingCount(mRemainingCount);
			} else if (remainingCount != mRemainingCount && mRequiredCount != remainingCount) // Objective made some progress.
			{
				if (remainingCount == 0)
				{
					if (!mCompletedTimer.IsTimerRunning())
						ShowFeedback();
				} else if (remainingCount + mPendingFeedback < mRemainingCount)
				{
					ShowFeedback();
				}
			}
		}
	}
	
	/// <summary>
	/// Sends a trail from the most recent building of mRequiredType to the label and counts it as
	/// pending. If no such building is found, nothing is sent and pending stays unchanged, so
	/// EndTrail never steps the label down for that progress.
	/// </summary>
	void ShowFeedback()
	{
		Building lastBuilding = BuildingManager.Instance().GetLastBuildingByType((BuildingTypeID)mRequiredType);
		if (lastBuilding != null)
		{
			new TrailEffect()
				{
					// EndTrail runs when this trail finishes and balances the increment below.
					endTrailDelegate = EndTrail
				}.Init(400, -800, lastBuilding.GetCenterPositionWithOffset2(), new Vector2(mRemainingTextMesh.transform.position.x, -mRemainingTextMesh.transform.position.y), TrailEffect.Type.Objective);
			++mPendingFeedback;
		}
	}
	
	/// <summary>
	/// Detaches itself from the trail, releases one pending slot, and lowers the shown count by one
	/// before redrawing it. Update cannot confirm completion until pending returns to zero.
	/// </summary>
	void EndTrail(TrailEffect trail)
	{
		trail.endTrailDelegate = null;
		--mPendingFeedback;
		UpdateRemainingCount(--mRemainingCount);
	}
		
	void CreateRemainingCountLabel()
	{		
		// The label is built from the OBJ_MORE_NEEDED locale entry. It is blanked, given a fixed
		// color, and placed 5 units right of the objective text's rendered width, aligned near the
		// text's bottom, with a z offset of -800.
		GameObject go = LocalizationManager.CreateTextMeshFromLocale("OBJ_MORE_NEEDED", "TextLithosBlack");
		mRemainingTextMesh = go.GetComponent<TextMesh>();
		
		mRemainingTextMesh.text = " ";
		mRemainingTextMesh.transform.position = mObjectiveTextMesh.transform.position
			+ new Vector3(mObjectiveTextMesh.renderer.bounds.size.x + 5, -mObjectiveTextMesh.renderer.bounds.size.y + mRemainingTextMesh.renderer.bounds.size.y - 3, -800);
		mRemainingTextMesh.renderer.material.color = new Color(0.9f, 0.76f, 0.13f);
	}
	
	/// <summary>
	/// Counts of zero or less hide the label. Otherwise the label stays blank while nothing has
	/// been achieved, that is, while remaining equals mRequiredCount. It shows a percentage for
	/// descriptions found in mObjectiveWithPercent and the remaining count for all others.
	/// </summary>
	void UpdateRemainingCount(int remainingCount)
	{
		mObjectiveWithPercent.Add("OBJ_Market_Money");
		mObjectiveWithPercent.Add("OBJ_Bank_Money");
		mObjectiveWithPercent.Add("OBJ_Market_Money_PLU");
		mObjectiveWithPercent.Add("OBJ_Bank_Money_PLU");
		mObjectiveWithPercent.Add("OBJ_Market_Deal");
		mObjectiveWithPercent.Add("OBJ_Market_Deal_PLU");
		mObjectiveWithPercent.Add("OBJ_Gold_Any_Tree");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_1");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_2");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_3");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_4");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_5");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_6");
		mObjectiveWithPercent.Add("OBJ_Gold_Any_Tree_PLU");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_1_PLU");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_2_PLU");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_3_PLU");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_4_PLU");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_5_PLU");
		mObjectiveWithPercent.Add("OBJ_Gold_Tree_6_PLU");
		
		if (remainingCount <= 0)
		{
			mRemainingTextMesh.renderer.enabled = false;
		}
		else
		{
			mRemainingTextMesh.renderer.enabled = true;
			if(mObjectiveWithPercent.Contains(mDescription))
			{
				string percent = LocalizationManager.GetLocalizedText("OBJ_MORE_NEEDED_PERCENT").str;
				
				// Progress is shown as a floored percentage. For example, required 500 and
				// remaining 200 gives floor(300 * 100 / 500) = 60, which replaces %% in the
				// localized text.
				if(remainingCount != mRequiredCount)
					mRemainingTextMesh.text = percent.Replace("%%", Mathf.Floor((mRequiredCount-remainingCount)*100f/mRequiredCount).ToString());			
				else				
					mRemainingTextMesh.text = " ";
			}
			else
			{
				string needed = LocalizationManager.GetLocalizedText("OBJ_MORE_NEEDED").str;
				// In the plain form, %% becomes the remaining count; for example, a remaining
				// count of 2 reads as 2 more needed.
				if(remainingCount != mRequiredCount)
					mRemainingTextMesh.text = needed.Replace("%%", remainingCount.ToString());				
				else				
					mRemainingTextMesh.text = " ";
			}
			
			// Re-anchors the label after its text changes, since the label's own height enters the
			// vertical offset. It uses the same offsets as CreateRemainingCountLabel, but with a z
			// offset of 0.
			mRemainingTextMesh.transform.position = mObjectiveTextMesh.transform.position
				+ new Vector3(mObjectiveTextMesh.renderer.bounds.size.x + 5, -mObjectiveTextMesh.renderer.bounds.size.y + mRemainingTextMesh.renderer.bounds.size.y - 3, 0);
			
		}
	}
}
