/*
 * Holds two settable integers, reel and curve.
 */
namespace Engine
{
    public class RespinData
    {
        public RespinData() {  }

        public int reel { get; set; }
        public int curve { get; set; }
    }
}
