using UnityEngine;

// A remote setting: the providers' value for the key, or the default.
public class ServerBool
{
    string key;
    bool def;
    ServerConfigs.ProviderType type;

    public ServerBool(string _key, bool _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any)
    {
        key = _key;
        def = _default;
        type = _type;
    }

    public bool content
    {
        get
        {
            var p = ServerConfigs.Provider(key, type);
            return p != null ? p.GetBool(key, def) : def;
        }
    }
}
