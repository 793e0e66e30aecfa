// Stand-in for the Chartboost ad SDK: why an ad did not load.
namespace ChartboostSDK
{
    public enum CBImpressionError
    {
        NoAdFound
    }
}
