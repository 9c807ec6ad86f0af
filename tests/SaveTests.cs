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
        MelbeLix.PlayerPrefs.Clear();
        MelbeLix.PlayerPrefs.Load(file);
        Assert.Equal(42, MelbeLix.PlayerPrefs.Load<int>("GemsCollected"));
        GameScene.Build();
        Assert.Equal(42, GameDataManager.GemsCollected);
        Assert.Equal(new Vector3(1, 2, 3), GameDataManager.PlayerPosition);
        Play.Keys("-", 1);
        Assert.Equal("42", GUIManager.Instance.GemText.text);
    }
}
