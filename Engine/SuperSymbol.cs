using System;
using System.Text.RegularExpressions;
using Excel;

namespace Engine
{
    /// <summary>
    /// A square symbol of Size x Size cells, placed over the grid before a spin. ReelWeights and
    /// SymbolWeights come from the SuperSymbolPlacements and SuperSymbolWeights sheets.
    /// </summary>
    public class SuperSymbol
    {
        /// <summary>
        /// Reads one row of the SuperSymbol sheet: size (e.g. "2" or "Size 2"), hit rate, teased
        /// miss rate, minimum and maximum tease spacing. Blank numbers read as 0.
        /// </summary>
        public SuperSymbol(IExcelDataReader excelReader)
        {
            Size = int.Parse(Regex.Match(excelReader.GetString(0), @"\d+").Value);
            if (Size != 2 && Size != 3)
            {
                throw new Exception("Invalid SuperSymbol size: " + Size);
            }

            HitRate = excelReader.IsDBNull(1) ? 0 : excelReader.GetDouble(1);
            TeasedMissRate = excelReader.IsDBNull(2) ? 0 : excelReader.GetDouble(2);
            TeaseMinSpacing = excelReader.IsDBNull(3) ? 0 : excelReader.GetInt32(3);
            TeaseMaxSpacing = excelReader.IsDBNull(4) ? TeaseMinSpacing : excelReader.GetInt32(4);

            if (TeaseMaxSpacing < TeaseMinSpacing)
            {
                throw new Exception("SuperSymbol size " + Size + " has TeaseMaxSpacing below TeaseMinSpacing");
            }
        }

        public int Size { get; set; }
        public double HitRate { get; set; }
        public double TeasedMissRate { get; set; }
        public int TeaseMinSpacing { get; set; }
        public int TeaseMaxSpacing { get; set; }
        public WeightedMachineLayout ReelWeights { get; set; }
        public WeightedMachineLayout SymbolWeights { get; set; }

        /// <summary>
        /// Name of the oversized art for a base symbol, "Super_&lt;base&gt;_&lt;size&gt;", e.g.
        /// "Super_Cherry_3". The middle part is the base symbol, as replayed results expect.
        /// </summary>
        public string GetSuperNameFor(string baseName)
        {
            return "Super_" + baseName + "_" + Size;
        }

        /// <summary>
        /// Whether two squares overlap; each is given by its size and top-left cell (reel, row).
        /// </summary>
        public static bool CollidesWith(int sizeA, int xA, int yA, int sizeB, int xB, int yB)
        {
            return xA < xB + sizeB && xB < xA + sizeA && yA < yB + sizeB && yB < yA + sizeA;
        }
    }
}
