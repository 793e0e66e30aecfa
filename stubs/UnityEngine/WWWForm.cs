// Stand-in for the Unity engine: the fields of a form to post. With no network they are never sent.
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly Dictionary<string, string> m_fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value)
        {
            m_fields[fieldName] = value;
        }
    }
}
