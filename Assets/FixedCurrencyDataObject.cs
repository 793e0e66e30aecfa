/*
 * Plain data for a fixed currency grant: a currency name, an amount and a VIP flag, identified by
 * Type.
 */
using UnityEngine;

public class FixedCurrencyDataObject : IModuleDataObject
{
    public const string Type = "FixedCurrency";
    public string Currency
    {
        get;
        set;
    }
    public float Amount
    {
        get;
        set;
    }
    public bool IncludeVIP
    {
        get;
        set;
    }
}
