/*
 * Loads a pyramid bonus from a binary Excel workbook. The "Machine" sheet goes to the base
 * configuration, and the "Positions" sheet fills six levels of weighted picks that
 * PyramidProgressiveMachine draws from level 0 upward. Each pick names a reward, gives its
 * unscaled count, says whether the count is multiplied by the bet, and sets its weight. The two
 * constants steer first-play behaviour in the machine: the session count that forces a mini
 * jackpot, and the unscaled credits the first play must reach. MinimumPicks and the bumpers are
 * plain settable properties that this class does not fill from the Positions sheet.
 */
using System.Collections.Generic;
using Excel;

namespace Engine
{
    public class PyramidProgressiveConfig : BonusBaseConfig
    {
        public const int FtueJackpotBumper = 3;
        public const int FtueMinWinMult = 5;

        List<List<PyramidProgressiveResult>> results;

        public PyramidProgressiveConfig(System.IO.Stream fileStream)
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream))
            {
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Machine":
                            {
                                PopulateMachineConfig(excelReader);
                                break;
                            }
                        case "Positions":
                            {
                                PopulatePositions(excelReader);
                                break;
                            }
                    }

                } while (excelReader.NextResult());
            }
        }

        public List<List<PyramidProgressiveResult>> PossibleResults
        {
            get
            {
                return results;
            }
        }

        public int MinimumPicks { get; set; }

        public int MiniJackpotBumper { get; set; }

        public int MajorJackpotBumper { get; set; }

        public int GrandJackpotBumper { get; set; }

        private void PopulatePositions(IExcelDataReader excelReader)
        {
            results = new List<List<PyramidProgressiveResult>>();

            // Always six levels, whatever the sheet holds; a level with no rows stays an empty
            // list.
            for (int i = 0; i < 6; ++i)
            {
                results.Add(new List<PyramidProgressiveResult>());
            }

            // Skips two header rows.
            excelReader.Read();
            excelReader.Read();

            while (excelReader.Read())
            {
                for (int i = 0; i < 6; ++i)
                {
                    // Each level takes four adjacent columns (name, count, scale flag, weight), so
                    // level 2 reads columns 8 to 11.
                    int baseIt = i * 4;

                    // A null name means this row has no entry for that level, which lets levels
                    // hold different numbers of picks.
                    if(excelReader.GetString(baseIt) != null)
                    {
                        results[i].Add(new PyramidProgressiveResult()
                        {
                            UnscaledWin = new Resource()
                            {
                                Name = excelReader.GetString(baseIt),
                                Count = excelReader.GetDouble(baseIt + 1)
                            },
                            ScaleResult = excelReader.GetBoolean(baseIt + 2),
                            Weight = excelReader.GetFloat(baseIt + 3)
                        });
                    }
                }
            }
        }
    }
}
