/*
 * At plugin start, finds an audio file in the plugin's own folder and loads it synchronously into
 * an AudioClip kept in a static field. Only after that load succeeds does it patch ItemDropship.
 * The Start postfix records every AudioSource under each ship, inactive ones included, in a shared
 * dictionary. Start and every Update then call Swap, which gives the loaded clip to any recorded
 * source whose clip name begins with "IcecreamTruck". If the load failed, or a ship has no
 * recorded sources, the game's audio is left untouched.
 */
using System;
using System.IO;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Networking;

namespace CustomDropshipMusic
{
    // Zamienia muzyke dropshipa na dowolny plik audio (.ogg / .wav / .mp3)
    // lezacy obok tej wtyczki. Drop do: ...\BepInEx\plugins\CustomDropshipMusic\
    [BepInPlugin(GUID, NAME, VERSION)]
    public class Plugin : BaseUnityPlugin
    {
        public const string GUID = "custom.dropshipmusic";
        public const string NAME = "CustomDropshipMusic";
        public const string VERSION = "1.0.0";

        internal static ManualLogSource Log;
        internal static AudioClip CustomClip;

        private void Awake()
        {
            // Log is assigned first because LoadClip and the patches write through it.
            Log = Logger;

            string dir = Path.GetDirectoryName(Info.Location);
            string path = FindAudioFile(dir);
            // With no file found, Harmony never patches, so the game keeps its own music.
            if (path == null)
            {
                Log.LogError("Nie znaleziono pliku audio (.ogg/.wav/.mp3) w folderze: " + dir);
                return;
            }

            CustomClip = LoadClip(path);
            if (CustomClip == null) { Log.LogError("Nie udalo sie wczytac: " + path); return; }
            CustomClip.name = NAME;
            Log.LogInfo("Wczytano muzyke dropshipa: " + Path.GetFileName(path) + " (" + CustomClip.length.ToString("0.0") + " s)");

            new Harmony(GUID).PatchAll(typeof(DropshipPatches));
        }

        private static string FindAudioFile(string folder)
        {
            // preferuj plik o nazwie dropship.*, inaczej pierwszy wspierany
            string[] exts = { ".ogg", ".wav", ".mp3" };
            // Extensions are tried in array order, so dropship.ogg wins over dropship.wav when
            // both exist.
            foreach (string ext in exts)
            {
                string candidate = Path.Combine(folder, "dropship" + ext);
                if (File.Exists(candidate)) return candidate;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                // The extension is lowercased so a file such as TRACK.OGG also matches; among
                // several matches, the first one Directory.GetFiles returns is used.
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (Array.IndexOf(exts, ext) >= 0) return file;
            }
            return null;
        }

        private static AudioClip LoadClip(string path)
        {
            // Any extension other than .wav or .mp3 is loaded as Ogg Vorbis; FindAudioFile only
            // returns these three.
            AudioType type = AudioType.OGGVORBIS;
            string ext = Path.GetExtension(path).ToLowerInvariant();
            if (ext == ".wav") type = AudioType.WAV;
            else if (ext == ".mp3") type = AudioType.MPEG;

            // Turns the local path into a file URI that UnityWebRequest can load.
            string uri = new Uri(path).AbsoluteUri;
            using (UnityWebRequest req = UnityWebRequestMultimedia.GetAudioClip(uri, type))
            {
                ((DownloadHandlerAudioClip)req.downloadHandler).streamAudio = false;
                req.SendWebRequest();
                // Loops until the request completes, so Awake blocks until the whole file is read
                // and decoded.
                while (!req.isDone) { }
                if (req.result != UnityWebRequest.Result.Success)
                {
                    Log.LogError(req.error);
                    return null;
                }
                return DownloadHandlerAudioClip.GetContent(req);
            }
        }
    }

    internal static class DropshipPatches
    {
        [HarmonyPatch(typeof(ItemDropship), "Start")]
        [HarmonyPostfix]
        private static void StartPostfix(ItemDropship __instance)
        {
            List<AudioSource> theirs = new List<AudioSource>();
            foreach (AudioSource src in __instance.GetComponentsInChildren<AudioSource>(true))
            {
                Plugin.Log.LogDebug("Dropship AudioSource: " + src.gameObject.name + " clip=" + (src.clip != null ? src.clip.name : "null"));
                theirs.Add(src);
            }
            // Entries are keyed by ship instance; a second Start for the same ship overwrites its
            // list.
            Sources[__instance] = theirs.ToArray();
            Swap(__instance);
        }

        [HarmonyPatch(typeof(ItemDropship), "Update")]
        [HarmonyPostfix]
        private static void UpdatePostfix(ItemDropship __instance)
        {
            // Runs every frame, so if the game later sets a music clip back on a recorded source,
            // it is swapped again.
            Swap(__instance);
        }

        private static readonly Dictionary<ItemDropship, AudioSource[]> Sources = new Dictionary<ItemDropship, AudioSource[]>();

        private static void Swap(ItemDropship ship)
        {
            if (Plugin.CustomClip == null) { return; }
            if (!Sources.TryGetValue(ship, out AudioSource[] sources)) {
                return;
            }
            foreach (AudioSource src in sources)
            {
                // Skipping sources that already hold the custom clip stops Update from restarting
                // playback every frame.
                if (src == null || src.clip == null || src.clip == Plugin.CustomClip) continue;
                // Podmieniamy TYLKO clip muzyki
                if (!src.clip.name.StartsWith("IcecreamTruck", StringComparison.OrdinalIgnoreCase))
                    continue;
                // Changing the clip on a playing source stops it, so a source that was playing is
                // restarted from the beginning with the new clip.
                bool wasPlaying = src.isPlaying;
                src.clip = Plugin.CustomClip;
                if (wasPlaying) src.Play();
            }
        }
    }
}
