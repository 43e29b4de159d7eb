/*
 * Tests starting a new game from the main menu: the fade-out before the scene changes, the game's
 * first node, background, characters and music, and the music fading in to full volume.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void NewGameFadesOutAndStartsTheGameAtItsStartingNode()
    {
        Assert.Contains("[1] New game", screen);
        Do("press New game", "wait 0.2");
        Assert.Equal("main_menu", Scene);
        Assert.True(CE_Fade.fade.transition_obj.GetComponent<Image>().color.a > 0);
        Do("wait 0.8");
        Assert.Equal("game", Scene);
        Assert.Equal(0, Node);
        Assert.Contains("Narrator\nWelcome to the example story. Click the text to go on.\n", screen);
        Assert.Contains("[bg_street]\n[alice]\n[cat]\n", screen);
        AudioSource music = Core.GetComponent<AudioSource>();
        Assert.Equal("theme", music.clip.name);
        Assert.InRange(music.volume, 0.01f, 0.9f);
        Do("wait 2");
        Assert.Equal(1f, music.volume);
    }
}
