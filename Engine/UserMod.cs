/*
 * Loads a one-off account adjustment from a binary Excel workbook and applies it to a user at most
 * once per version. The constructor walks every tab, filling scalar properties from the Data tab
 * by reflection, absolute and delta resource changes from the Changes tab, and experiment
 * name/value pairs from the Experiments tab. TryExecuteMod sets the absolute counts first, adds
 * the deltas second, and records Version in the user's history, so a later call with the same
 * version does nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using Excel;

namespace Engine
{
    public class UserMod
    {
        /// <summary>
        /// Tabs are matched by exact name and tabs with other names are skipped. An absent Changes
        /// tab leaves no changes; another absent tab leaves its properties null.
        /// </summary>
        public UserMod(Stream fileStream)
        {
            using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(fileStream)) // Reads the binary file format
            {
                // A do/while, so the first tab, where the reader already sits, is handled before
                // NextResult moves on.
                do
                {
                    switch (excelReader.Name)
                    {
                        case "Data":
                            PopulateData(excelReader);
                            break;
                        case "Changes":
                            PopulateChanges(excelReader);
                            break;
                        case "Experiments":
                            PopulateExperiments(excelReader);
                            break;
                    }
                } while (excelReader.NextResult()); // Tab over until there are no remaining tabs
            }
        }

        /// <summary>
        /// These start as empty lists, so TryExecuteMod has nothing to apply when the workbook has
        /// no Changes tab.
        /// </summary>
        public List<Resource> Absolutes { get; set; } = new List<Resource>();
        public List<Resource> Deltas { get; set; } = new List<Resource>();

        /// <summary>
        /// Stays null unless an Experiments tab is read.
        /// </summary>
        public List<Experiment> Experiments { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Filled from a Data row named Version. TryExecuteMod uses it as the once-only key, so of
        /// two mods that share a version, only the first runs for a given user.
        /// </summary>
        public string Version { get; set; }

        // Read data from the Data tab
        public void PopulateData(IExcelDataReader excelReader)
        {
            // The "Data" tab of the spreadsheet contains a series of cells that correspond to properties in the UserMod class
            var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
            // Each row holds a name in column 0 and a value in column 1, and the name is compared
            // against every property, so a row named Message sets Message. Rows that match no
            // property are ignored, and so are rows that match a property of another type, such as
            // the lists.
            while (excelReader.Read())
            {
                // If the cell contains the name of a property in the class we want to populate it
                foreach (var prop in properties)
                {
                    if (excelReader.GetString(0) == prop.Name)
                    {
                        // Only string, int, float, double and bool properties are set, each read
                        // with the matching typed getter.
                        if (prop.PropertyType == typeof(string))
                        {
                            prop.SetValue(this, excelReader.GetString(1), null);
                        }
                        else if (prop.PropertyType == typeof(int))
                        {
                            prop.SetValue(this, excelReader.GetInt32(1), null);
                        }
                        else if (prop.PropertyType == typeof(float))
                        {
                            prop.SetValue(this, excelReader.GetFloat(1), null);
                        }
                        else if (prop.PropertyType == typeof(double))
                        {
                            prop.SetValue(this, excelReader.GetDouble(1), null);
                        }
                        else if (prop.PropertyType == typeof(bool))
                        {
                            prop.SetValue(this, excelReader.GetBoolean(1), null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds Experiments from the tab. The first row is a header, then each row holds a name
        /// in column 0 and an integer value in column 1.
        /// </summary>
        private void PopulateExperiments(IExcelDataReader excelReader)
        {
            Experiments = new List<Experiment>();
            excelReader.Read(); // Header

            while (excelReader.Read())
            {
                var experimentName = excelReader.GetString(0);
                var experimentValue = excelReader.GetInt32(1);
                Experiments.Add(new Experiment { Name = experimentName, Value = experimentValue });
            }
        }

        /// <summary>
        /// Replaces both change lists. Column 0 is the resource name, column 1 the amount and
        /// column 2 the kind.
        /// </summary>
        private void PopulateChanges(IExcelDataReader excelReader)
        {
            Absolutes = new List<Resource>();
            Deltas = new List<Resource>();
            excelReader.Read(); // Header

            while (excelReader.Read())
            {
                var changeType = excelReader.GetString(2);
                var r = new Resource { Name = excelReader.GetString(0), Count = excelReader.GetDouble(1) };
                // The kind must be exactly "absolute" or "delta", with case counting; rows of any
                // other kind are dropped.
                if (changeType == "absolute")
                {
                    Absolutes.Add(r);
                }
                else if (changeType == "delta")
                {
                    Deltas.Add(r);
                }
            }
        }

        /// <summary>
        /// Returns false and changes nothing if the user's history already holds this Version;
        /// otherwise it applies the changes and returns true.
        /// </summary>
        public bool TryExecuteMod(User user)
        {
            if (user.UserModHistory.Contains(Version))
            {
                return false;
            }

            // Absolutes run before deltas, so a resource listed in both ends at absolute plus
            // delta: an absolute of 100 and a delta of 5 give 105.
            foreach (var resource in Absolutes)
            {
                user.GetResource(resource.Name).Count = resource.Count;
            }

            foreach (var resource in Deltas)
            {
                user.GetResource(resource.Name).Count += resource.Count;
            }

            // Recording the version after applying the changes makes a second call for this user
            // return false.
            user.UserModHistory.Add(Version);
            return true;
        }
    }
}
