/*
 * Keeps running totals of gameplay events behind one lazily created instance, so every caller that
 * goes through Instance() updates and reads the same counters. Callers raise a total through the
 * OnEvent methods, either by one per call or by a signed amount they pass in. They read it back
 * through the matching property or through GetEventCount with an ObjectiveEvent key. A few totals
 * are never stored and are summed from their parts on each read. Serialize flattens every stored
 * total into one string on the current save profile, and Deserialize reads that string back by
 * position, so the two must change together.
 */
using System;

public class ObjectiveEventManager
{
    /// <summary>
    /// Keys for GetEventCount. Most members map to one field, but AnyEggProduced,
    /// EmbellishAny_Harvested, XGoldFromEmbellishAny and NomadDealerPaid map to sums of several
    /// fields. These values are used here only as switch labels and are never written to the save
    /// string, so reordering members does not change saved data in this class.
    /// </summary>
    public enum ObjectiveEvent
    {
        BridgeRepaired,
        RockDemolished,
        CarnivorousPlantFed,
        FoodEggProduced,
        FastEggProduced,
        SlowEggProduced,
        StoneEggProduced,
        BeartrapPlantFound,
        TreasureFound,
        ObjectBuildingCollected,
        HidenTreasureFound,
        SaberToothCleared,
        CrocodileCleared,
        MarketDeal,
        PortDeal,
        AnyEggProduced,
        XGoldFromMarket,
        XGoldFromTemple,
        PortActivated,
        EmbellishAny_Harvested,
        Embellish01_Harvested,
        Embellish02_Harvested,
        Embellish03_Harvested,
        Embellish04_Harvested,
        Embellish05_Harvested,
        Embellish06_Harvested,
        XGoldFromEmbellishAny,
        XGoldFromEmbellish01,
        XGoldFromEmbellish02,
        XGoldFromEmbellish03,
        XGoldFromEmbellish04,
        XGoldFromEmbellish05,
        XGoldFromEmbellish06,
        NomadDealerPaid,
        NomadDealerPaidInGold,
        NomadDealerPaidInStone,
        XGoldNomadDealer,
        XStoneNomadDealer,
    }
    
    /// <summary>
    /// Each field is a running total that starts at zero. The XGold, XStone, Embellish0N_Harvested
    /// and NomadDealerPaidIn totals grow by a caller-supplied amount; the rest grow by one per
    /// call. There are no setters, so the totals change only through Init, the OnEvent methods and
    /// Deserialize.
    /// </summary>
    private int mEventBridgeRepaired;
    private int mEventRockDemolished;
    private int mEventCarnivorousPlantFed;
    private int mEventFoodEggProduced;
    private int mEventFastEggProduced;
    private int mEventSlowEggProduced;
    private int mEventStoneEggProduced;
    private int mEventBeartrapPlantFound;
    private int mEventTreasureFound;
    private int mEventObjectBuildingCollected;
    private int mEventHiddenTreasureFound;
    private int mEventSaberToothCleared;
    private int mEventCrocodileCleared;
    /// <summary>
    /// Has no ObjectiveEvent member, so GetEventCount cannot return it. It is read through
    /// EventSaberToothFed and is saved and loaded like the other totals.
    /// </summary>
    private int mEventSaberToothFed;
    private int mEventMarketDeal;
    private int mEventPortDeal;
    private int mEventXGoldFromMarket;
    private int mEventXGoldFromTemple;
    private int mEventPortActivated;
    private int mEventEmbellish01_Harvested;
    private int mEventEmbellish02_Harvested;
    private int mEventEmbellish03_Harvested;
    private int mEventEmbellish04_Harvested;
    private int mEventEmbellish05_Harvested;    
    private int mEventEmbellish06_Harvested;
    private int mEventXGoldFromEmbellish01;
    private int mEventXGoldFromEmbellish02;
    private int mEventXGoldFromEmbellish03;
    private int mEventXGoldFromEmbellish04;
    private int mEventXGoldFromEmbellish05;    
    private int mEventXGoldFromEmbellish06;
    private int mEventNomadDealerPaidInGold;
    private int mEventNomadDealerPaidInStone;
    private int mEventXGoldNomadDealer;
    private int mEventXStoneNomadDealer;
    
    #region Singleton
	/// <summary>
	/// Private, so the only way to get an object is Instance(), and Init zeroes every counter on
	/// the new object.
	/// </summary>
	private ObjectiveEventManager ()
	{
        Init();
	}
	
	/// <summary>
	/// The shared instance, which stays null until the first Instance() call.
	/// </summary>
	private static ObjectiveEventManager mObjectiveEventManager = null;	
	/// <summary>
	/// Creates the object on the first call and returns that same object afterwards, so totals
	/// recorded by one caller are visible to every other caller.
	/// </summary>
	public static ObjectiveEventManager Instance ()
	{
		if(mObjectiveEventManager == null)
		{
			mObjectiveEventManager = new ObjectiveEventManager();
		}
		return mObjectiveEventManager;
	}
    #endregion

    /// <summary>
    /// Zeroes every stored total. Because it is public, calling it on the existing instance resets
    /// progress in place, and a Serialize that follows would overwrite the saved string with all
    /// zeros.
    /// </summary>
    public void Init ()
    {
        mEventBridgeRepaired = 0;
        mEventRockDemolished = 0;
        mEventCarnivorousPlantFed = 0;
        mEventFoodEggProduced = 0;
        mEventFastEggProduced = 0;
        mEventSlowEggProduced = 0;
        mEventStoneEggProduced = 0;
        mEventBeartrapPlantFound = 0;
        mEventTreasureFound = 0;
        mEventObjectBuildingCollected = 0;
        mEventHiddenTreasureFound = 0;
        mEventSaberToothCleared = 0;
        mEventCrocodileCleared = 0;
        mEventSaberToothFed = 0;
        mEventMarketDeal = 0;
        mEventPortDeal = 0;
        mEventXGoldFromMarket = 0;
        mEventXGoldFromTemple = 0;
        mEventPortActivated = 0;
        mEventEmbellish01_Harvested = 0;
        mEventEmbellish02_Harvested = 0;
        mEventEmbellish03_Harvested = 0;
        mEventEmbellish04_Harvested = 0;
        mEventEmbellish05_Harvested = 0;    
        mEventEmbellish06_Harvested = 0;
        mEventXGoldFromEmbellish01 = 0;
        mEventXGoldFromEmbellish02 = 0;
        mEventXGoldFromEmbellish03 = 0;
        mEventXGoldFromEmbellish04 = 0;
        mEventXGoldFromEmbellish05 = 0;
        mEventXGoldFromEmbellish06 = 0;
        mEventNomadDealerPaidInGold = 0;
        mEventNomadDealerPaidInStone = 0;
        mEventXGoldNomadDealer = 0;
        mEventXStoneNomadDealer = 0;
    }
    
    /// <summary>
    /// Counter-style handler: each call adds exactly one, so the total equals the number of calls
    /// since the last Init or Deserialize. The handlers below without a parameter work the same
    /// way.
    /// </summary>
    public void OnEventBridgeRepaired ()
    {
        mEventBridgeRepaired++;
    }
    
    public void OnEventRockDemolished ()
    {
        mEventRockDemolished++;
    }
    
    public void OnEventCarnivorousPlantFed ()
    {
        mEventCarnivorousPlantFed++;
    }
    
    public void OnEventFoodEggProduced ()
    {
        mEventFoodEggProduced++;
    }
    
    public void OnEventFastEggProduced ()
    {
        mEventFastEggProduced++;
    }
    
    public void OnEventSlowEggProduced ()
    {
        mEventSlowEggProduced++;
    }
    
    public void OnEventStoneEggProduced ()
    {
        mEventStoneEggProduced++;
    }
    
    public void OnEventBeartrapPlantFound ()
    {
        mEventBeartrapPlantFound++;
    }
    
    public void OnEventTreasureFound ()
    {
        mEventTreasureFound++;
    }
    
    public void OnEventObjectBuildingCollected ()
    {
        mEventObjectBuildingCollected++;
    }
    
    public void OnEventHiddenTreasureFound ()
    {
        mEventHiddenTreasureFound++;
    }
    
    public void OnEventSaberToothCleared ()
    {
        mEventSaberToothCleared++;
    }
    
    public void OnEventPortActivated ()
    {
        mEventPortActivated++;
    }
    
    public void OnEventCrocodileCleared ()
    {
        mEventCrocodileCleared++;
    }
    
    /// <summary>
    /// Raises the only total that has no ObjectiveEvent key.
    /// </summary>
    public void OnEventSaberToothFed ()
    {
        mEventSaberToothFed++;
    }
    
    public void OnEventMarketDeal ()
    {
        mEventMarketDeal++;
    }
    
    public void OnEventPortDeal ()
    {
        mEventPortDeal++;
    }
    
    /// <summary>
    /// Amount-style handler: the argument is added as is, so a negative variation lowers the total
    /// and zero leaves it unchanged. For example, calls with 50 and then 30 leave the total at 80.
    /// A sum past int.MaxValue wraps to a negative value under C#'s default unchecked arithmetic.
    /// </summary>
    public void OnEventXGoldFromMarket (int variation)
    {
        mEventXGoldFromMarket += variation;
    }
    
    public void OnEventXGoldFromTemple (int variation)
    {
        mEventXGoldFromTemple += variation;
    }
    
    /// <summary>
    /// Despite the harvested wording, these handlers add the passed amount rather than one.
    /// EventEmbellishAny_Harvested therefore sums amounts, not numbers of calls.
    /// </summary>
    public void OnEventEmbellish01_Harvested (int variation)
    {
        mEventEmbellish01_Harvested += variation;
    }
    
    public void OnEventEmbellish02_Harvested (int variation)
    {
        mEventEmbellish02_Harvested += variation;
    }
    
    public void OnEventEmbellish03_Harvested (int variation)
    {
        mEventEmbellish03_Harvested += variation;
    }
    
    public void OnEventEmbellish04_Harvested (int variation)
    {
        mEventEmbellish04_Harvested += variation;
    }
    
    public void OnEventEmbellish05_Harvested (int variation)
    {
        mEventEmbellish05_Harvested += variation;
    }

    public void OnEventEmbellish06_Harvested (int variation)
    {
        mEventEmbellish06_Harvested += variation;
    }
    
    public void OnEventXGoldFromEmbellish01 (int variation)
    {
        mEventXGoldFromEmbellish01 += variation;
    }
    
    public void OnEventXGoldFromEmbellish02 (int variation)
    {
        mEventXGoldFromEmbellish02 += variation;
    }
    
    public void OnEventXGoldFromEmbellish03 (int variation)
    {
        mEventXGoldFromEmbellish03 += variation;
    }
    
    public void OnEventXGoldFromEmbellish04 (int variation)
    {
        mEventXGoldFromEmbellish04 += variation;
    }
    
    public void OnEventXGoldFromEmbellish05 (int variation)
    {
        mEventXGoldFromEmbellish05 += variation;
    }
    
    public void OnEventXGoldFromEmbellish06 (int variation)
    {
        mEventXGoldFromEmbellish06 += variation;
    }
    
    /// <summary>
    /// The paid-in-gold and paid-in-stone totals also take amounts. Their sum forms
    /// EventNomadDealerPaid and the NomadDealerPaid key, so calls with 100 and then 40 read back as
    /// 140, not as two payments.
    /// </summary>
    public void OnEventNomadDealerPaidInGold (int variation)
    {
        mEventNomadDealerPaidInGold += variation;
    }
    
    public void OnEventNomadDealerPaidInStone (int variation)
    {
        mEventNomadDealerPaidInStone += variation;
    }
    
    /// <summary>
    /// These gold and stone totals are kept apart from the paid-in totals and are not part of
    /// EventNomadDealerPaid.
    /// </summary>
    public void OnEventXGoldNomadDealer (int variation)
    {
        mEventXGoldNomadDealer += variation;
    }
    
    public void OnEventXStoneNomadDealer (int variation)
    {
        mEventXStoneNomadDealer += variation;
    }
    
    /// <summary>
    /// Read-only views of the stored totals. The Any properties and EventNomadDealerPaid compute
    /// their sums on every read and have no field of their own.
    /// </summary>
    public int EventBridgeRepaired { get { return mEventBridgeRepaired; } }
    public int EventRockDemolished { get { return mEventRockDemolished; } }
    public int EventCarnivorousPlantFed { get { return mEventCarnivorousPlantFed; } }
    public int EventFoodEggProduced { get { return mEventFoodEggProduced; } }
    public int EventFastEggProduced { get { return mEventFastEggProduced; } }
    public int EventSlowEggProduced { get { return mEventSlowEggProduced; } }
    public int EventStoneEggProduced { get { return mEventStoneEggProduced; } }
    public int EventBeartrapPlantFound { get { return mEventBeartrapPlantFound; } }
    public int EventTreasureFound { get { return mEventTreasureFound; } }
    public int EventObjectBuildingCollected { get { return mEventObjectBuildingCollected; } }
    public int EventHiddenTreasureFound { get { return mEventHiddenTreasureFound; } }
    public int EventSaberToothCleared { get { return mEventSaberToothCleared; } }
    public int EventPortActivated { get { return mEventPortActivated; } }
    public int EventCrocodileCleared { get { return mEventCrocodileCleared; } }
    public int EventSaberToothFed { get { return mEventSaberToothFed; } }
    public int EventMarketDeal { get { return mEventMarketDeal; } }
    public int EventPortDeal { get { return mEventPortDeal; } }
    /// <summary>
    /// Sum of the four egg totals: food 2, fast 1, slow 0 and stone 3 gives 6. The same sum is
    /// repeated in GetEventCount, so adding an egg kind means updating both places and also
    /// Serialize and Deserialize.
    /// </summary>
    public int EventAnyEggProduced { get { return mEventFoodEggProduced + mEventFastEggProduced + mEventSlowEggProduced + mEventStoneEggProduced; } }
    public int EventXGoldFromMarket { get { return mEventXGoldFromMarket; } }
    public int EventXGoldFromTemple { get { return mEventXGoldFromTemple; } }
    /// <summary>
    /// Sum of the six harvested amounts; the EmbellishAny_Harvested case in GetEventCount repeats
    /// this sum.
    /// </summary>
    public int EventEmbellishAny_Harvested { get { return mEventEmbellish01_Harvested + mEventEmbellish02_Harvested + mEventEmbellish03_Harvested + mEventEmbellish04_Harvested + mEventEmbellish05_Harvested + mEventEmbellish06_Harvested; } }
    public int EventEmbellish01_Harvested { get { return mEventEmbellish01_Harvested; } }
    public int EventEmbellish02_Harvested { get { return mEventEmbellish02_Harvested; } }
    public int EventEmbellish03_Harvested { get { return mEventEmbellish03_Harvested; } }
    public int EventEmbellish04_Harvested { get { return mEventEmbellish04_Harvested; } }
    public int EventEmbellish05_Harvested { get { return mEventEmbellish05_Harvested; } }    
    public int EventEmbellish06_Harvested { get { return mEventEmbellish06_Harvested; } }
    /// <summary>
    /// Sum of the six embellish gold totals, kept in step with the XGoldFromEmbellishAny case in
    /// GetEventCount.
    /// </summary>
    public int EventXGoldFromEmbellishAny { get { return mEventXGoldFromEmbellish01 + mEventXGoldFromEmbellish02 + mEventXGoldFromEmbellish03 + mEventXGoldFromEmbellish04 + mEventXGoldFromEmbellish05 + mEventXGoldFromEmbellish06; } }
    public int EventXGoldFromEmbellish01 { get { return mEventXGoldFromEmbellish01; } }
    public int EventXGoldFromEmbellish02 { get { return mEventXGoldFromEmbellish02; } }
    public int EventXGoldFromEmbellish03 { get { return mEventXGoldFromEmbellish03; } }
    public int EventXGoldFromEmbellish04 { get { return mEventXGoldFromEmbellish04; } }
    public int EventXGoldFromEmbellish05 { get { return mEventXGoldFromEmbellish05; } }    
    public int EventXGoldFromEmbellish06 { get { return mEventXGoldFromEmbellish06; } }
    /// <summary>
    /// Adds the two amount totals, so the result is in the units the callers passed, not a count of
    /// payments.
    /// </summary>
    public int EventNomadDealerPaid { get { return mEventNomadDealerPaidInGold + mEventNomadDealerPaidInStone; } }
    public int EventNomadDealerPaidInGold { get { return mEventNomadDealerPaidInGold; } }
    public int EventNomadDealerPaidInStone { get { return mEventNomadDealerPaidInStone; } }
    public int EventXGoldNomadDealer { get { return mEventXGoldNomadDealer; } }
    public int EventXStoneNomadDealer { get { return mEventXStoneNomadDealer; } }
    
    /// <summary>
    /// Writes each stored total as decimal text, joined by ':::' with no separator after the last
    /// value, which gives 35 values and 34 separators. With the bridge total at 2, the rock total
    /// at 5 and all others at zero, the string begins '2:::5:::0:::' and ends in '0'. The order
    /// here differs from the field declarations: hidden treasure comes before object building, and
    /// port activated follows saber tooth cleared. Deserialize reads by position, so any change to
    /// this order or count must be mirrored there, or strings saved earlier will be read into the
    /// wrong fields.
    /// </summary>
    public void Serialize ()
    {
        string tokenizedProgression = string.Empty;
        tokenizedProgression += mEventBridgeRepaired.ToString() + ":::";
        tokenizedProgression += mEventRockDemolished.ToString() + ":::";
        tokenizedProgression += mEventCarnivorousPlantFed.ToString() + ":::";        
        tokenizedProgression += mEventFoodEggProduced.ToString() + ":::";
        tokenizedProgression += mEventFastEggProduced.ToString() + ":::";
        tokenizedProgression += mEventSlowEggProduced.ToString() + ":::";
        tokenizedProgression += mEventStoneEggProduced.ToString() + ":::";
        tokenizedProgression += mEventBeartrapPlantFound.ToString() + ":::";
        tokenizedProgression += mEventTreasureFound.ToString() + ":::";
        tokenizedProgression += mEventHiddenTreasureFound.ToString() + ":::";
        tokenizedProgression += mEventObjectBuildingCollected.ToString() + ":::";        
        tokenizedProgression += mEventSaberToothCleared.ToString() + ":::";      
        tokenizedProgression += mEventPortActivated.ToString() + ":::";
        tokenizedProgression += mEventCrocodileCleared.ToString() + ":::";
        tokenizedProgression += mEventSaberToothFed.ToString() + ":::";
        tokenizedProgression += mEventMarketDeal.ToString() + ":::";
        tokenizedProgression += mEventPortDeal.ToString() + ":::";        
        tokenizedProgression += mEventXGoldFromMarket.ToString() + ":::";
        tokenizedProgression += mEventXGoldFromTemple.ToString() + ":::";        
        tokenizedProgression += mEventEmbellish01_Harvested.ToString() + ":::";
        tokenizedProgression += mEventEmbellish02_Harvested.ToString() + ":::";
        tokenizedProgression += mEventEmbellish03_Harvested.ToString() + ":::";
        tokenizedProgression += mEventEmbellish04_Harvested.ToString() + ":::";
        tokenizedProgression += mEventEmbellish05_Harvested.ToString() + ":::";        
        tokenizedProgression += mEventEmbellish06_Harvested.ToString() + ":::";
        tokenizedProgression += mEventXGoldFromEmbellish01.ToString() + ":::";
        tokenizedProgression += mEventXGoldFromEmbellish02.ToString() + ":::";
        tokenizedProgression += mEventXGoldFromEmbellish03.ToString() + ":::";
        tokenizedProgression += mEventXGoldFromEmbellish04.ToString() + ":::";
        tokenizedProgression += mEventXGoldFromEmbellish05.ToString() + ":::";        
        tokenizedProgression += mEventXGoldFromEmbellish06.ToString() + ":::";
        tokenizedProgression += mEventNomadDealerPaidInGold.ToString() + ":::";
        tokenizedProgression += mEventNomadDealerPaidInStone.ToString() + ":::";
        tokenizedProgression += mEventXGoldNomadDealer.ToString() + ":::";        
        // The last value has no trailing separator, so splitting yields exactly 35 tokens and no
        // empty one at the end.
        tokenizedProgression += mEventXStoneNomadDealer.ToString();
        // Only assigns the string to the current profile's gameplay state. The profile and its
        // Gameplay object must already exist, because reading a member of a null reference throws.
        SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateObjectiveEvent = tokenizedProgression;
    }
    
    /// <summary>
    /// Reloads every stored total from the profile string and replaces the current values rather
    /// than adding to them. Tokens are taken left to right through the shared index, in exactly the
    /// order Serialize writes them.
    /// </summary>
    public void Deserialize ()
    {
        string myData = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateObjectiveEvent;
        // StringSplitOptions.None keeps empty tokens, so positions stay aligned with what
        // Serialize wrote. A null string throws here. A string with fewer than 35 tokens throws
        // IndexOutOfRangeException partway through, after the earlier fields have already been
        // overwritten. Extra tokens are ignored.
        string[] tokens = myData.Split(new string[] {":::"}, StringSplitOptions.None);
        // Incremented after each read so that each line takes the next token; it ends at 35.
        int index = 0;
        // Each token goes through TypeConverter.ConvertType and is cast to int. That cast is an
        // unboxing, so it succeeds only if the returned object is a boxed int.
        mEventBridgeRepaired = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventRockDemolished = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventCarnivorousPlantFed = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventFoodEggProduced = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventFastEggProduced = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventSlowEggProduced = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventStoneEggProduced = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventBeartrapPlantFound = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventTreasureFound = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        // Uses the same swapped position as Serialize, with hidden treasure before object
        // building.
        mEventHiddenTreasureFound = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventObjectBuildingCollected = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventSaberToothCleared = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        // Port activated is read right after saber tooth cleared, which matches Serialize rather
        // than the field order.
        mEventPortActivated = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventCrocodileCleared = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        // The saber tooth fed total is loaded here even though no enum key exposes it.
        mEventSaberToothFed = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventMarketDeal = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventPortDeal = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventXGoldFromMarket = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventXGoldFromTemple = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventEmbellish01_Harvested = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventEmbellish02_Harvested = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventEmbellish03_Harvested = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventEmbellish04_Harvested = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventEmbellish05_Harvested = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));        
        mEventEmbellish06_Harvested = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventXGoldFromEmbellish01 = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventXGoldFromEmbellish02 = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventXGoldFromEmbellish03 = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventXGoldFromEmbellish04 = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventXGoldFromEmbellish05 = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));        
        mEventXGoldFromEmbellish06 = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventNomadDealerPaidInGold = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventNomadDealerPaidInStone = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
        mEventXGoldNomadDealer = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));        
        // The 35th token. Its position must stay last to match the value Serialize writes without
        // a separator.
        mEventXStoneNomadDealer = (int)TypeConverter.ConvertType(tokens[index++], typeof(int));
    }

    /// <summary>
    /// Returns the total for one enum key. Keys that map to one field return that field, and the
    /// four aggregate keys add their parts on each call, matching the Any properties and
    /// EventNomadDealerPaid. Every named member has a case, so the default is reached only by a
    /// value cast from an int outside the enum.
    /// </summary>
    public int GetEventCount (ObjectiveEvent id)
    {
        switch (id)
        {
        case ObjectiveEvent.BridgeRepaired:
            return mEventBridgeRepaired;
        case ObjectiveEvent.RockDemolished:
            return mEventRockDemolished;
        case ObjectiveEvent.CarnivorousPlantFed:
            return mEventCarnivorousPlantFed;
        case ObjectiveEvent.FoodEggProduced:
            return mEventFoodEggProduced;
        case ObjectiveEvent.FastEggProduced:
            return mEventFastEggProduced;
        case ObjectiveEvent.SlowEggProduced:
            return mEventSlowEggProduced;
        case ObjectiveEvent.StoneEggProduced:
            return mEventStoneEggProduced;
        case ObjectiveEvent.BeartrapPlantFound:
            return mEventBeartrapPlantFound;
        case ObjectiveEvent.TreasureFound:
            return mEventTreasureFound;
        case ObjectiveEvent.ObjectBuildingCollected:
            return mEventObjectBuildingCollected;
        // This enum spelling is the key callers must pass to read the mEventHiddenTreasureFound
        // total.
        case ObjectiveEvent.HidenTreasureFound:
            return mEventHiddenTreasureFound;
        case ObjectiveEvent.SaberToothCleared:
            return mEventSaberToothCleared;
        case ObjectiveEvent.CrocodileCleared:
            return mEventCrocodileCleared;
        case ObjectiveEvent.MarketDeal:
            return mEventMarketDeal;
        case ObjectiveEvent.PortDeal:
            return mEventPortDeal;
        // With food at 2 and the other egg totals at 0, this returns 2; with all four at 1 it
        // returns 4.
        case ObjectiveEvent.AnyEggProduced:
            return mEventFoodEggProduced + mEventFastEggProduced + mEventSlowEggProduced + mEventStoneEggProduced;
        case ObjectiveEvent.XGoldFromMarket:
            return mEventXGoldFromMarket;
        case ObjectiveEvent.XGoldFromTemple:
            return mEventXGoldFromTemple;
        case ObjectiveEvent.PortActivated:
            return mEventPortActivated;
        // Sums amounts rather than call counts, because the harvested handlers add their variation
        // argument.
        case ObjectiveEvent.EmbellishAny_Harvested:
            return mEventEmbellish01_Harvested + mEventEmbellish02_Harvested + mEventEmbellish03_Harvested + mEventEmbellish04_Harvested + mEventEmbellish05_Harvested + mEventEmbellish06_Harvested;
        case ObjectiveEvent.Embellish01_Harvested:
            return mEventEmbellish01_Harvested;
        case ObjectiveEvent.Embellish02_Harvested:
            return mEventEmbellish02_Harvested;
        case ObjectiveEvent.Embellish03_Harvested:
            return mEventEmbellish03_Harvested;
        case ObjectiveEvent.Embellish04_Harvested:
            return mEventEmbellish04_Harvested;
        case ObjectiveEvent.Embellish05_Harvested:
            return mEventEmbellish05_Harvested;        
        case ObjectiveEvent.Embellish06_Harvested:
            return mEventEmbellish06_Harvested;
        case ObjectiveEvent.XGoldFromEmbellishAny:
            return mEventXGoldFromEmbellish01 + mEventXGoldFromEmbellish02 + mEventXGoldFromEmbellish03 + mEventXGoldFromEmbellish04 + mEventXGoldFromEmbellish05 + mEventXGoldFromEmbellish06;
        case ObjectiveEvent.XGoldFromEmbellish01:
            return mEventXGoldFromEmbellish01;
        case ObjectiveEvent.XGoldFromEmbellish02:
            return mEventXGoldFromEmbellish02;
        case ObjectiveEvent.XGoldFromEmbellish03:
            return mEventXGoldFromEmbellish03;
        case ObjectiveEvent.XGoldFromEmbellish04:
            return mEventXGoldFromEmbellish04;
        case ObjectiveEvent.XGoldFromEmbellish05:
            return mEventXGoldFromEmbellish05;        
        case ObjectiveEvent.XGoldFromEmbellish06:
            return mEventXGoldFromEmbellish06;
        // Returns the sum of the gold and stone amounts. The separate XGold and XStone nomad
        // totals are not included.
        case ObjectiveEvent.NomadDealerPaid:
            return mEventNomadDealerPaidInGold + mEventNomadDealerPaidInStone;
        case ObjectiveEvent.NomadDealerPaidInGold:
            return mEventNomadDealerPaidInGold;
        case ObjectiveEvent.NomadDealerPaidInStone:
            return mEventNomadDealerPaidInStone;
        case ObjectiveEvent.XGoldNomadDealer:
            return mEventXGoldNomadDealer;        
        case ObjectiveEvent.XStoneNomadDealer:
            return mEventXStoneNomadDealer;
        default:
            return 0;
        }
    }
}
