using System.Collections.Generic;
using UnityEngine;

// The remote settings: the providers asked for a value (ServerInt, ServerFloat, ServerBool); none holding it, the default.
public static class ServerConfigs
{
    public enum ProviderType
    {
        Any
    }

    public static List<ServerProvider> providers = new List<ServerProvider>();

    public static void Initialize()
    {
        providers.Add(new ServerProvider());
        foreach (var p in providers)
        {
            p.Initialize();
        }
    }

    public static void TryConnect()
    {
        foreach (var p in providers)
        {
            if (p.Enabled())
            {
                p.TryConnect();
            }
        }
    }

    // the first enabled provider of that type holding the key, or null
    public static ServerProvider Provider(string _key, ProviderType _type)
    {
        foreach (var p in providers)
        {
            if ((_type == ProviderType.Any || p.provider == _type) && p.Enabled() && p.HasValue(_key))
            {
                return p;
            }
        }
        return null;
    }
}
