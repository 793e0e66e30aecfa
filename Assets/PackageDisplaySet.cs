/*
 * Chooses which purchase packages to display. Each DisplayPackage pairs a package name with a
 * priority and a set of conditions. GetValidPackages keeps only the packages whose conditions pass
 * and keeps one per name. It orders the survivors by the price the purchase manager reports for
 * that name. A final step can cut the list to a window of the requested size, and under an
 * experiment that window is placed near the last purchased package.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PackageDisplaySet
{
    public PackageDisplaySet()
    {
        PotentialPackages = new List<DisplayPackage>();
    }

    public PackageDisplaySet(IEnumerable<DisplayPackage> potentialPackages)
    {
        PotentialPackages = new List<DisplayPackage>(potentialPackages);
    }
   
    public List<DisplayPackage> PotentialPackages { get; private set; }

    public void AddPackage(DisplayPackage package)
    {
        PotentialPackages.Add(package);
    }

    /// <summary>
    /// Returns the highest priority valid packages from the potential packages
    /// as determined by their conditions.  
    /// 
    /// There will be at most as many as expected, unless expected is -1, in which
    /// case it will return all valid packages.
    /// 
    /// The packages are ordered by cost from least to most.
    /// </summary>
    public List<DisplayPackage> GetValidPackages(int expected, string lastPurchasedPackage = "")
    {
        // Holds one entry per package name. A later valid entry replaces an earlier one only if
        // its Priority is strictly higher, so on a tie the first one listed wins.
        Dictionary<string, DisplayPackage> highestPriorityPackages = new Dictionary<string, DisplayPackage>();

        foreach (DisplayPackage package in PotentialPackages)
        {
            if (!package.IsValid())
                continue; 

            if (!highestPriorityPackages.ContainsKey(package.PackageName) ||
                highestPriorityPackages[package.PackageName].Priority < package.Priority)
            {
                highestPriorityPackages[package.PackageName] = package;
            }
        }

        // A shortfall is only logged, and the method still returns whatever packages it found.
        if (expected != -1 && highestPriorityPackages.Count < expected)
        {
            Debug.LogError("Cannot find enough valid purchase packages for user!");
        }

        var packagesList = highestPriorityPackages.Values.ToList();

        //Re sort by priority before grabbing price
        packagesList.Sort(delegate(DisplayPackage p1, DisplayPackage p2) { return p1.Priority - p2.Priority; });

        // The comparer subtracts prices, so the list runs from cheapest to most expensive.
        packagesList.Sort(delegate(DisplayPackage p1, DisplayPackage p2) { return PlatformConstants.PurchaseManager.GetPackageByName(p1.PackageName).Price - PlatformConstants.PurchaseManager.GetPackageByName(p2.PackageName).Price; });

        if (expected > 0)
        {
            // Window example with 6 sorted packages and expected 3. If the purchase is at index 4,
            // only 2 packages remain from it onward, so the last 3 (indices 3-5) are returned. If
            // it is at index 2, the window starts one step cheaper and covers indices 1-3. If it
            // is at index 0, the window covers 0-2. If the name is not found, IndexOf yields -1
            // and the plain first-expected cut below applies.
            if (UserManager.Instance.GetExperiment("DeluxeDynamicBuyPage") == 1 && lastPurchasedPackage != string.Empty)
            {
                // get index of purchased package
                var indexOfPurchasedPackage = packagesList.IndexOf(packagesList.Find(a => a.PackageName == lastPurchasedPackage));
                
                if (indexOfPurchasedPackage >= 0)
                {
                    // if over boundary
                    if (packagesList.Count - indexOfPurchasedPackage < expected) {
                        // When the list holds fewer packages than expected, start clamps to 0 and
                        // the whole list is returned.
                        var start = Math.Max(0, packagesList.Count - expected);
                        return packagesList.GetRange(start, packagesList.Count - start).ToList();
                    }

                    // not over boundary
                    if (indexOfPurchasedPackage > 0) {
                        --indexOfPurchasedPackage;
                    }

                    return packagesList.GetRange(indexOfPurchasedPackage, expected).ToList();
                }
            }

            return packagesList.Take(expected).ToList();
        }
        
        return packagesList;
    }
}

public class DisplayPackage
{
    public DisplayPackage(string name, int priority, IEnumerable<Condition> conditions)
    {
        PackageName = name;
        Priority = priority;
        Conditions = new List<Condition>(conditions);
    }

    public string PackageName { get; private set; }
    public int Priority { get; private set; }
    public List<Condition> Conditions { get; private set; }

    public bool IsValid()
    {
        return Condition.AreConditionsValid(Conditions);
    }
}
