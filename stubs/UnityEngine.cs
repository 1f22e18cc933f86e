// Stand-in for the Unity engine: a plain object tree, audio sources and clips, and the web request
// that loads a clip from a file, its length read by the served decoder for its type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NAudio.Wave;
using NLayer;
using NVorbis;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();
        private readonly List<GameObject> children = new List<GameObject>();
        private bool active = true;

        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            parent?.children.Add(this);
        }

        /// <summary>
        /// This stub only sets a flag that InChildren reads; Unity also sends OnEnable or OnDisable
        /// to the object's scripts.
        /// </summary>
        public void SetActive(bool value) { active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Calls the new component's Awake at once, as the engine does.
        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Call(component, "Awake");
            return component;
        }

        public void SendMessage(string methodName)
        {
            // A message that no component answers is skipped silently here, unlike Unity's
            // default, which logs an error. The ToArray copy lets a called method add components
            // without breaking the loop.
            foreach (Component component in components.ToArray()) Call(component, methodName);
        }

        private static void Call(Component component, string methodName)
        {
            component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, null);
        }

        internal IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!active && !includeInactive) return Enumerable.Empty<T>();
            return components.OfType<T>().Concat(children.SelectMany(child => child.InChildren<T>(includeInactive)));
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.InChildren<T>(includeInactive).ToArray(); }
    }

    public class MonoBehaviour : Component { }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Component
    {
        private AudioClip current;

        // Setting a clip stops the source, as the engine does.
        public AudioClip clip { get { return current; } set { current = value; isPlaying = false; } }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }

    public enum AudioType { OGGVORBIS, WAV, MPEG }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest { uri = uri, downloadHandler = new DownloadHandlerAudioClip { audioType = audioType } };
        }
    }

    public class DownloadHandler { }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        internal AudioType audioType;
        internal AudioClip clip;

        public bool streamAudio { get; set; }

        public static AudioClip GetContent(UnityWebRequest www) { return ((DownloadHandlerAudioClip)www.downloadHandler).clip; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { Success, DataProcessingError }

        internal string uri;

        public DownloadHandler downloadHandler { get; internal set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        /// <summary>
        /// In this stub the request completes inside this call and returns nothing, while Unity's
        /// returns an asynchronous operation and sets isDone on a later frame. A decoder exception
        /// leaves clip null, and the exception's message goes to error with DataProcessingError.
        /// </summary>
        public void SendWebRequest()
        {
            DownloadHandlerAudioClip handler = (DownloadHandlerAudioClip)downloadHandler;
            try
            {
                handler.clip = new AudioClip { length = (float)Duration(new Uri(uri).LocalPath, handler.audioType).TotalSeconds };
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.DataProcessingError;
            }
            isDone = true;
        }

        private static TimeSpan Duration(string path, AudioType audioType)
        {
            if (audioType == AudioType.WAV) using (WaveFileReader reader = new WaveFileReader(path)) return reader.TotalTime;
            if (audioType == AudioType.MPEG) using (MpegFile reader = new MpegFile(path)) return reader.Duration;
            using (VorbisReader reader = new VorbisReader(path)) return reader.TotalTime;
        }

        /// <summary>
        /// This stub has nothing to release here, unlike Unity, which frees the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
