namespace Engine
{
    /// <summary>
    /// An experiment name and the variant chosen for it.
    /// </summary>
    public class Experiment
    {
        public Experiment()
        {
        }

        public string Name { get; set; }
        public int Value { get; set; }
    }
}
