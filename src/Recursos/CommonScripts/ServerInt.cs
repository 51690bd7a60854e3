using UnityEngine;

// A remote setting: the providers' value for the key, or the default.
public class ServerInt
{
    string key;
    int def;
    ServerConfigs.ProviderType type;

    public ServerInt(string _key, int _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any)
    {
        key = _key;
        def = _default;
        type = _type;
    }

    public int content
    {
        get
        {
            var p = ServerConfigs.Provider(key, type);
            return p != null ? p.GetInt(key, def) : def;
        }
    }
}
