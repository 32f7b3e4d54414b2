/// <summary>
/// Defines numbered identifiers for game metrics, split into Integer, Float, String and Event
/// enums, with a Platform enum after the class. Every member has an explicit number, so its value
/// stays fixed even if members are reordered. No number repeats across the four metric enums, so a
/// value alone tells which enum it belongs to. CurrentGroup is one shared constant for the whole
/// set rather than a per-metric value.
/// </summary>
public static class Metrics
{
	//same group can be mixed for different metrics in game, log will sort them out accordingly. NEW group must be use for new set of metrics to avoid confusion
	public const int CurrentGroup = 4;

	/// <summary>
	/// Numbers here are sparse because the other enums fill the gaps: 151, 153 and 154 are Float
	/// members, 152 is String and 173 is Event. A new member needs a number unused in all four
	/// enums.
	/// </summary>
	public enum Integer
	{
		LevelTime                   = 135,
		
		Score_Money_Gained          = 149,

		Bonus_Index_Selected        = 150,
		
		
		Joy_Average                 = 156,
		Joy_Max                     = 157,
		Gold_At_End                 = 158,
		Gold_Spend                  = 159,
		Stone_At_End                = 160,
		Stone_Spend                 = 161,
		
		Bank_Withdrawed             = 164,
		Hidden_treasure_Found       = 165,
		Stuned_Worker               = 166,
		Gold_From_thieves           = 168,
		
		Collectable_Clicked         = 169,
		Collectable_Auto_Used       = 170,
		
		Priest_Queue_Needed         = 172,
		
		MarketDeal1                 = 176,
		MarketDeal2                 = 177,
		MarketDeal3                 = 178,
		MarketBuilded               = 179,
		
		QuarryDeal1                 = 180,
		/// <summary>
		/// QuarryDeal2 is declared separately at 197, so the three quarry deals are numbered 180,
		/// 197 and 182.
		/// </summary>
		QuarryDeal3                 = 182,
		DealerPaidByStone           = 183,
		DealerPaidByGold            = 184,
		
		BankBuilded                 = 185,
		BankGoldWithdraw            = 186,
		BankMaxGold                 = 187,
		BankAverageGoldWithdraw     = 188,
		
		MummySpawned                = 189,
		MummyNearPriest             = 190,
		MummyNearPriestTime         = 191,
		MummyAttackDelayAverage     = 192,
		
		TreasureOpened              = 193,
		
		NomalThievesSpawned         = 194,
		CamelThievesSpawned         = 195,
		CrocoThievesSpawned         = 196,
		
		QuarryDeal2                 = 197,
		
		TreeHarvested               = 198,
		TreeBuilded                 = 199,
		TreeGoldCollected           = 200,
		
		BonusWastedCost             = 202,

        /// <summary>
        /// 210 is declared before 203 to 206, so order in this enum does not follow value and the
        /// last member is not the highest number.
        /// </summary>
        TotalMoneyOwned             = 210,

        ToolTipAppear               = 203,
        PauseMenuOpened             = 204,
        ResumeGamePressed           = 205, 
        CanceledAction              = 206,

        /// <summary>
        /// The thief, worker and priest counters use 407 to 411, next to Event's 403 and 404 banner
        /// values.
        /// </summary>
        ThiefSucceed				= 407,
        ThiefCaughtBefore     		= 408,
        ThiefCaughtAfter      		= 409,

		WorkerHired					= 410,
		PriestHired					= 411
	}

	/// <summary>
	/// Float ids are scattered from 151 to 219 between Integer and Event values rather than forming
	/// a block of their own.
	/// </summary>
	public enum Float
	{
		Bonus_Selection_time          = 151,
		
		Reflexion_Time                = 153,
		ToolTip_Appariton_Time        = 154,

		Tutorial_Average_Time         = 167,//only for tutorial level (WARNING: 6 decimals !!!)
		
		Collectable_Average_Delay     = 171,
		
		First_SpruceUp_Time           = 174,
		Second_SpruceUp_Time          = 175,

		SpecialBuildingStartedTime    = 207,

		CinematiqueSkippedTime        = 212,

		MetagoalDuration              = 218,
		MetagoalTipsDuration          = 219
	}

	public enum String
	{
		Bonus_Used                  = 152
	}

	/// <summary>
	/// Event covers 100 to 148 with gaps at 111 to 113, 135, 136 and 144; 135 is Integer.LevelTime,
	/// and later events are interleaved with the other enums up to 404.
	/// </summary>
	public enum Event
	{
		ApplicationStart			= 100,

		AnimalClicked               = 101,
		BuildingDestroyed           = 102,
		EmbelishDestroyed           = 103,
		
		MarketBuild                 = 104,
		TempleBuild                 = 105,
		PortActivated               = 106,
		
		WokerBought                 = 107,
		PriestBought                = 108,
		
		CamelMountTime              = 109,
		ElephantMountTime           = 110,
		
		
		ActionCancelled             = 114,

		GoldScarabObtained			= 115,

		CatClicked	                = 116,
		
		CutsceneSkip                = 117,
		
		RestartFromPause            = 118,
		RestartFromEarlyPause       = 119,
		
		WorldMapFromPause           = 120,
		GamePaused                  = 121,

		RestartFromEnd              = 122,

		MyCityClicked               = 123,
		
		ContinueYesClicked			= 124,
		ContinueNoClicked			= 125,
		
		ProfileDeleted				= 126,
		ProfileCreated				= 127,
		CreditsClicked				= 128,
		SettingClicked				= 129,
		ProfileChanged				= 130,
		
		SoundVolumeAdjusted         = 131,
		MusicVolumeAdjusted         = 132,
		
		
		WorldMapCinematic           = 133, // Worldmap clicked button
		
		ScenarioSkip                = 134,
		
		LevelProgression            = 137,
		
		RatePromptShown             = 138,
		RatePromptDontAskAgain      = 139,
		RatePromptRemindMeLater     = 140,
		RatePromptAccept            = 141,
		
		FacebookAcceptPost          = 142,
		FacebookRefusePost          = 143,
		
		Score_Gold                  = 145,
		Score_Silver                = 146,
		Score_Bronze                = 147,
		Score_OK                    = 148,

		
		Bonus_Wasted                = 173,
		Bonus_No_Money              = 201,
		
		FacebookPageShown           =  208,
		NewsletterShown             =  209,
		
		FacebookConnect             =  211,
		
		FullCinematicWatched        = 213,
		
		MainMenuFromPause           = 214,
		PlayCinematicFormWolrdMap   = 215,
		MetaGoalFormWorldMap        = 216,
		
		LevelPlayed                 = 217,

		
		BannerShown                 = 403,
		BannerClicked               = 404
    };
}

/// <summary>
/// None is 0, so an unassigned Platform field or default(Platform) reads as None; the other values
/// run 1 to 7 in declaration order.
/// </summary>
public enum Platform
{
    None = 0,
    PC = 1,
    WindowsTool = 2,
    Mac = 3,
    Web = 4,
    iPhone_LD = 5,
    iPhone_HD = 6,
    Android = 7
}
