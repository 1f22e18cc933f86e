// Each test runs the example as its own process, one game session, in a fresh plugin folder.
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class DropshipMusicTests
{
    /// <summary>
    /// Both facts read this one run, so the example process starts once for them; the folder holds
    /// dropship.ogg and music.ogg fixtures.
    /// </summary>
    private static readonly Lazy<string[]> OggRun = new Lazy<string[]>(() => Run("dropship.ogg", "music.ogg"));

    // Takes pairs: a file's name in the plugin folder, then its fixture in data/.
    private static string[] Run(params string[] files)
    {
        string bin = AppContext.BaseDirectory;
        string folder = Directory.CreateTempSubdirectory().FullName;
        File.Copy(Path.Combine(bin, "CustomDropshipMusic.dll"), Path.Combine(folder, "CustomDropshipMusic.dll"));
        // The index steps by two, so an odd count of names makes files[i + 1] go past the array's
        // end.
        for (int i = 0; i < files.Length; i += 2)
            File.Copy(Path.Combine(bin, "data", files[i + 1]), Path.Combine(folder, files[i]));
        using Process example = Process.Start(new ProcessStartInfo("dotnet", new[] { Path.Combine(bin, "Example.dll"), folder }) { RedirectStandardOutput = true });
        // This reads until the example closes its output, which in effect waits for it to finish
        // before the folder is deleted.
        string output = example.StandardOutput.ReadToEnd();
        Directory.Delete(folder, true);
        return output.Split('\n');
    }

    [Fact]
    public void StartSwapsTruckMusicOnEverySourceUnderTheShip()
    {
        Assert.Contains(OggRun.Value, line => line.EndsWith("Wczytano muzyke dropshipa: dropship.ogg (2.5 s)"));
        // Spare is inactive but still gets the new clip, so the plugin also reaches inactive
        // sources, while Thrusters keeps ShipThrusters because it was not playing the truck clip.
        Assert.Contains("Start: Music CustomDropshipMusic playing", OggRun.Value);
        Assert.Contains("Start: Thrusters ShipThrusters", OggRun.Value);
        Assert.Contains("Start: Spare CustomDropshipMusic", OggRun.Value);
    }

    [Fact]
    public void UpdateSwapsTheTruckClipTheGamePutsBack()
    {
        // Program sets the truck clip back and plays it before Update; in the stub, setting a clip
        // stops the source, so "playing" here shows the plugin both swapped the clip and started
        // it again.
        Assert.Contains("Update: Music CustomDropshipMusic playing", OggRun.Value);
    }

    [Theory]
    [InlineData("dropship.ogg (2.5 s)", "other.mp3", "music.mp3", "dropship.wav", "music.wav", "dropship.ogg", "music.ogg")]
    [InlineData("dropship.wav (1.5 s)", "other.ogg", "music.ogg", "dropship.mp3", "music.mp3", "dropship.wav", "music.wav")]
    [InlineData("TRACK.MP3 (3.6 s)", "TRACK.MP3", "music.mp3")]
    public void ChoosesDropshipFileInExtensionOrderElseAnySupportedFile(string loaded, params string[] files)
    {
        Assert.Contains(Run(files), line => line.EndsWith("Wczytano muzyke dropshipa: " + loaded));
    }

    [Theory]
    [InlineData("Nie znaleziono pliku audio")]
    [InlineData("Nie udalo sie wczytac", "dropship.ogg", "music.wav")]
    public void LeavesTheGameMusicWhenNoFileLoads(string error, params string[] files)
    {
        string[] output = Run(files);
        Assert.Contains(output, line => line.Contains(error));
        // The truck clip is still playing after both steps, so a failed load never touches the
        // sources.
        Assert.Contains("Start: Music IcecreamTruckV2 playing", output);
        Assert.Contains("Update: Music IcecreamTruckV2 playing", output);
    }
}
