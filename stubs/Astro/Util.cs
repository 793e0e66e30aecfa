// Stand-in for the game server SDK (Astro): number formatting for credit amounts.
using System.Globalization;

namespace Astro
{
    public static class Util
    {
        // Whole credits with thousands separators, e.g. 1234567 -> "1,234,567".
        public static string CreditFormat(double credits)
        {
            return credits.ToString("N0", CultureInfo.InvariantCulture);
        }
    }
}
