// Stand-in for the BepInEx mod loader: the plugin attribute, the plugin base class and its log.
using System;
using System.Reflection;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// GUID and Version are ignored in this stub, while BepInEx keeps both on the attribute.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { this.Name = Name; }
        public string Name { get; }
    }

    public class PluginInfo
    {
        public string Location { get; internal set; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            Info = new PluginInfo { Location = GetType().Assembly.Location };
            Logger = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        public PluginInfo Info { get; }
        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) { this.sourceName = sourceName; }

        public void LogDebug(object data) { Log("Debug", data); }
        public void LogInfo(object data) { Log("Info", data); }
        public void LogError(object data) { Log("Error", data); }

        /// <summary>
        /// This stub writes each entry straight to the console as "[level : name] data"; BepInEx
        /// instead hands it to its registered log listeners.
        /// </summary>
        private void Log(string level, object data) { Console.WriteLine("[" + level + " : " + sourceName + "] " + data); }
    }
}
