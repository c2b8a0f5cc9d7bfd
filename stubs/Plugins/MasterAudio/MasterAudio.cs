// Plug-in replacement: small working stand-in for MasterAudio (records sounds played, keeps muted playlists and buses).
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        /// <summary>Every sound group name passed to PlaySound, in order.</summary>
        public static readonly List<string> PlayedSounds = new List<string>();
        public static readonly HashSet<string> MutedPlaylists = new HashSet<string>();
        public static readonly HashSet<string> MutedBuses = new HashSet<string>();

        public static void PlaySound(string sType) { PlayedSounds.Add(sType); }
        public static void MutePlaylist(string playlistControllerName) { MutedPlaylists.Add(playlistControllerName); }
        public static void UnmutePlaylist(string playlistControllerName) { MutedPlaylists.Remove(playlistControllerName); }
        public static void MuteBus(string busName) { MutedBuses.Add(busName); }
        public static void UnmuteBus(string busName, bool shouldCheckMuteStatus = true) { MutedBuses.Remove(busName); }
    }
}
