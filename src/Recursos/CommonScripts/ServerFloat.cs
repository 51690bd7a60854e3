using UnityEngine;

// A remote setting: the providers' value for the key, or the default.
public class ServerFloat
{
    string key;
    float def;
    ServerConfigs.ProviderType type;

    public ServerFloat(string _key, float _default, ServerConfigs.ProviderType _type = ServerConfigs.ProviderType.Any)
    {
        key = _key;
        def = _default;
        type = _type;
    }

    public float content
    {
        get
        {
            var p = ServerConfigs.Provider(key, type);
            return p != null ? p.GetFloat(key, def) : def;
        }
    }
}
