/*
 * Package module that grants a fixed amount of one named currency and also keeps a separate base
 * amount for reporting. Both amounts pass through PurchaseUtils.RoundCurrencyGrant once, in the
 * constructor, so every later query, stat and grant uses the same rounded numbers.
 */
using System;
using System.Collections.Generic;
using Engine;

public class CurrencyModule : IPackageModule
{
    
    /// <summary>
    /// Put before the currency name to ask for the base amount. For currency "Credits",
    /// GetGrantValue("Base_Credits") returns m_base.
    /// </summary>
    public const string BaseCurrencyPrefix = "Base_";

    protected float m_quantity;

    protected float m_base;

    protected string m_currencyName;

    public CurrencyModule(string currencyName, float quantity, float baseValue)
    {
        m_currencyName = currencyName;
        m_quantity = PurchaseUtils.RoundCurrencyGrant(currencyName,quantity);
        m_base = PurchaseUtils.RoundCurrencyGrant(currencyName,baseValue);
    }
    
    /// <summary>
    /// Any name other than the currency or its Base_ form returns 0.
    /// </summary>
    public double GetGrantValue(string resourceName)
    {
        if (resourceName == m_currencyName)
        {
            return m_quantity;
        }

        if (resourceName == BaseCurrencyPrefix + m_currencyName)
        {
            return m_base;
        }

        return 0;
    }

    public void Grant()
    {
        Resource resource = new Resource();
        resource.Name = m_currencyName;
        resource.Count = m_quantity;
        UserManager.Instance.User.UpdateResource(resource);
    }

    /// <summary>
    /// Credit inflow goes to heartbeat stats and every other currency goes to the user's generic
    /// inflow tracker. The returned key is the lowercased name, so "Credits" is reported as
    /// "credits".
    /// </summary>
    public Dictionary<string, object> SendStats()
    {
        if (m_currencyName == "Credits")
        {
            StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "purchase", m_quantity);
        }
        else
        {
            UserManager.Instance.User.Stats.TrackGenericInflow("purchase", m_currencyName, m_quantity);
        }
        return new Dictionary<string, object>() { { m_currencyName.ToLower(), m_quantity } };
    }

    public List<Resource> CalculateResourceGrants()
    {
        return new List<Resource>() { new Resource { Name = m_currencyName, Count = m_quantity } };
    }
}
