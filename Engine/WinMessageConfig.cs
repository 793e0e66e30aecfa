using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// Message to display when a slot machine results in a win
    /// </summary>
    public class WinMessageConfig
    {
        /// <summary>
        /// Minimum and Maximum bound the wins these messages apply to.
        /// </summary>
        public WinMessageConfig(double min, double max, IEnumerable<string> messages)
        {
            Minimum = min;
            Maximum = max;
            // The messages are copied, so later changes to the caller's sequence have no effect. A
            // null sequence throws ArgumentNullException.
            Messages = new List<string>(messages);
        }

        public double Minimum { get; private set; }

        public double Maximum { get; private set; }

        public List<string> Messages { get; private set; }
    }
}
