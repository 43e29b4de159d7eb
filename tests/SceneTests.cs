/*
 * Tests scene transitions: the fade-in on load, the fade of screen and music on the way back to
 * the main menu, the closing credits, and the story's export and import as XML. These tests start
 * at the main menu, so each test that needs the game begins by starting a new one.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J20 to J22: fades between scenes, the closing credits, and the story as XML.
public class SceneTests : Play
{
    static float FadeAlpha { get { return CE_Fade.fade.transition_obj.GetComponent<Image>().color.a; } }

    [Fact]
    public void TheGameFadesInOnLoad()
    {
        // Steps in short waits so the alpha is read right after the game scene loads, before the
        // fade-in has gone far.
        Do("press New game");
        while (Scene != "game") Do("wait 0.02");
        Assert.InRange(FadeAlpha, 0.85f, 1f);
        Do("wait 0.7");
        Assert.True(FadeAlpha <= 0);
    }

    [Fact]
    public void MainMenuFadesTheScreenAndTheMusicOutThenLoadsTheMenuWithoutTheKeptDatabase()
    {
        NewGame();
        Jump(2);
        // 0.3 s into the return, the screen and music are partly faded. By 0.6 s the music is
        // silent, and by 0.8 s the menu is loaded.
        Do("wait 3", "key escape", "press Main menu", "wait 0.3");
        AudioSource music = Core.GetComponent<AudioSource>();
        Assert.Equal("game", Scene);
        Assert.InRange(FadeAlpha, 0.5f, 0.9f);
        Assert.InRange(music.volume, 0.2f, 0.5f);
        Do("wait 0.3");
        Assert.Equal(0f, music.volume);
        Do("wait 0.2");
        Assert.Equal("main_menu", Scene);
        // The database object is gone, so a new game starts with its items unobtained again.
        Assert.True(CE_Database.core == null);
        NewGame();
        Assert.False(Db.items_list[0].obtained);
    }

    [Fact]
    public void TheCreditsRollFadeTheSoundAndScreenThenLoadTheMenu()
    {
        NewGame();
        Jump(21);
        Do("wait 3", "click");
        Assert.Equal("credits", Scene);
        Assert.Contains("Thank you for playing!", Do("wait 6"));
        CE_ClosingCredits credits = Game.Find<CE_ClosingCredits>();
        AudioSource music = credits.manager.GetComponent<AudioSource>();
        Image fade = credits.transitionObject.GetComponent<Image>();
        // After 6 s, the credits have scrolled partway and the music is untouched. The next 6.5 s
        // move them past 600, start the music fade and begin darkening the screen.
        Assert.InRange(credits.transform.localPosition.y, 250, 350);
        Assert.Equal(1f, music.volume);
        Do("wait 6.5");
        Assert.True(credits.transform.localPosition.y >= 600);
        Assert.True(music.volume < 1);
        Assert.InRange(fade.color.a, 0.01f, 0.2f);
        Do("wait 10");
        Assert.Equal("main_menu", Scene);
    }

    [Fact]
    public void TheStoryIsExportedAndImportedAsXmlWithoutIgnoredFields()
    {
        NewGame();
        Do("key escape", "press Export story");
        // The path is joined with a backslash. Where that is not a path separator, the file lands
        // beside the folder under a name starting with the folder's name, which Play.Dispose
        // deletes.
        string dialogueXml = File.ReadAllText(folder + "\\dialogue_example.xml");
        Assert.Contains("<content>Welcome to the example story. Click the text to go on.</content>", dialogueXml);
        Assert.DoesNotContain("background_image", dialogueXml);
        Assert.Contains("<content>Walk to the park</content>", File.ReadAllText(folder + "\\choices_example.xml"));
        // Import restores the edited content and the cleared choices. Fields the XML leaves out
        // come back null.
        Dialogue(8).content = "changed";
        Core.choice_options.Clear();
        Do("press Import story");
        Assert.Equal("A cat crosses your path.", Dialogue(8).content);
        Assert.Null(Dialogue(8).background_image);
        Assert.Equal(5, Core.choice_options.Count);
        Assert.Empty(Core.choice_options[1].itemCheck.Except(new[] { Story.Key }));
    }
}
