// Stand-in for the 2D Toolkit UI kit: the scale a sprite collection is built at.
public class tk2dSpriteCollectionSize
{
    internal readonly float PixelsPerMeterValue;

    private tk2dSpriteCollectionSize(float pixelsPerMeter)
    {
        PixelsPerMeterValue = pixelsPerMeter;
    }

    public static tk2dSpriteCollectionSize PixelsPerMeter(float pixelsPerMeter)
    {
        return new tk2dSpriteCollectionSize(pixelsPerMeter);
    }
}
