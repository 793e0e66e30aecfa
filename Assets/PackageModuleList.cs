/*
 * Composite package module that acts on a list of modules as one. Grant values are summed, Grant
 * runs each module in list order, stats are merged by key and resource grants are merged by name.
 * The list is stored by reference, not copied, so later changes the caller makes to it are seen
 * here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using UnityEngine;

public class PackageModuleList : IPackageModule
{
    protected List<IPackageModule> m_modules;

    public PackageModuleList(List<IPackageModule> modules)
    {
        m_modules = modules;
    }


    public double GetGrantValue(string resourceName)
    {
        // An empty list yields 0.
        return m_modules.Sum(module => module.GetGrantValue(resourceName));
    }

    public void Grant()
    {
        foreach (var module in m_modules)
        {
            module.Grant();
        }
    }

    public Dictionary<string, object> SendStats()
    {
        Dictionary<string, object> ret = new Dictionary<string, object>();

        foreach (var module in m_modules)
        {
            var stats = module.SendStats();

            foreach (var kvp in stats)
            {
                if (ret.ContainsKey(kvp.Key))
                {
                    // Numeric duplicates are added together as doubles. For example, two currency
                    // modules reporting credits of 100 and 50 merge to 150.0. Any other duplicate
                    // keeps the first value and is only logged.
                    if (kvp.Value is float || kvp.Value is int || kvp.Value is double)
                    {
                        var old = Convert.ToDouble(ret[kvp.Key]);
                        var next = Convert.ToDouble(kvp.Value);

                        ret[kvp.Key] = old + next;
                    }
                    else
                    {
                        Debug.LogError("Attempted to replace existing stat (key: " +kvp.Key + ", value: " + ret[kvp.Key] + ") with new value: " + kvp.Value);
                    }
                }
                else
                {
                    ret.Add(kvp.Key, kvp.Value);
                }
            }
            
        }

        return ret;
    }

    public List<Resource> CalculateResourceGrants()
    {
        var resourceMapping = new Dictionary<string, Resource>();

        foreach (var module in m_modules)
        {
            var resourceGrants = module.CalculateResourceGrants();

            foreach (var resourceGrant in resourceGrants)
            {
                // Each grant is copied before merging, so adding to Count changes only this
                // method's own Resource objects and never one a module returned.
                var grant = new Resource
                {
                    Name = resourceGrant.Name,
                    Count = resourceGrant.Count
                };

                if (resourceMapping.ContainsKey(grant.Name))
                {
                    resourceMapping[grant.Name].Count += grant.Count;
                }
                else
                {
                    resourceMapping.Add(grant.Name, grant);
                }
            }
        }

        return resourceMapping.Values.ToList();
    }
}
