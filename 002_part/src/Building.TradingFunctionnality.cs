/*
 * Holds the trade behaviour of three building kinds (market, port and treasure) and the text
 * formats used to save and restore their state. The shared trading base tweens and cleans up the
 * trader sprite. The market rolls three stone-for-gold deals from its building info. The port
 * turns configured instance strings into a list of trades, filters them against current limits,
 * picks one at random, animates a ship arriving and leaving, and hands out the reward. Each class
 * writes its fields into one delimited string in Serialize and reads them back by position in
 * Deserialize, so both sides must keep the same field order and separators.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using UnityEngine;

public partial class Building : MonoBehaviour
{
    public abstract partial class TradingFunctionnality : BaseFunctionnality
    {
        /// <summary>
        /// Fades the trader sprite to full opacity over 0.5 s with a linear ease, creating the
        /// sprite first if needed. Each call adds a new UnityTween component to the sprite's
        /// GameObject rather than reusing one.
        /// </summary>
        public void AlphaTweenTrader()
        {
            // The sprite is created here with the argument 0f, so the fade below starts from that
            // state.
            if (mTraderSprite == null)
            {
                InstanciateTradeSprite(0f);
            }
            if (mTraderSprite.color.a <= 1f)
            {
                UnityTween unityTween = mTraderSprite.GetGameObject().AddComponent<UnityTween>();
                unityTween.spriteAlphas = new TweenSpriteAlphaObject[1];
                TweenSpriteAlphaObject tweenSpriteAlphaObject = new TweenSpriteAlphaObject(mTraderSprite);
                tweenSpriteAlphaObject.delay = 0f;
                tweenSpriteAlphaObject.ease = Ease.Linear;
                tweenSpriteAlphaObject.totalTime = 0.5f;
                tweenSpriteAlphaObject.tweenValue = 1f;
                unityTween.spriteAlphas[0] = tweenSpriteAlphaObject;
                unityTween.loopArray = false;
            }
        }

        /// <summary>
        /// Once the trader animation has looped at least twice, it switches to a randomly chosen
        /// "idle_bottom" variant; before that, nothing changes.
        /// </summary>
        public void TradeAvailableAnimComplete()
        {
            if (mTraderSprite != null && mTraderSprite.GetLoopCount() >= 2)
            {
                mTraderSprite.PlayAnimRandom("idle_bottom");
            }
        }

        /// <summary>
        /// The trader sound fades out over 0.1 s before the trader is cleaned up, and only when a
        /// sound handle exists.
        /// </summary>
        public void StopTrade()
        {
            if (mTraderAudio != null)
            {
                AudioManager.FadeOutAndDestroySFX(mTraderAudio, 0.1f);
            }
            CleanTrader();
        }
    }

    /// <summary>
    /// Holds the three market deals as stone-cost/gold pairs plus one flag per deal, and saves them
    /// as a single '|' separated string.
    /// </summary>
    public class MarketTradeInfos
    {
        public int Trade_1_StoneCost;
        public int Trade_1_Gold;
        public int Trade_2_StoneCost;
        public int Trade_2_Gold;
        public int Trade_3_StoneCost;
        public int Trade_3_Gold;

        /// <summary>
        /// One flag per deal; SetUpdatedFlag sets all three together and IsUpdateNeeded reads one
        /// of them by deal number.
        /// </summary>
        protected bool IsTrade1Updated;
        protected bool IsTrade2Updated;
        protected bool IsTrade3Updated;

        /// <summary>
        /// Writes nine fields in a fixed order: the three stone/gold pairs, then the three flags as
        /// "True"/"False". For example, costs 600/900, 400/480 and 1200/2400 with only the first
        /// flag set give "600|900|400|480|1200|2400|True|False|False".
        /// </summary>
        public string Serialize()
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.Append(Trade_1_StoneCost.ToString());
            stringBuilder.Append("|");
            stringBuilder.Append(Trade_1_Gold.ToString());
            stringBuilder.Append("|");
            stringBuilder.Append(Trade_2_StoneCost.ToString());
            stringBuilder.Append("|");
            stringBuilder.Append(Trade_2_Gold.ToString());
            stringBuilder.Append("|");
            stringBuilder.Append(Trade_3_StoneCost.ToString());
            stringBuilder.Append("|");
            stringBuilder.Append(Trade_3_Gold.ToString());
            stringBuilder.Append("|");
            stringBuilder.Append(IsTrade1Updated.ToString());
            stringBuilder.Append("|");
            stringBuilder.Append(IsTrade2Updated.ToString());
            stringBuilder.Append("|");
            stringBuilder.Append(IsTrade3Updated.ToString());
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reads the nine fields back by position, so the input must have at least nine '|' parts
        /// in Serialize's order. int.Parse throws on a non-numeric count, and a shorter string
        /// throws when a missing index is read.
        /// </summary>
        public void Deserialize(string s)
        {
            string[] array = s.Split(new char[] { '|' });
            Trade_1_StoneCost = int.Parse(array[0], CultureInfo.InvariantCulture);
            Trade_1_Gold = int.Parse(array[1], CultureInfo.InvariantCulture);
            Trade_2_StoneCost = int.Parse(array[2], CultureInfo.InvariantCulture);
            Trade_2_Gold = int.Parse(array[3], CultureInfo.InvariantCulture);
            Trade_3_StoneCost = int.Parse(array[4], CultureInfo.InvariantCulture);
            Trade_3_Gold = int.Parse(array[5], CultureInfo.InvariantCulture);
            IsTrade1Updated = (bool)TypeConverter.ConvertType(array[6], typeof(bool));
            IsTrade2Updated = (bool)TypeConverter.ConvertType(array[7], typeof(bool));
            IsTrade3Updated = (bool)TypeConverter.ConvertType(array[8], typeof(bool));
        }

        /// <summary>
        /// Sets the same value on all three deal flags.
        /// </summary>
        public void SetUpdatedFlag(bool updated)
        {
            IsTrade1Updated = updated;
            IsTrade2Updated = updated;
            IsTrade3Updated = updated;
        }

        /// <summary>
        /// Returns the stored flag for deal 1, 2 or 3; any other id returns false.
        /// </summary>
        public bool IsUpdateNeeded(int tradeID)
        {
            switch (tradeID)
            {
                case 1: return IsTrade1Updated;
                case 2: return IsTrade2Updated;
                case 3: return IsTrade3Updated;
            }
            return false;
        }
    }

    /// <summary>
    /// Stores the port's trade offers. TradeInstance keeps the raw configured strings by key,
    /// AllTrade holds the parsed offers, and CurrentTrade is the one offer on display.
    /// </summary>
    public class PortTradeInfos
    {
        /// <summary>
        /// One offer: GiveResourceCount of GiveResourceType is exchanged for ReceiveResourceCount
        /// of ReceiveResourceType.
        /// </summary>
        public struct TradeInfoData
        {
            public ResourceType GiveResourceType;
            public ResourceType ReceiveResourceType;
            public int GiveResourceCount;
            public int ReceiveResourceCount;

            public TradeInfoData(int GivenResourceCount, ResourceType GivenResourceType,
                int ReceivedResourceCount, ResourceType ReceivedResourceType)
            {
                this.GiveResourceType = GivenResourceType;
                this.GiveResourceCount = GivenResourceCount;
                this.ReceiveResourceType = ReceivedResourceType;
                this.ReceiveResourceCount = ReceivedResourceCount;
            }
        }

        /// <summary>
        /// Counts of -1 with type None mark that no trade has been picked yet. This is also the
        /// value Serialize writes before any pick.
        /// </summary>
        private TradeInfoData mCurrentTrade = new TradeInfoData(-1, ResourceType.None, -1, ResourceType.None);
        /// <summary>
        /// Maps instance keys such as INSTANCE_TRADE_PORT_1 to their config nodes; InitAllTradeList
        /// parses these into mAllTrade.
        /// </summary>
        private Dictionary<string, Node> mTradeInstance = new Dictionary<string, Node>();
        private List<TradeInfoData> mAllTrade = new List<TradeInfoData>();

        /// <summary>
        /// Writes the current trade as "count|Type|count|Type", then '*', then every offer in
        /// AllTrade in the same form, joined by '#'. For example,
        /// "5|Stone|1|Priest*5|Stone|1|Priest#10|Food|1|Worker". An empty list leaves nothing after
        /// the '*'.
        /// </summary>
        public string Serialize()
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.Append(mCurrentTrade.GiveResourceCount.ToString());
            stringBuilder.Append('|');
            stringBuilder.Append(mCurrentTrade.GiveResourceType.ToString());
            stringBuilder.Append('|');
            stringBuilder.Append(mCurrentTrade.ReceiveResourceCount.ToString());
            stringBuilder.Append('|');
            stringBuilder.Append(mCurrentTrade.ReceiveResourceType.ToString());
            stringBuilder.Append('*');
            for (int i = 0; i < mAllTrade.Count; i++)
            {
                var item = mAllTrade[i];
                // The '#' goes before every entry except the first, so no separator leads or
                // trails.
                if (i > 0)
                {
                    stringBuilder.Append('#');
                }
                stringBuilder.Append(item.GiveResourceCount.ToString());
                stringBuilder.Append('|');
                stringBuilder.Append(item.GiveResourceType.ToString());
                stringBuilder.Append('|');
                stringBuilder.Append(item.ReceiveResourceCount.ToString());
                stringBuilder.Append('|');
                stringBuilder.Append(item.ReceiveResourceType.ToString());
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reverses Serialize. The part before '*' becomes CurrentTrade, and each '#' chunk after
        /// it becomes an offer. Enum names go through Enum.Parse, which throws on an unknown name.
        /// </summary>
        public void Deserialize(string s)
        {
            string[] array = s.Split(new char[] { '*' });

            // The current trade needs all four '|' parts. A missing part throws, whereas list
            // entries below are skipped instead.
            string[] currentTradeElements = array[0].Split(new char[] { '|' });
            int giveCount = int.Parse(currentTradeElements[0], CultureInfo.InvariantCulture);
            ResourceType giveType = (ResourceType)Enum.Parse(typeof(ResourceType), currentTradeElements[1]);
            int receiveCount = int.Parse(currentTradeElements[2], CultureInfo.InvariantCulture);
            ResourceType receiveType = (ResourceType)Enum.Parse(typeof(ResourceType), currentTradeElements[3]);

            mCurrentTrade = new TradeInfoData(giveCount, giveType, receiveCount, receiveType);

            // New offers are appended to whatever mAllTrade already holds; the list is not cleared
            // here.
            string[] tradeElements = array[1].Split(new char[] { '#' });
            for (int i = 0; i < tradeElements.Length; i++)
            {
                string[] tradeElement = tradeElements[i].Split(new char[] { '|' });
                // Chunks without exactly four parts are skipped. This covers the empty list: ""
                // splits into one chunk with a single part.
                if (tradeElement.Length == 4)
                {
                    int gCount = int.Parse(tradeElement[0], CultureInfo.InvariantCulture);
                    ResourceType gType = (ResourceType)Enum.Parse(typeof(ResourceType), tradeElement[1]);
                    int rCount = int.Parse(tradeElement[2], CultureInfo.InvariantCulture);
                    ResourceType rType = (ResourceType)Enum.Parse(typeof(ResourceType), tradeElement[3]);

                    TradeInfoData newTradeInfo = new TradeInfoData(gCount, gType, rCount, rType);
                    mAllTrade.Add(newTradeInfo);
                }
            }
        }        

        /// <summary>
        /// Read and replaced by RenewPortTrade and ApplyTrade in the port functionality.
        /// </summary>
        public TradeInfoData CurrentTrade
        {
            get { return mCurrentTrade; }
            set { mCurrentTrade = value; }
        }
        public Dictionary<string, Node> TradeInstance
        {
            get { return mTradeInstance; }
        }
        public List<TradeInfoData> AllTrade
        {
            get { return mAllTrade; }
        }

        #region Class Methods

        /// <summary>
        /// transform strings from TradeInstance attributes to actual TradeInfoData.
        /// </summary>
        public void InitAllTradeList()
        {
            mAllTrade.Clear();

            foreach (var key in mTradeInstance.Keys)
            {
                // Values are read as StringNode contents, and empty strings are ignored.
                if ((mTradeInstance[key] as StringNode).stringValue.Length > 0)
                {
                    // Each value must be "count|Type|count|Type", for example "5|Stone|1|Priest";
                    // other shapes are skipped.
                    string[] tradeString = (mTradeInstance[key] as StringNode).stringValue.Split('|');
                    if (tradeString.Length == 4)
                    {
                        TradeInfoData tid = new TradeInfoData();
                        int giveCount = 0;
                        ResourceType giveRessourceType = ResourceType.None;
                        int receiveCount = 0;
                        ResourceType receiveRessourceType = ResourceType.None;

                        // TryParse leaves 0 when the text is not an integer, so such an entry
                        // fails the positive-count check below.
                        int.TryParse(tradeString[0], System.Globalization.NumberStyles.Integer, 
                            System.Globalization.CultureInfo.InvariantCulture, out giveCount);
                        // Enum.Parse throws on a name that is not a ResourceType, so an unknown
                        // type stops the whole rebuild rather than skipping one entry.
                        object givenRessource = System.Enum.Parse(typeof(ResourceType), tradeString[1]);
                        if (givenRessource != null)
                        {
                            giveRessourceType = (ResourceType)givenRessource;
                        }
                        int.TryParse(tradeString[2], System.Globalization.NumberStyles.Integer,
                            System.Globalization.CultureInfo.InvariantCulture, out receiveCount);
                        object receivedRessource = System.Enum.Parse(typeof(ResourceType), tradeString[3]); 
                        if (receivedRessource != null)
                        {
                            receiveRessourceType = (ResourceType)receivedRessource;
                        }

                        // Only entries with both counts above zero and neither type None are kept.
                        // For example, "0|Stone|1|Priest" is dropped, while "5|Stone|1|Priest" is
                        // added.
                        if (giveCount > 0 && giveRessourceType != ResourceType.None
                            && receiveCount > 0 && receiveRessourceType != ResourceType.None)
                        {
                            tid.GiveResourceCount = giveCount;
                            tid.GiveResourceType = giveRessourceType;
                            tid.ReceiveResourceCount = receiveCount;
                            tid.ReceiveResourceType = receiveRessourceType;
                            mAllTrade.Add(tid);
                        }
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Market behaviour. It saves whether a trade is available together with the three rolled
    /// deals, and rerolls those deals from stone stock and per-building percentage tables.
    /// </summary>
    public class TradingMarketFunctionnality : TradingFunctionnality
    {
        /// <summary>
        /// Marked ComplexAttribute like the port's info and timer fields; its state is also written
        /// by Serialize through MarketTradeInfos.Serialize.
        /// </summary>
        [ComplexAttribute]
        MarketTradeInfos mMarketTradeInfo = new MarketTradeInfos();

        public MarketTradeInfos MarketTradeInfo
        {
            get { return mMarketTradeInfo; }
            private set { mMarketTradeInfo = value; }
        }

        public TradingMarketFunctionnality(Building Owner)
            : base(Owner)
        {

        }

        /// <summary>
        /// Produces "&lt;available&gt;$&lt;deals&gt;", for example "True$600|900|...". Splitting on
        /// '$' works because the deals string only uses '|'.
        /// </summary>
        public override string Serialize()
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.Append(mIsTradeAvailable.ToString());
            stringBuilder.Append('$');
            stringBuilder.Append(mMarketTradeInfo.Serialize());
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Expects exactly the two '$' parts written by Serialize: the availability flag, then the
        /// deals string.
        /// </summary>
        public override void Deserialize(string s)
        {
            string[] array = s.Split(new char[] { '$' });
            mIsTradeAvailable = (bool)TypeConverter.ConvertType(array[0], typeof(bool));
            mMarketTradeInfo.Deserialize(array[1]);

        }

        /// <summary>
        /// Places the trader sprite at a fixed offset of (10, 55) from the building's offset
        /// position; the port uses (25, 85).
        /// </summary>
        public override void SetTraderPosition()
        {
            mTraderSprite.SetPosition(mOwner.GetPositionWithOffset2() + new Vector2(10f, 55f));
        }

        /// <summary>
        /// Rolls three new deals. The stone base comes from current stone, clamped between 100 and
        /// the building's StoneCap. Each deal's stone cost is the base times one of three
        /// percentages from its row, and its gold is that cost times one of three multipliers.
        /// Random.Range(0, 3) on ints picks index 0, 1 or 2. For example, base 1200, percentage 0.5
        /// and multiplier 1.5 give 600 stone for 900 gold.
        /// </summary>
        public void UpdateTradeValue()
        {
            (mOwner.mBuildingInfo as MarketBuildingInfo).ShuffleDeals();
            // If GetStone returns an integer, the divide-then-multiply rounds down to a multiple
            // of 100, so 1234 stone becomes 1200.
            float rawTradeValue = ResourceManager.Instance().GetStone() / 100 * 100;
            // Stock below 100 still prices deals from 100, and large stock is held at StoneCap.
            rawTradeValue = Mathf.Clamp(rawTradeValue, 100, (mOwner.mBuildingInfo as MarketBuildingInfo).StoneCap );
            mMarketTradeInfo.Trade_1_StoneCost = Mathf.RoundToInt(rawTradeValue *
                                GetStonePercentage(0)[UnityEngine.Random.Range(0, 3)]);
            mMarketTradeInfo.Trade_1_Gold = Mathf.RoundToInt(mMarketTradeInfo.Trade_1_StoneCost *
                                GetGoldMultiplier(0)[UnityEngine.Random.Range(0, 3)]);
            mMarketTradeInfo.Trade_2_StoneCost = Mathf.RoundToInt(rawTradeValue *
                                GetStonePercentage(1)[UnityEngine.Random.Range(0, 3)]);
            mMarketTradeInfo.Trade_2_Gold = Mathf.RoundToInt(mMarketTradeInfo.Trade_2_StoneCost *
                                GetGoldMultiplier(1)[UnityEngine.Random.Range(0, 3)]);
            mMarketTradeInfo.Trade_3_StoneCost = Mathf.RoundToInt(rawTradeValue *
                                GetStonePercentage(2)[UnityEngine.Random.Range(0, 3)]);
            mMarketTradeInfo.Trade_3_Gold = Mathf.RoundToInt(mMarketTradeInfo.Trade_3_StoneCost *
                                GetGoldMultiplier(2)[UnityEngine.Random.Range(0, 3)]);
        }

        /// <summary>
        /// Builds a 3×3 table whose rows are the Bad, Best and Max stone percentages, and returns
        /// the row that DealsOrder assigns to deal slot level. For example, DealsOrder[0] == 2
        /// gives deal 1 the Max row. The table is rebuilt from building info on every call.
        /// </summary>
        List<float> GetStonePercentage(int level)
        {
            MarketBuildingInfo buildingInfo = mOwner.mBuildingInfo as MarketBuildingInfo;
            List<List<float>> StonePercentageList = new List<List<float>>() { new List<float>() 
            {
                buildingInfo.TradeBadStonePercentage1,
                buildingInfo.TradeBadStonePercentage2,
                buildingInfo.TradeBadStonePercentage3,
            },
            new List<float>() 
            { 
                buildingInfo.TradeBestStonePercentage1,
                buildingInfo.TradeBestStonePercentage2,
                buildingInfo.TradeBestStonePercentage3,
            },
            new List<float>() 
            { 
                buildingInfo.TradeMaxStonePercentage1,
                buildingInfo.TradeMaxStonePercentage2,
                buildingInfo.TradeMaxStonePercentage3,
            }};
            return StonePercentageList[buildingInfo.DealsOrder[level]];
        }

        /// <summary>
        /// Same lookup as GetStonePercentage, but over the Bad, Best and Max gold multipliers. Deal
        /// slot level therefore takes its multiplier from the same row kind as its stone
        /// percentage.
        /// </summary>
        List<float> GetGoldMultiplier(int level)
        {
            MarketBuildingInfo buildingInfo = mOwner.mBuildingInfo as MarketBuildingInfo;
            List<List<float>> GoldMultiplierList = new List<List<float>>() { new List<float>() 
            {
                buildingInfo.TradeBadGoldMultiplier1,
                buildingInfo.TradeBadGoldMultiplier2,
                buildingInfo.TradeBadGoldMultiplier3,
            },
            new List<float>() 
            { 
                buildingInfo.TradeBestGoldMultiplier1,
                buildingInfo.TradeBestGoldMultiplier2,
                buildingInfo.TradeBestGoldMultiplier3,
            },
            new List<float>() 
            { 
                buildingInfo.TradeMaxGoldMultiplier1,
                buildingInfo.TradeMaxGoldMultiplier2,
                buildingInfo.TradeMaxGoldMultiplier3,
            }};
            return GoldMultiplierList[buildingInfo.DealsOrder[level]];

        }
    }

    /// <summary>
    /// Port behaviour. It turns the configured instance strings into trade offers, chooses one
    /// eligible offer at random, plays the ship arrival and departure tween, and grants the
    /// received resource.
    /// </summary>
    public class TradingPortFunctionnality : TradingFunctionnality
    {
        /// <summary>
        /// The ship takes TIME_FOR_SHIP_TO_ARRIVE seconds to come in and the same to leave, waits
        /// TIME_SHIP_IS_STAYING_AT_DOCKS seconds at the dock, and travels WIDTH_FOR_SHIP_TO_TRAVEL
        /// units to the left.
        /// </summary>
        public static float TIME_SHIP_IS_STAYING_AT_DOCKS = 2f;
        public static int WIDTH_FOR_SHIP_TO_TRAVEL = 315;
        public static float TIME_FOR_SHIP_TO_ARRIVE = 5f;

        /// <summary>
        /// The ship's starting point relative to the building's offset position.
        /// </summary>
        static readonly Vector2 mShipOffsetFromDock = new Vector2(450f, 90f);

        /// <summary>
        /// Set by StartShip and saved by Serialize; nothing in this class clears it.
        /// </summary>
        [SimpleAttribute]
        bool mIsShipStarted = false;

        /// <summary>
        /// Created lazily by StartShip and removed by CleanBoat.
        /// </summary>
        Sprite mShipSprite = null;

        /// <summary>
        /// Advanced every frame by UpdateFunctionnality; it is not saved.
        /// </summary>
        Timer mDockTimer = new Timer();

        [ComplexAttribute]
        PortTradeInfos mPortTradeInfo = new PortTradeInfos();

        [ComplexAttribute]
        Timer mPortTradeTimer = new Timer();

        /// <summary>
        /// Scratch list of offers that pass BuildPortTradeList's filters; it is rebuilt on each
        /// RenewPortTrade.
        /// </summary>
        List<PortTradeInfos.TradeInfoData> mPortTradeList = new List<PortTradeInfos.TradeInfoData>();

        public bool IsShipStarted
        {
            get { return mIsShipStarted; }
            set { mIsShipStarted = value; }
        }
        public PortTradeInfos PortTradeInfo
        {
            get { return mPortTradeInfo; }
            private set { mPortTradeInfo = value; }
        }
        public Timer PortTradeTimer
        {
            get { return mPortTradeTimer; }
            private set { mPortTradeTimer = value; }
        }

        public TradingPortFunctionnality(Building Owner)
            : base(Owner)
        {
        }

        /// <summary>
        /// Writes "&lt;shipStarted&gt;$&lt;tradeAvailable&gt;$&lt;timer&gt;$&lt;portInfo&gt;".
        /// Deserialize splits on '$' by position, so the port info must stay free of '$', which it
        /// is since it only uses '|', '*' and '#'.
        /// </summary>
        public override string Serialize()
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.Append(mIsShipStarted.ToString());
            stringBuilder.Append('$');
            stringBuilder.Append(mIsTradeAvailable.ToString());
            stringBuilder.Append('$');
            stringBuilder.Append(mPortTradeTimer.Serialize());
            stringBuilder.Append('$');
            stringBuilder.Append(mPortTradeInfo.Serialize());
            return stringBuilder.ToString();
        }

        public override void Deserialize(string s)
        {
            string[] array = s.Split(new char[] { '$' });
            mIsShipStarted = (bool)TypeConverter.ConvertType(array[0], typeof(bool));
            mIsTradeAvailable = (bool)TypeConverter.ConvertType(array[1], typeof(bool));
            mPortTradeTimer.Deserialize(array[2]);
            mPortTradeInfo.Deserialize(array[3]);
        }

        public override void SetTraderPosition()
        {
            mTraderSprite.SetPosition(mOwner.GetPositionWithOffset2() + new Vector2(25f, 85f));
        }

        /// <summary>
        /// Removes the ship sprite.
        /// </summary>
        public override void CleanSprites()
        {
            CleanBoat();
        }

        /// <summary>
        /// Removing the sprite and nulling the field lets StartShip create a fresh ship next time.
        /// </summary>
        void CleanBoat()
        {
            if (mShipSprite != null)
            {
                Building.RemoveSprite(mShipSprite);
                mShipSprite = null;
            }
        }

        /// <summary>
        /// Copies INSTANCE_TRADE_PORT_1, _2 and so on into TradeInstance, stopping at the first
        /// missing number, so a gap hides every later key. Empty values are skipped. The dictionary
        /// must not already hold a copied key, because Dictionary.Add throws on a duplicate. The
        /// offer list is rebuilt afterwards even when Element is null.
        /// </summary>
        public override void SetInstanceValues(Dictionary<string, Node> Element)
        {
            if (Element != null)
            {
                int i = 1;
                while (true)
                {
                    string key = "INSTANCE_TRADE_PORT_" + i;
                    if (Element.ContainsKey(key))
                    {
                        if (Element[key].ToString().Length > 0)
                            mPortTradeInfo.TradeInstance.Add(key, Element[key]);
                    }
                    else
                        break;
                    i++;
                }
            }
            mPortTradeInfo.InitAllTradeList();
        }

        /// <summary>
        /// Reads a trade instance string. Requesting an unknown INSTANCE_TRADE_PORT key stores an
        /// empty node under it and returns "". Other field names log a warning and return "".
        /// </summary>
        public override string GetStringInstanceField(string FieldName)
        {
            string result = string.Empty;
            if (FieldName.StartsWith("INSTANCE_TRADE_PORT"))
            {
                if (mPortTradeInfo.TradeInstance.ContainsKey(FieldName) == false)
                {
                    mPortTradeInfo.TradeInstance.Add(FieldName, new StringNode(FieldName, string.Empty));
                }
                result = (mPortTradeInfo.TradeInstance[FieldName] as StringNode).stringValue;
            }
            else
            {
                Debug.LogWarning("No override for this function [GetStringInstanceField] in child called! FieldName : " + FieldName);
            }
            return result;
        }

        /// <summary>
        /// Stores a fresh StringNode for the key whether or not it existed. It does not rerun
        /// InitAllTradeList, so AllTrade keeps its old entries until that runs.
        /// </summary>
        public override void SetStringInstanceField(string FieldName, string Value)
        {
            if (FieldName.StartsWith("INSTANCE_TRADE_PORT"))
            {
                if (mPortTradeInfo.TradeInstance.ContainsKey(FieldName) == false)
                {
                    mPortTradeInfo.TradeInstance.Add(FieldName, new StringNode(FieldName, Value));
                }
                mPortTradeInfo.TradeInstance[FieldName] = new StringNode(FieldName, Value);
            }
            else
            {
                Debug.LogWarning("No override for this function [SetStringInstanceField] in child called! FieldName : " + FieldName);
            }
        }

        /// <summary>
        /// The port uses the animated "harbour" sprite; every other building type falls back to the
        /// static sprite for its buildingType.
        /// </summary>
        public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
        {
            if (Info.buildingTypeID == BuildingTypeID.Port)
            {
                return SpriteSet.InstanciateAnimatedSprite("harbour", true);
            }
            return SpriteSet.InstanciateSprite(Info.buildingType, true);
        }

        /// <summary>
        /// Per-frame update: advances the dock timer and refreshes the ship sprite's transform when
        /// a ship exists.
        /// </summary>
        public override void UpdateFunctionnality()
        {
            mDockTimer.Update();
            if (mShipSprite != null)
            {
                mShipSprite.Transform();
            }
        }

        /// <summary>
        /// The base demolish handling runs first, then the ship sprite is removed so it does not
        /// outlive the building.
        /// </summary>
        public override void IsEnteringDemolishPhase()
        {
            base.IsEnteringDemolishPhase();
            CleanBoat();
        }

        #region public fonction
        /// <summary>
        /// Places the ship at the dock offset and starts a three-step position tween. Steps 1 and 2
        /// run from 0 s to 5 s (sail left with ease-out, then StopShip) and from 5 s to 7 s (hold
        /// in place, then FlipShip). Step 3 runs from 7 s to 12 s (sail back with ease-in, then
        /// StopShip). An existing UnityTween on the sprite is reused and its positions replaced.
        /// </summary>
        public void StartShip()
        {
            if (mShipSprite == null)
            {
                mShipSprite = SpriteSet.InstanciateAnimatedSprite("boat");
            }
            // Every tween target below is computed from the centre position after this
            // SetPosition, so all three targets are measured from this start point.
            Vector2 spritePosition = mOwner.GetPositionWithOffset2() + mShipOffsetFromDock;

            mShipSprite.SetPosition(spritePosition);
            // Uses the building's current Z for the ship's depth.
            mShipSprite.SetZ(mOwner.mCurrentSprite.GetZ());
            mShipSprite.PlayAnim("in", true);
            mIsShipStarted = true;

            UnityTween unityTween = mShipSprite.GetGameObject().GetComponent<UnityTween>();
            if (unityTween == null)
            {
                unityTween = mShipSprite.GetGameObject().AddComponent<UnityTween>();
            }
            unityTween.positions = new TweenPositionObject[3];
            TweenPositionObject tweenPositionObject = new TweenPositionObject();
            tweenPositionObject.delay = 0f;
            tweenPositionObject.ease = Ease.EaseOutSine;
            // The later step delays are the literals 5 and 7, which equal TIME_FOR_SHIP_TO_ARRIVE
            // and that plus TIME_SHIP_IS_STAYING_AT_DOCKS at their current values. Changing the
            // statics does not move those delays.
            tweenPositionObject.totalTime = TIME_FOR_SHIP_TO_ARRIVE;
            // Target is WIDTH_FOR_SHIP_TO_TRAVEL units left of the start, with y taken from the
            // centre position with its sign flipped and a fixed z of -598.
            tweenPositionObject.tweenValue = new Vector3(mShipSprite.GetCenterPosition().x - WIDTH_FOR_SHIP_TO_TRAVEL, -mShipSprite.GetCenterPosition().y, -598f);
            tweenPositionObject.SetTweenCompleteDelegate(new BaseTweenObject.TweenCompleteDelegate(StopShip));
            unityTween.positions[0] = tweenPositionObject;

            tweenPositionObject = new TweenPositionObject();
            tweenPositionObject.delay = 5f;
            tweenPositionObject.ease = Ease.Linear;
            tweenPositionObject.totalTime = TIME_SHIP_IS_STAYING_AT_DOCKS;
            // Same target as step 1, so the ship stays still for the dock time, and FlipShip plays
            // the leaving animation when this step completes.
            tweenPositionObject.tweenValue = new Vector3(mShipSprite.GetCenterPosition().x - WIDTH_FOR_SHIP_TO_TRAVEL, -mShipSprite.GetCenterPosition().y, -598f);
            tweenPositionObject.SetTweenCompleteDelegate(new BaseTweenObject.TweenCompleteDelegate(FlipShip));
            unityTween.positions[1] = tweenPositionObject;

            tweenPositionObject = new TweenPositionObject();
            tweenPositionObject.delay = 7f;
            tweenPositionObject.ease = Ease.EaseInSine;
            tweenPositionObject.totalTime = TIME_FOR_SHIP_TO_ARRIVE;
            // Back to the starting x, so the ship ends where it appeared.
            tweenPositionObject.tweenValue = new Vector3(mShipSprite.GetCenterPosition().x, -mShipSprite.GetCenterPosition().y, -598f);
            tweenPositionObject.SetTweenCompleteDelegate(new BaseTweenObject.TweenCompleteDelegate(StopShip));
            unityTween.positions[2] = tweenPositionObject;

            unityTween.loopArray = false;
            unityTween.Start();
            AudioManager.PlayOneShotSFX("073_port_delivery_arrive");
        }

        /// <summary>
        /// Runs when the dock-wait step completes; it plays the leave sound and switches to the
        /// "out" animation.
        /// </summary>
        public void FlipShip()
        {
            AudioManager.PlayOneShotSFX("074_port_leave");
            mShipSprite.PlayAnim("out", true);
        }

        /// <summary>
        /// Runs at the end of the arrival step and the return step. It assumes the ship sprite
        /// still exists.
        /// </summary>
        public void StopShip()
        {
            mShipSprite.StopAnim();
        }

        /// <summary>
        /// Keeps each offer whose reward can be taken now. Food, stone and the four egg types
        /// always pass. Priest and worker offers pass only if the current count plus the reward
        /// stays within the main building's maximum; for example, 3 priests, a maximum of 5 and a
        /// reward of 2 passes, while a reward of 3 does not. Other types are dropped.
        /// </summary>
        protected void BuildPortTradeList()
        {
            mPortTradeList.Clear();

            foreach (PortTradeInfos.TradeInfoData tid in mPortTradeInfo.AllTrade)
            {
                PortTradeInfos.TradeInfoData newTrade;
                switch (tid.ReceiveResourceType)
                {
                    case ResourceType.Food:
                    case ResourceType.Stone:
                    case ResourceType.FoodEgg:
                    case ResourceType.StoneEgg:
                    case ResourceType.SlowEgg:
                    case ResourceType.FastEgg:
                    {
                        newTrade = new PortTradeInfos.TradeInfoData(tid.GiveResourceCount, tid.GiveResourceType,
                            tid.ReceiveResourceCount, tid.ReceiveResourceType);
                        mPortTradeList.Add(newTrade);
                    }
                    break;
                    case ResourceType.Priest:
                    {
                        if (ResourceManager.Instance().GetPriests() + tid.ReceiveResourceCount <= (BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo).MaximumPriest)
                        {
                            newTrade = new PortTradeInfos.TradeInfoData(tid.GiveResourceCount, tid.GiveResourceType,
                                tid.ReceiveResourceCount, tid.ReceiveResourceType);
                            mPortTradeList.Add(newTrade);
                        }
                    }
                    break;
                    case ResourceType.Worker:
                    {
                        if (ResourceManager.Instance().GetBuilders() + tid.ReceiveResourceCount <= (BuildingManager.GetMainBuilding().GetBuildingInfo() as MainBuildingBuildingInfo).MaximumWorker)
                        {
                            newTrade = new PortTradeInfos.TradeInfoData(tid.GiveResourceCount, tid.GiveResourceType,
                                tid.ReceiveResourceCount, tid.ReceiveResourceType);
                            mPortTradeList.Add(newTrade);
                        }
                    }
                    break;
                    case ResourceType.SpruceFirstSet:
                    {
                        // A first-set offer passes only while neither spruce set is current, and a
                        // second-set offer passes unless the second set is current.
                        if (CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_FirstSet &&
                            CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet)
                        {
                            newTrade = new PortTradeInfos.TradeInfoData(tid.GiveResourceCount, tid.GiveResourceType,
                                tid.ReceiveResourceCount, tid.ReceiveResourceType);
                            mPortTradeList.Add(newTrade);
                        }
                    }
                    break;
                    case ResourceType.SpruceSecondSet:
                    {
                        if (CharacterManager.Instance().GetCurrentSpruceType() != SpruceType.SpruceType_SecondSet)
                        {
                            newTrade = new PortTradeInfos.TradeInfoData(tid.GiveResourceCount, tid.GiveResourceType,
                                tid.ReceiveResourceCount, tid.ReceiveResourceType);
                            mPortTradeList.Add(newTrade);
                        }
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Picks a uniformly random eligible offer as CurrentTrade. With no eligible offers, the
        /// previous CurrentTrade stays. The owner's menu info is refreshed in both cases.
        /// </summary>
        public void RenewPortTrade()
        {
            BuildPortTradeList();
            if (mPortTradeList.Count > 0)
            {
                int tradeListID = UnityEngine.Random.Range(0, mPortTradeList.Count);
                mPortTradeInfo.CurrentTrade = mPortTradeList[tradeListID];
            }
            mOwner.UpdateMenuInfo();
        }

        /// <summary>
        /// Give the reward of the trade. Not the GUI part, Logic part
        /// </summary>
        public void ApplyTrade()
        {
            // Spawn point and initial offset passed to every collectable created below.
            Vector2 spawnPosition = mOwner.GetCenterPositionWithOffset2();
            Vector2 initPosition = new Vector2(-20f, 50f);
            // Created before the switch; only the collectable cases attach a component to it.
            GameObject newCollObj = new GameObject();
            switch (mPortTradeInfo.CurrentTrade.ReceiveResourceType)
            {
                case ResourceType.Priest:
                {
                    var x = newCollObj.AddComponent<CollectableItem>();
                    x.SetCollectable( mPortTradeInfo.CurrentTrade.ReceiveResourceCount, spawnPosition, initPosition, ResourceType.Priest);                    
                }
                break;
                case ResourceType.Worker:
                {
                    var x = newCollObj.AddComponent<CollectableItem>();
                    x.SetCollectable(mPortTradeInfo.CurrentTrade.ReceiveResourceCount, spawnPosition, initPosition, ResourceType.Worker);                    
                }
                break;
                case ResourceType.SpruceFirstSet:
                {
                    var x = newCollObj.AddComponent<CollectableItem>();
                    // Spruce rewards are granted with a count of 0.
                    x.SetCollectable(0, spawnPosition, initPosition, ResourceType.SpruceFirstSet);
                }
                break;
                case ResourceType.SpruceSecondSet:
                {
                    var x = newCollObj.AddComponent<CollectableItem>();
                    x.SetCollectable(0, spawnPosition, initPosition, ResourceType.SpruceSecondSet);
                }
                break;
                // Each egg case frees one priest, adds one egg of the matching type and tells the
                // owner which egg changed; no collectable is spawned.
                case ResourceType.FastEgg:
                {
                    ResourceManager.Instance().FreePriests(1);
                    ResourceManager.Instance().ChangeEggTypeCount(EggType.FastUnknownEgg, 1);
                    mOwner.EggChanged(EggType.FastUnknownEgg);
                }
                break;
                case ResourceType.SlowEgg:
                {
                    ResourceManager.Instance().FreePriests(1);
                    ResourceManager.Instance().ChangeEggTypeCount(EggType.SlowUnknownEgg, 1);
                    mOwner.EggChanged(EggType.SlowUnknownEgg);
                }
                break;
                case ResourceType.StoneEgg:
                {
                    ResourceManager.Instance().FreePriests(1);
                    ResourceManager.Instance().ChangeEggTypeCount(EggType.StoneEgg, 1);
                    mOwner.EggChanged(EggType.StoneEgg);
                }
                break;
                case ResourceType.FoodEgg:
                {
                    ResourceManager.Instance().FreePriests(1);
                    ResourceManager.Instance().ChangeEggTypeCount(EggType.FoodEgg, 1);
                    mOwner.EggChanged(EggType.FoodEgg);
                }
                break;
                case ResourceType.Stone:
                {
                    var x = newCollObj.AddComponent<CollectableItem>();
                    x.SetCollectable(mPortTradeInfo.CurrentTrade.ReceiveResourceCount, spawnPosition, initPosition, ResourceType.Stone);                    
                }
                break;
                case ResourceType.Food:
                {
                    var x = newCollObj.AddComponent<CollectableItem>();
                    x.SetCollectable(mPortTradeInfo.CurrentTrade.ReceiveResourceCount, spawnPosition, initPosition, ResourceType.Food);                    
                }
                break;
                // A received type not listed above, including None, only logs a warning.
                default:
                    Debug.LogWarning("TradePortFunctionnality: ApplyTrade() unknown Resource Type : " + mPortTradeInfo.CurrentTrade.ReceiveResourceType);
                    break;
            }            
        }        
        #endregion
    }
    
    public partial class TreasureFunctionnality : BaseFunctionnality
    {

        /// <summary>
        /// Treasure contents and mummy chance. They start at zero and are only set by Deserialize
        /// in this class.
        /// </summary>
        int mTreasureFood;

        int mTreasureStone;

        int mTreasureWorker;

        int mTreasurePriest;

        int mMummyChance;

        public int TreasureFood
        {
            get { return mTreasureFood; }
            private set { mTreasureFood = value; }
        }
        public int TreasureStone
        {
            get { return mTreasureStone; }
            private set { mTreasureStone = value; }
        }
        public int TreasureWorker
        {
            get { return mTreasureWorker; }
            private set { mTreasureWorker = value; }
        }
        public int TreasurePriest
        {
            get { return mTreasurePriest; }
            private set { mTreasurePriest = value; }
        }
        public int MummyChance
        {
            get { return mMummyChance; }
            private set { mMummyChance = value; }
        }
        public TreasureFunctionnality(Building Owner)
            : base(Owner)
        {
            mTreasureFood = 0;
            mTreasureStone = 0;
            mTreasureWorker = 0;
            mTreasurePriest = 0;
            mMummyChance = 0;
        }

        /// <summary>
        /// Returns true unconditionally.
        /// </summary>
        public bool IsCurrentlyHarvestable()
        {
            return true;
        }

        /// <summary>
        /// Maps the six treasure building types (hidden, normal and water, closed or opened) to
        /// their animated sprite; any other type returns null.
        /// </summary>
        public override Sprite GetBuildingInfoDefaultSprite(BuildingInfo Info)
        {
            Sprite result = null;
            if (Info.buildingTypeID == BuildingTypeID.Treasure_Hidden)
            {
                result = SpriteSet.InstanciateAnimatedSprite("treasure_hidden_close", true);
            }
            else if (Info.buildingTypeID == BuildingTypeID.Treasure)
            {
                result = SpriteSet.InstanciateAnimatedSprite("treasure_close", true);
            }
            else if (Info.buildingTypeID == BuildingTypeID.Treasure_Uncovered)
            {
                result = SpriteSet.InstanciateAnimatedSprite("treasure_opened", true);
            }
            else if (Info.buildingTypeID == BuildingTypeID.Treasure_Hidden_Uncovered)
            {
                result = SpriteSet.InstanciateAnimatedSprite("treasure_hidden_opened", true);
            }
            else if (Info.buildingTypeID == BuildingTypeID.Treasure_Water_Close)
            {
                result = SpriteSet.InstanciateAnimatedSprite("treasure_water_close", true);
            }
            else if (Info.buildingTypeID == BuildingTypeID.Treasure_Water_Open)
            {
                result = SpriteSet.InstanciateAnimatedSprite("treasure_water_open", true);
            }
            return result;
        }

        /// <summary>
        /// Writes stone, food, worker, priest and mummy chance in that order, separated by '$', for
        /// example "120$80$1$0$25". Stone comes before food, unlike the field order, and
        /// Deserialize reads the same order.
        /// </summary>
        public override string Serialize()
        {
            StringBuilder stringBuilder = new StringBuilder(256);
            stringBuilder.Append(mTreasureStone);
            stringBuilder.Append('$');
            stringBuilder.Append(mTreasureFood);
            stringBuilder.Append('$');
            stringBuilder.Append(mTreasureWorker);
            stringBuilder.Append('$');
            stringBuilder.Append(mTreasurePriest);
            stringBuilder.Append('$');
            stringBuilder.Append(mMummyChance);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Expects at least five '$' parts in Serialize's order; each part is converted to int
        /// through TypeConverter.
        /// </summary>
        public override void Deserialize(string s)
        {
            string[] array = s.Split(new char[]
            {
                '$'
            });
            mTreasureStone = (int)TypeConverter.ConvertType(array[0], typeof(int));
            mTreasureFood = (int)TypeConverter.ConvertType(array[1], typeof(int));
            mTreasureWorker = (int)TypeConverter.ConvertType(array[2], typeof(int));
            mTreasurePriest = (int)TypeConverter.ConvertType(array[3], typeof(int));
            mMummyChance = (int)TypeConverter.ConvertType(array[4], typeof(int));
        }
    }
}
