// Stand-in for the DeltaDNA analytics SDK (DeltaDNA.EventBuilder): the named parameters of one
// analytics event, in the order added.
using System.Collections.Generic;

namespace DeltaDNA
{
    public class EventBuilder
    {
        readonly List<KeyValuePair<string, object>> m_parameters = new List<KeyValuePair<string, object>>();

        public EventBuilder AddParam(string key, object value)
        {
            m_parameters.Add(new KeyValuePair<string, object>(key, value));
            return this;
        }
    }
}
