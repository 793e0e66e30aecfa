using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// Holds feature states, at most one wanted per type, for as long as the spin options live.
    /// </summary>
    public class CFStateContainer
    {
        private List<object> states = new List<object>();

        /// <summary>
        /// The first state of type T, or null when none was added.
        /// </summary>
        public T GetState<T>() where T : class
        {
            return states.OfType<T>().FirstOrDefault();
        }

        public void AddState(object state)
        {
            states.Add(state);
        }
    }
}
