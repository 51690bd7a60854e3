// Stand-in for Master Audio (Dark Tonic), not Master Audio's code: written for the game's audio wrapper.
// No sound: it records what it is asked to play.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        /// <summary>Sound groups and custom events asked for, in order.</summary>
        public static readonly List<string> played = new List<string>();
        public static readonly Dictionary<string, float> busVolumes = new Dictionary<string, float>();
        public static float PlaylistMasterVolume { get; set; } = 1f;

        /// <summary>
        /// No sound plays here; volume, pitch and delay are ignored.
        /// </summary>
        public static void PlaySound(string sType, float volume = 1f, float pitch = 1f, float delay = 0f) { played.Add(sType); }
        public static void FireCustomEvent(string customEventName, Transform originObject) { played.Add(customEventName); }
        public static void SetBusVolumeByName(string busName, float newVolume) { busVolumes[busName] = newVolume; }
    }
}
