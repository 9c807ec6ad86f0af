/*
 * Plays the title screen and the start of a run frame by frame, checking time scale, music, the HP
 * and MP sliders, the menu panels, the walk-in cinematic and the return of player control.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void Job01_TitleThenSpaceStartsARunWithTheWalkIn()
    {
        GameScene.Build();
        // Fifty idle frames, one Return frame and 199 more idle frames: Return does not leave the
        // title, so the title music is still playing afterwards.
        Play.Keys("-", 50);
        Play.Keys("Return", 1);
        Play.Keys("-", 199);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("title", IntroloopPlayer.Instance.Current.name);
        var gui = GUIManager.Instance;
        Assert.Equal(PlayerManager.Instance.maxHealth, gui.SliderHP.value);
        Assert.Equal(PlayerManager.Instance.maxMana, gui.SliderMP.value);
        Play.Keys("Space", 1);
        // Seventy frames after Space, MenuPanels[11] is fully shown and MenuPanels[2] is hidden.
        Play.Keys("-", 70);
        Assert.Equal(1f, gui.MenuPanels[11].alpha);
        Assert.False(gui.MenuPanels[2].gameObject.activeSelf);
        Play.Keys("-", 40);
        // Forty frames later the walk-in cinematic holds control and the start area music is
        // playing.
        Assert.True(ManagerCinematic.Instance.IsPlaying);
        Assert.False(PlayerManager.Instance.IsInputEnabled);
        Assert.Equal("startArea", IntroloopPlayer.Instance.Current.name);
        float before = PlayerManager.Instance.transform.position.x;
        Play.Keys("-", 190);
        Assert.False(ManagerCinematic.Instance.IsPlaying);
        Assert.True(PlayerManager.Instance.IsInputEnabled);
        // During the walk-in the player moves more than 10 units right without any key held.
        Assert.True(PlayerManager.Instance.transform.position.x > before + 10);
        float x = PlayerManager.Instance.transform.position.x;
        // Twenty frames of A move the player over one unit left, proving input is live again.
        Play.Keys("A", 20);
        Assert.True(PlayerManager.Instance.transform.position.x < x - 1);
    }
}
