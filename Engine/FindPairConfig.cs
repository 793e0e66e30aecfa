/*
 * Loads the find-pair setup from a binary Excel workbook, sending each sheet to a loader by its
 * name; sheets other than "Machine" and "Results" are ignored. PossibleResults stays null until a
 * Results sheet has been read.
 */
using Excel;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace Engine
{
	public class FindPairConfig : BonusBaseConfig 
	{
		public FindPairConfig(Stream fileStream)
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
				}
				while (excelReader.NextResult());
			}
		}

		public List<FindPairResult> PossibleResults
		{
			get
			{
				return results;
			}
		}

		List<FindPairResult> results;

		public int MinimumPicks { get; set; }

		void PopulateResults(IExcelDataReader excelReader)
		{
			results = new List<FindPairResult>();
			// The first row is a header and is read past.
			excelReader.Read();
			while (excelReader.Read())
			{
				// Skip any zero-weight ones
				if (excelReader.GetFloat(3) > 0)
				{
					// Columns are name, unscaled count, graphic and weight; rows with a weight of
					// zero or below are dropped, so every stored weight is positive.
					results.Add(new FindPairResult()
					{
						UnscaledWin = new Resource() { Name = excelReader.GetString(0), Count = excelReader.GetDouble(1) },
						Graphic = excelReader.GetString(2),
						Weight = excelReader.GetFloat(3)
					});
				}
			}
		}
	}

	public class FindPairResult
	{
		public Resource UnscaledWin;
		public string Graphic;
		public float Weight;
	}
}
