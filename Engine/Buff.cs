namespace Engine
{
    /// <summary>
    /// A lasting effect held by a user's BuffManager. A buff with no TargetMachine or
    /// TargetMachineType applies to every machine or machine type.
    /// </summary>
    public class Buff
    {
        public Buff()
        {
        }

        public bool Active { get; set; }
        public string TargetMachine { get; set; }
        public string TargetMachineType { get; set; }

        public bool IsMachineSpecific()
        {
            return !string.IsNullOrEmpty(TargetMachine);
        }

        public bool IsMachineTypeSpecific()
        {
            return !string.IsNullOrEmpty(TargetMachineType);
        }

        /// <summary>
        /// Copies the buff's own values; symbols and other shared config objects stay shared.
        /// </summary>
        public virtual Buff DeepCopy()
        {
            return (Buff)MemberwiseClone();
        }
    }
}
