namespace Engine
{
    public enum WildMultiplierType
    {
        /// <summary>
        /// Multiply is member 0 and therefore the default.
        /// </summary>
        Multiply,
        Add,
        Largest,
        /// <summary>
        /// The older StackableMultipliers setting; stacking multipliers adds them.
        /// </summary>
        Stack = Add
    }
}
