using System;
using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Play statistics kept with the user.
    /// </summary>
    public class UserStats
    {
        public UserStats()
        {
            Inflows = new Dictionary<string, Dictionary<string, double>>();
            Outflows = new Dictionary<string, Dictionary<string, double>>();
        }

        public int HighRollerTotalSpins { get; set; }
        public int HighRollerTierSpins { get; set; }
        public DateTime? HighRollerTierStartDate { get; set; }

        public string RegisteredEmail { get; set; }

        /// <summary>
        /// Totals gained and spent, by resource and then by source.
        /// </summary>
        public Dictionary<string, Dictionary<string, double>> Inflows { get; set; }
        public Dictionary<string, Dictionary<string, double>> Outflows { get; set; }

        /// <summary>
        /// Whether the user has ever paid for a purchase.
        /// </summary>
        public bool PayerStatus { get; set; }

        public void TrackGenericInflow(string source, string resource, double amount)
        {
            Add(Inflows, resource, source, amount);
        }

        public void TrackGenericOutflow(string resource, string source, double amount)
        {
            Add(Outflows, resource, source, amount);
        }

        /// <summary>
        /// Adds amount to the running total of flows[key][source].
        /// </summary>
        public static void Add(Dictionary<string, Dictionary<string, double>> flows, string key, string source, double amount)
        {
            Dictionary<string, double> sources;
            if (!flows.TryGetValue(key, out sources))
            {
                sources = new Dictionary<string, double>();
                flows[key] = sources;
            }
            double total;
            sources.TryGetValue(source, out total);
            sources[source] = total + amount;
        }
    }
}
