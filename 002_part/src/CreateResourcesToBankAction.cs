/*
 * Defines payloads that carry gold, stones and possibly an egg type, and move them into or out of
 * shared resources through Reserve, Apply, Revert and Destroy. EmptyPayload.Deserialize is the
 * entry point for loading. It dispatches on the first '|'-separated field to each type's own
 * Deserialize, which rebuilds the object and restores its flags without reserving again. Expense
 * payloads deduct at construction and refund on Revert, while income payloads credit only on
 * Apply.
 */
using UnityEngine;
using System;

/// <summary>
/// Stateless singleton whose operations do nothing; it is also returned for unknown tags.
/// </summary>
public class EmptyPayload : IPayload
{
    private EmptyPayload()
    {

    }

    public string Serialize()
    {
        return "EmptyPayload";
    }

    public static object Deserialize(string s)
    {
        // The tags must match exactly what each Serialize writes, including the lower-case
        // "smokerExpensePayload".
        string[] str = s.Split('|');
        switch (str[0])
        {
            case "EmptyPayload":
                return Instance;
            case "IncomePayload":
                return IncomePayload.Deserialize(s);
            case "ExpensePayload":
                return ExpensePayload.Deserialize(s);
            case "smokerExpensePayload":
                return SmokerExpensePayload.Deserialize(s);
            default:
                Debug.LogError("Unknown payload, returning empty payload");
                return Instance;
        }
    }

    static IPayload instance = null;
    public static IPayload Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EmptyPayload();
            }

            return instance;
        }
    }
    public bool IsDelivered { get { return false; } }
    public bool IsCharged { get { return false; } }

    public void Reserve() { }
    public void Apply() { }
    public void Revert() { }
    public void Destroy() { }
}
public class IncomePayload : IPayload
{
    public IncomePayload() { Gold = 0; Stones = 0; }
    /// <summary>
    /// Reserve here only clears IsDelivered; no resources move until Apply.
    /// </summary>
    public IncomePayload(int gold, int stones) { Gold = gold; Stones = stones; Reserve(); }
    /// <summary>
    /// Writes tag, gold, stones and the delivered flag. For example, gold 5 and stones 0,
    /// undelivered, gives "IncomePayload|5|0|False".
    /// </summary>
    public string Serialize()
    {
        return "IncomePayload" + '|' +
            Gold.ToString() + '|' +
            Stones.ToString() + '|' +
            IsDelivered.ToString();
    }

    public static IncomePayload Deserialize(string s)
    {
        string[] str = s.Split('|');
        // The constructor's Reserve clears IsDelivered first, and the object initializer then sets
        // the saved flag, so the loaded value is the one kept.
        return new IncomePayload(
            int.Parse(str[1], System.Globalization.CultureInfo.InvariantCulture),
            int.Parse(str[2], System.Globalization.CultureInfo.InvariantCulture)
            )
        {
            IsDelivered = bool.Parse(str[3])
        };
    }
    public int Gold { get; protected set; }
    public int Stones { get; protected set; }
    public bool IsDelivered { get; set; }
    /// <summary>
    /// Charged means still pending with a non-zero amount.
    /// </summary>
    public bool IsCharged { get { return !IsDelivered && (Gold != 0 || Stones != 0); } }
    public void Reserve() { IsDelivered = false; }
    /// <summary>
    /// Credits both amounts even when already delivered; the warning does not stop the credit.
    /// </summary>
    public void Apply()
    {
        if (IsDelivered)
        {
            Debug.LogWarning("Payload was already delivered!");
        }
        ResourceManager.Instance().ChangeFoodRessource(Gold);
        ResourceManager.Instance().ChangeStoneRessource(Stones);
        IsDelivered = true;
    }
    /// <summary>
    /// Nothing is credited before Apply, so Revert and Destroy only mark the payload delivered.
    /// </summary>
    public void Revert()
    {
        if (IsDelivered)
        {
            Debug.LogWarning("Payload was already delivered!");
        }

        IsDelivered = true;
    }
    public void Destroy()
    {
        if (IsDelivered)
        {
            Debug.LogWarning("Payload was already delivered!");
        }

        IsDelivered = true;
    }
}

public class ExpensePayload : IPayload
{
    /// <summary>
    /// Set by Reserve or SetReserved, and read only to warn about a repeated reservation.
    /// </summary>
    protected bool reserved;

    /// <summary>
    /// Reserves, and so deducts, as soon as it is built.
    /// </summary>
    public ExpensePayload(int gold, int stones, EggType egg)
    {
        Gold = gold;
        Stones = stones;
        Egg = egg;

        Reserve();
    }

    /// <summary>
    /// With reserve false nothing is deducted; Deserialize uses this so that loading a saved
    /// payload does not take resources again.
    /// </summary>
    public ExpensePayload(int gold, int stones, EggType egg, bool reserve)
    {
        Gold = gold;
        Stones = stones;
        Egg = egg;
        if (reserve)
        {
            Reserve();
        }
    }

    /// <summary>
    /// Fields are tag, gold, stones, egg, reserved and delivered, so a loaded payload keeps both
    /// flags.
    /// </summary>
    public virtual string Serialize()
    {
        return "ExpensePayload" + '|' +
            Gold.ToString() + '|' +
            Stones.ToString() + '|' +
            Egg.ToString() + '|' +
            reserved.ToString() + '|' +
            IsDelivered.ToString();
    }

    public static ExpensePayload Deserialize(string s)
    {
        string[] str = s.Split('|');
        ExpensePayload res = new ExpensePayload(
            int.Parse(str[1], System.Globalization.CultureInfo.InvariantCulture),
            int.Parse(str[2], System.Globalization.CultureInfo.InvariantCulture),
            (EggType)TypeConverter.ConvertType(str[3], typeof(EggType)),
            false);
        res.SetReserved(bool.Parse(str[4]));
        res.IsDelivered = bool.Parse(str[5]);
        return res;
    }

    public int Gold { get; protected set; }
    public int Stones { get; protected set; }
    public EggType Egg { get; protected set; }

    public bool IsDelivered { get; protected set; }
    public bool IsCharged { get { return !IsDelivered && (Gold != 0 || Stones != 0 || Egg != EggType.None); } }

    public void SetReserved(bool b)
    {
        reserved = b;
    }

    /// <summary>
    /// Takes the amounts and one egg of the stored type out of the resources and marks the payload
    /// pending. A repeated call warns but still deducts again.
    /// </summary>
    public virtual void Reserve()
    {
        if (reserved)
        {
            Debug.LogWarning("Payload was already reserved!");
        }
        ResourceManager.Instance().ChangeFoodRessource(-(int)Gold);
        ResourceManager.Instance().ChangeStoneRessource(-(int)Stones);
        ResourceManager.Instance().ChangeEggTypeCount(Egg, -1);
        IsDelivered = false;
        reserved = true;
    }
    /// <summary>
    /// Resources were already taken in Reserve, so Apply only adds the amounts to the spending
    /// achievement counters.
    /// </summary>
    public void Apply()
    {
        if (IsDelivered)
        {
            Debug.LogWarning("Payload was already delivered!");
        }
        AchievementManager.Instance.Get<CountAchievement>("GoldSpent").AddToCount(Gold);
        AchievementManager.Instance.Get<CountAchievement>("StoneSpent").AddToCount(Stones);
        IsDelivered = true;
    }
    /// <summary>
    /// Gives back everything Reserve took, including the egg.
    /// </summary>
    public virtual void Revert()
    {
        if (IsDelivered)
        {
            Debug.LogWarning("Payload was already delivered!");
        }
        ResourceManager.Instance().ChangeFoodRessource(Gold);
        ResourceManager.Instance().ChangeStoneRessource(Stones);
        ResourceManager.Instance().ChangeEggTypeCount(Egg, 1);

        IsDelivered = true;
    }
    /// <summary>
    /// Ends the payload with no refund and no achievement counts, so the reserved amounts stay
    /// spent.
    /// </summary>
    public void Destroy()
    {
        if (IsDelivered)
        {
            Debug.LogWarning("Payload was already delivered!");
        }
        IsDelivered = true;
    }
}

/// <summary>
/// Expense whose gold is taken from a building's banking functionality instead of the resource
/// manager; it never carries an egg.
/// </summary>
public class SmokerExpensePayload : ExpensePayload
{
    Building temple;
    /// <summary>
    /// The base constructor's Reserve call dispatches to the override below while temple is still
    /// null, so that call returns early. The real deduction happens in this constructor's own
    /// Reserve call, after temple is set.
    /// </summary>
    public SmokerExpensePayload(Building destination, int gold, int stones)
        : base(gold, stones, EggType.None)
    {
        temple = destination;
        Reserve();
    }

    private SmokerExpensePayload(Building destination, int gold, int stones, bool reserve)
        : base(gold, stones, EggType.None, false)
    {
        temple = destination;
        if (reserve)
        {
            Reserve();
        }
    }

    /// <summary>
    /// There is no egg field, so the reserved flag, the delivered flag and the building ID sit at
    /// indices 3, 4 and 5, unlike in ExpensePayload.
    /// </summary>
    public override string Serialize()
    {
        return "smokerExpensePayload" + '|' +
            Gold.ToString() + '|' +
            Stones.ToString() + '|' +
            reserved.ToString() + '|' +
            IsDelivered.ToString() + '|' +
            temple.GetUniqueID();
    }

    public static SmokerExpensePayload Deserialize(string s)
    {
        string[] str = s.Split('|');
        // The building is looked up by its saved ID; if that yields null, Revert skips the refund.
        SmokerExpensePayload res = new SmokerExpensePayload(
        BuildingManager.Instance().GetBuildingByID(int.Parse(str[5], System.Globalization.CultureInfo.InvariantCulture)),
        int.Parse(str[1], System.Globalization.CultureInfo.InvariantCulture),
        int.Parse(str[2], System.Globalization.CultureInfo.InvariantCulture),
        false
        );
        res.SetReserved((bool)TypeConverter.ConvertType(str[3], typeof(bool)));

        res.IsDelivered = (bool)TypeConverter.ConvertType(str[4], typeof(bool));

        return res;
    }

    /// <summary>
    /// Does nothing when there is no building or no banking functionality, and leaves the flags
    /// unchanged in that case. Stones are only reported, never deducted, because only gold is taken
    /// from the building.
    /// </summary>
    public override void Reserve()
    {
        if (temple == null)
        {
            return;
        }
        if (reserved)
        {
            Debug.LogWarning("Payload was already reserved!");
        }
        if (Stones != 0)
        {
            Debug.LogError("Trying to collect stones from temple?!?");
        }
        Building.BankingFunctionnality bankingFunc = null;
        if (Building.BaseFunctionnality.GetThisFunctionnality<Building.BankingFunctionnality>(temple.BuildingFunctionnality, out bankingFunc))
        {
            bankingFunc.AddGoldToSmoker(-(int)Gold);

            IsDelivered = false;
            reserved = true;
        }
    }

    /// <summary>
    /// Returns the gold to the building when possible, but marks the payload delivered either way.
    /// </summary>
    public override void Revert()
    {
        if (IsDelivered)
        {
            Debug.LogWarning("Payload was already delivered!");
        }
        Building.BankingFunctionnality bankingFunc = null;
        if (temple != null && Building.BaseFunctionnality.GetThisFunctionnality<Building.BankingFunctionnality>(temple.BuildingFunctionnality, out bankingFunc))
        {
            bankingFunc.AddGoldToSmoker((int)Gold);
        }

        IsDelivered = true;
    }
}
