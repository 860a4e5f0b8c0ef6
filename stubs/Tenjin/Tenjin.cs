// Stand-in for the Tenjin attribution SDK: it sends nothing and records what it is given.
using System.Collections.Generic;

public class Tenjin
{
    static readonly Dictionary<string, Tenjin> Instances = new Dictionary<string, Tenjin>();

    public string ApiKey { get; private set; }
    public bool Connected { get; private set; }

    public static Tenjin getInstance(string apiKey)
    {
        if (!Instances.TryGetValue(apiKey, out var instance)) Instances[apiKey] = instance = new Tenjin { ApiKey = apiKey };
        return instance;
    }

    public void Connect() => Connected = true;
}
