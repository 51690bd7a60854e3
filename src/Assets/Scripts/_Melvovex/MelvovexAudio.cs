using DarkTonic.MasterAudio;

// The game's sound events, played through Master Audio; no effects while the sfx option is off.
public static class MelvovexAudio {

    public static float musicVolume {
        get { return MasterAudio.PlaylistMasterVolume; }
        set { MasterAudio.PlaylistMasterVolume = value; }
    }

    /// <summary>
    /// No delay, full volume, normal pitch.
    /// </summary>
    public static void WEvent(string _event) {
        WEvent(_event, 0, 1, 1);
    }

    /// <summary>
    /// Nothing plays while the sfx option is off. MasterAudio takes the delay after the pitch.
    /// </summary>
    public static void WEvent(string _event, float _delay, float _volume, float _pitch) {
        if (Options.sfxEnabled.content) {
            MasterAudio.PlaySound(_event, _volume, _pitch, _delay);
        }
    }
}
