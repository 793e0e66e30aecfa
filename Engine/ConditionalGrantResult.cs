namespace Engine
{
    /// <summary>
    /// A resource granted because GrantSource reached its configured count.
    /// </summary>
    public class ConditionalGrantResult : Winning
    {
        public ConditionalGrantResult() { }

        public string GrantSource { get; set; }
    }
}
