// Stand-in for the Tenjin install-attribution SDK (Tenjin): hands out one BaseTenjin per API key.
using System.Collections.Generic;

public static class Tenjin
{
    static readonly Dictionary<string, BaseTenjin> s_instances = new Dictionary<string, BaseTenjin>();

    public static BaseTenjin getInstance(string apiKey)
    {
        BaseTenjin instance;
        if (!s_instances.TryGetValue(apiKey, out instance))
        {
            instance = new BaseTenjin(apiKey);
            s_instances[apiKey] = instance;
        }
        return instance;
    }
}
