#if TRUE_PLUGIN
using Firebase.RemoteConfig;
#endif
using UnityEngine;






public class ServerProvider
{
    // connecting attributes
    protected float lastTime; // last time will be with 0
    protected bool initialized;

    protected ServerInt minutesInterval;
    protected const int minutesIntervalOriginal = 60;

    // current configurations afecting the update time
    public ServerConfigs.ProviderType provider;

    // get states
    public bool getFirst;

    #region cycle
    // called only 1 time at app start
    public virtual void Initialize()
    {
    }

    // called evry process time. counts for every provider it is needed to check 1 all time clock
    public virtual void TryConnect()
    {
    }

    // called everytime to test if no need to refresh
    public virtual void Process()
    {
    }

    // name of current provider
    public virtual string Name()
    {
        return "void";
    }

    // can be connected to multiple providers but if no enabled we also get never connect and no overcharge of requests or waits
    public virtual bool Enabled()
    {
        return true;
    }
    #endregion

    #region helpers test
    public virtual bool HasValue(string _key)
    {
        return false;
    }
    #endregion

    #region getters ints
    public virtual int GetInt(string _key, int _default)
    {
        return _default;
    }
    #endregion

    #region getters string
    public virtual string GetString(string _key, string _default) // because string can be null we need a explicit default value
    {
        return _default;
    }
    #endregion

    #region getters float
    public virtual float GetFloat(string _key, float _default)
    {
        return _default;
    }
    #endregion

    #region getting bool
    public virtual bool GetBool(string _key, bool _default)
    {
        return _default;
    }
    #endregion
}
