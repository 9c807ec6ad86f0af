/*
 * Checks that values saved through GameDataManager reach save.data in the per-process temporary
 * save folder that Support sets up. The file is read back through MelbeLix.PlayerPrefs, and a
 * rebuilt scene shows the values. A separate dotnet process then runs Play.dll against a folder
 * whose save.data is plain text. Its output must contain the load message and must not contain
 * "Exception".
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests
{
    [Fact]
    public void Job17_ValueSavedThroughGameDataManagerIsReadBackFromTheFile()
    {
        GameScene.Build();
        var data = GameDataManager.Instance;
        data.SaveValue("GemsCollected", 42);
        data.SaveValue("PlayerPosition", new Vector3(1, 2, 3));
        data.SaveGame();
        string file = Path.Combine(Play.SaveFolder, "save.data");
        Assert.True(File.Exists(file));
        // Clearing first means the read-back below can only succeed from what Load takes from the
        // file, not from values still held in memory.
        MelbeLix.PlayerPrefs.Clear();
        MelbeLix.PlayerPrefs.Load(file);
        Assert.Equal(42, MelbeLix.PlayerPrefs.Load<int>("GemsCollected"));
        GameScene.Build();
        Assert.Equal(42, GameDataManager.GemsCollected);
        Assert.Equal(new Vector3(1, 2, 3), GameDataManager.PlayerPosition);
        // One idle frame gives the GUI a chance to write the loaded gem count into GemText.
        Play.Keys("-", 1);
        Assert.Equal("42", GUIManager.Instance.GemText.text);

        // The start program with a save file it can't read: it says so, and PlayerPrefs still works.
        string folder = Directory.CreateDirectory(Path.Combine(Play.SaveFolder, "unreadable")).FullName;
        File.WriteAllText(Path.Combine(folder, "save.data"), "not a save");
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Play.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
        // This is the same variable Play.UseTemporarySaveFolder sets for the test process, so the
        // child saves and loads in the unreadable folder instead.
        start.Environment["UNITY_PERSISTENT_DATA_PATH"] = folder;
        using var game = Process.Start(start);
        // Closing standard input gives the child an immediate end of input instead of leaving it
        // waiting for keys.
        game.StandardInput.Close();
        // Output is read to the end before WaitForExit, so a full output pipe cannot keep the
        // child from exiting.
        string output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        Assert.Contains("Could not load the save file", output);
        Assert.DoesNotContain("Exception", output);
    }
}
