/*
 * Buff subtype that adds no members of its own.
 */
namespace Engine
{
    public class ResultLayoutAdjustmentBuff : Buff
    {
        public ResultLayoutAdjustmentBuff() { }
    }
}
