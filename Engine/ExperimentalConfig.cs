using System.Collections.Generic;

namespace Engine
{
    /// <summary>
    /// One config value per experiment variant, in variant order. Current is the selected variant,
    /// or variant 0 when the selected one was never loaded.
    /// </summary>
    public class ExperimentalConfig<T>
    {
        private int variant;

        public ExperimentalConfig()
        {
            ConfigData = new List<T>();
        }

        public List<T> ConfigData { get; set; }

        public T Current
        {
            get
            {
                if (ConfigData == null || ConfigData.Count == 0)
                    return default(T);

                if (variant >= 0 && variant < ConfigData.Count)
                    return ConfigData[variant];

                return ConfigData[0];
            }
        }

        public void SetVariant(int variant)
        {
            this.variant = variant;
        }
    }
}
