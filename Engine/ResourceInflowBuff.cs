/*
 * Buff subtype that adds only the name of the resource it targets.
 */
namespace Engine
{
	public class ResourceInflowBuff : Buff
	{
		public ResourceInflowBuff()
		{
		}

        public string TargetResource { get; set; }
    }
}
