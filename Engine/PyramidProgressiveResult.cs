/*
 * One pyramid cell: an unscaled reward, whether to multiply it by the bet, and its pick weight.
 */
namespace Engine
{
    public class PyramidProgressiveResult
    {
        public Resource UnscaledWin;
        public bool ScaleResult;
        public float Weight;

        public PyramidProgressiveResult()
        {

        }

    }
}
