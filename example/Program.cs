// The start: the mod loader's part (loads and starts the plugin from the folder given), then the
// game's (a dropship with three audio sources runs Start, then Update).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;

Assembly plugin = Assembly.LoadFrom(Path.Combine(Path.GetFullPath(args[0]), "CustomDropshipMusic.dll"));
new GameObject("BepInEx").AddComponent(plugin.GetTypes().First(type => type.GetCustomAttribute<BepInPlugin>() != null));

GameObject ship = new GameObject("ItemShip");
ItemDropship dropship = ship.AddComponent<ItemDropship>();
AudioClip truck = new AudioClip { name = "IcecreamTruckV2" };
AudioSource music = AddSource("Music", truck);
music.Play();
AddSource("Thrusters", new AudioClip { name = "ShipThrusters" });
AddSource("Spare", truck).gameObject.SetActive(false);

ship.SendMessage("Start");
Print("Start");
// The game puts its own clip back.
music.clip = truck;
music.Play();
ship.SendMessage("Update");
Print("Update");

AudioSource AddSource(string name, AudioClip clip)
{
    AudioSource source = new GameObject(name, ship).AddComponent<AudioSource>();
    source.clip = clip;
    return source;
}

void Print(string step)
{
    foreach (AudioSource source in dropship.GetComponentsInChildren<AudioSource>(true))
        Console.WriteLine(step + ": " + source.gameObject.name + " " + source.clip.name + (source.isPlaying ? " playing" : ""));
}
