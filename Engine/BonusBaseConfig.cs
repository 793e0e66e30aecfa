namespace Engine
{
    /// <summary>
    /// Base of the bonus game configs. Their own settings are filled from the Machine sheet.
    /// </summary>
    public class BonusBaseConfig : MachineConfig
    {
        public BonusBaseConfig()
        {
        }

        public string Name { get; set; }
    }
}
