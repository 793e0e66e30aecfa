/*
 * Builds the wheel's settings from a binary Excel workbook by dispatching each sheet by name. The
 * "Machine" sheet goes to the base class's PopulateMachineConfig, and the "Results" sheet fills
 * the wheel items. Sheets with any other name are skipped. If no "Results" sheet exists, Results
 * stays null.
 */
using System;
using System.Collections.Generic;
using Excel;

namespace Engine
{
    public class PreFSWheelConfig : BonusBaseConfig
    {
        // Total number of items in the FreeSpinWheel.
        public int NumItems { get; set; }

        // Items in the FreeSpin wheel. Contains multipliers, weights, and weightsForRetriggers.
        public List<PreFSWheelResult> Results { get; private set; }

        public PreFSWheelConfig(System.IO.Stream fileStream)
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
                        case "Results":
                            {
                                PopulateResults(excelReader);
                                break;
                            }
                    }

                } while (excelReader.NextResult());
            }
        }

        private void PopulateResults(IExcelDataReader excelReader)
        {
            Results = new List<PreFSWheelResult>();

            // Skips the header row.
            excelReader.Read();

            while (excelReader.Read())
            {
                // Rows whose base weight is zero or less are dropped even if their retrigger
                // weight is positive. Index comes from NumItems, which counts only kept rows; base
                // weights 5, 0 and 3 yield indices 0 and 1.
                if (excelReader.GetFloat(1) > 0)
                {
                    Results.Add(new PreFSWheelResult()
                    {
                        BetMultiplier = excelReader.GetFloat(0),
                        Weight = excelReader.GetFloat(1),
                        WeightForRetriggers = excelReader.GetFloat(2),
                        Index = NumItems
                    });
                    NumItems++;
                }
            }
        }
    }
}
