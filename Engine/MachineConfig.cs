using System;
using System.Collections.Generic;
using System.Reflection;
using Excel;

namespace Engine
{
    /// <summary>
    /// Base of every machine config. The Machine sheet is a list of key/value rows whose keys name
    /// public properties of the concrete config.
    /// </summary>
    public class MachineConfig
    {
        public const string MACHINE_TYPE_SLOT_MACHINE = "SlotMachine";
        public const string MACHINE_TYPE_SINGLE_LINE = "SingleLine";
        public const string MACHINE_TYPE_BONUS = "Bonus";
        public const string MACHINE_TYPE_FREE_SPIN = "FreeSpin";

        public MachineConfig()
        {
            ParsedMachineConfigKeys = new HashSet<string>();
        }

        public string MachineCategory { get; set; }
        public string BetResource { get; set; }

        /// <summary>
        /// Every key read from the Machine sheet, whether or not it named a property.
        /// </summary>
        public HashSet<string> ParsedMachineConfigKeys { get; private set; }

        /// <summary>
        /// Reads rows until the end of the sheet; there is no header. Column 0 is the key and
        /// column 1 is read with the getter for the property's type (string, int, float, double,
        /// bool or an enum by name). A blank value leaves the property at its default. Every row,
        /// known or not, is also handed to CheckForSpecialConfigEntry.
        /// </summary>
        protected void PopulateMachineConfig(IExcelDataReader excelReader)
        {
            PropertyInfo[] properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            while (excelReader.Read())
            {
                string key = excelReader.GetString(0);
                if (!string.IsNullOrEmpty(key))
                {
                    ParsedMachineConfigKeys.Add(key);

                    PropertyInfo prop = Array.Find(properties, p => p.Name == key);
                    if (prop != null && prop.CanWrite && !excelReader.IsDBNull(1))
                    {
                        SetProperty(prop, excelReader);
                    }
                }

                CheckForSpecialConfigEntry(excelReader);
            }
        }

        /// <summary>
        /// Called for each row of the Machine sheet, so subclasses can read rows that are not
        /// plain key/value pairs.
        /// </summary>
        public virtual void CheckForSpecialConfigEntry(IExcelDataReader excelReader)
        {
        }

        /// <summary>
        /// Parses an enum member by name, ignoring case. Numbers that name no member are refused.
        /// </summary>
        protected static bool TryParseEnum<T>(string value, out T result) where T : struct
        {
            return Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result);
        }

        private void SetProperty(PropertyInfo prop, IExcelDataReader excelReader)
        {
            Type type = prop.PropertyType;
            if (type == typeof(string))
            {
                prop.SetValue(this, excelReader.GetString(1), null);
            }
            else if (type == typeof(int))
            {
                prop.SetValue(this, excelReader.GetInt32(1), null);
            }
            else if (type == typeof(float))
            {
                prop.SetValue(this, excelReader.GetFloat(1), null);
            }
            else if (type == typeof(double))
            {
                prop.SetValue(this, excelReader.GetDouble(1), null);
            }
            else if (type == typeof(bool))
            {
                prop.SetValue(this, excelReader.GetBoolean(1), null);
            }
            else if (type.IsEnum)
            {
                string text = excelReader.GetString(1);
                object value;
                if (!Enum.TryParse(type, text, true, out value) || !Enum.IsDefined(type, value))
                {
                    throw new Exception("Machine Config value " + text + " is not valid for " + prop.Name);
                }
                prop.SetValue(this, value, null);
            }
        }
    }
}
