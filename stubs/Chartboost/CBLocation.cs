// Stand-in for the Chartboost ad SDK: a named place in the game where an ad can show.
namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation Pause = new CBLocation("Pause");
        public static readonly CBLocation TurnComplete = new CBLocation("Turn Complete");

        private readonly string m_name;

        private CBLocation(string name)
        {
            m_name = name;
        }

        public override string ToString()
        {
            return m_name;
        }
    }
}
