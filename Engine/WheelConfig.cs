/*
 * Reads a wheel bonus setup from a binary Excel workbook. A Machine tab goes through the base
 * class's PopulateMachineConfig, a Steps tab lists move counts with weights, and a Positions tab
 * lists numbered wheel slots with rewards. Rows with a weight or reward that isn't positive are
 * dropped on load. The small classes after it carry that data and the per-game state that
 * WheelBonusMachine tracks.
 */
using System.Collections.Generic;
using System.IO;
using Excel;

namespace Engine
{
    public class WheelConfig : BonusBaseConfig
    {
        private List<WheelSteps> possibleSteps;
        private List<WheelPosition> positions;

        /// <summary>
        /// Tabs are matched by exact name; an absent Steps or Positions tab leaves that list null.
        /// </summary>
        public WheelConfig(Stream fileStream)
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            PopulateMachineConfig(excelReader);
                            break;
                        case "Steps":
                            PopulateSteps(excelReader);
                            break;
                        case "Positions":
                            PopulatePositions(excelReader);
                            break;
                    }
                } while (excelReader.NextResult());
            }
        }

        public List<WheelSteps> PossibleSteps
        {
            get { return possibleSteps; }
        }

        public List<WheelPosition> Positions
        {
            get { return positions; }
        }

        /// <summary>
        /// Read by WheelBonusMachine as how many positions ahead each move may search.
        /// </summary>
        public int SpinMax { get; set; }

        private void PopulateSteps(IExcelDataReader excelReader)
        {
            possibleSteps = new List<WheelSteps>();
            excelReader.Read(); // Skip over headers
            while (excelReader.Read())
            {

                // The weight in column 1 must be above zero, so zero weights never enter the
                // weighted draw in GetResults.
                if (excelReader.GetFloat(1) > 0)
                {
                    possibleSteps.Add(new WheelSteps() { Steps = excelReader.GetInt32(0), Weight = excelReader.GetFloat(1) });
                }
            }
        }

        private void PopulatePositions(IExcelDataReader excelReader)
        {
            positions = new List<WheelPosition>();
            excelReader.Read(); // Skip over headers
            while (excelReader.Read())
            {
                // Only positive rewards are kept. WheelBonusMachine wraps by this list's Count and
                // looks positions up by their number.
                if (excelReader.GetDouble(1) > 0)
                {
                    positions.Add(new WheelPosition() { Position = excelReader.GetInt32(0), Reward = excelReader.GetDouble(1) });
                }
            }
        }
    }

    public class WheelGamePosition
    {
        public WheelPosition Position { get; set; }

        /// <summary>
        /// True until a move in the current game lands on this position.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// The distance of the move that landed here, written by FindPositionWithinRange.
        /// </summary>
        public int Steps { get; set; }
    }

    public class WheelPosition
    {
        public int Position;

        public double Reward;
    }

    public class WheelResult
    {
        public int Steps { get; set; }

        public double Winning { get; set; }
    }

    public class WheelSteps
    {
        public int Steps;
         
        public float Weight;
    }
}
