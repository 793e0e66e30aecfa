/*
 * Turns a trade into two resource changes: the source count negated and the result count kept as
 * is. For example, source 5 Gems and result 100 Credits gives Gems -5 and Credits 100. Both
 * resources have to be set before GenerateTradeList is called.
 */
using System.Collections.Generic;

namespace Engine
{
	public class ResourceTrade
	{
		public ResourceTrade()
		{
		}

        public Resource SourceResource { get; set; }
        public Resource ResultResource { get; set; }

        public List<Resource> GenerateTradeList()
        {
            List<Resource> tradeList = new List<Resource>();

            tradeList.Add(new Resource() { Name = SourceResource.Name, Count = -SourceResource.Count });
            tradeList.Add(new Resource() { Name = ResultResource.Name, Count = ResultResource.Count });

            return tradeList;
        }
	}
}
