namespace Engine
{
    /// <summary>
    /// While held, experience from spins and from Exp payouts is doubled.
    /// </summary>
    public class DoubleExpBuff : Buff
    {
        public DoubleExpBuff()
        {
            Active = true;
        }
    }
}
