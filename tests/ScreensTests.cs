/*
 * Tests the game scene's windows and menus (backlog, characters, gallery, inventory, settings,
 * story tree and window toggles), plus the key bindings that open them. Each test starts a new
 * game, reaches a node with Jump, and reads the window objects or the text rendered to the screen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J11 to J16 and J23: the screens and windows of the game scene, and key bindings.
public class ScreensTests : Play
{
    public ScreensTests() { NewGame(); }

    /// <summary>
    /// Presses a button object by reference, as the gallery tiles are pressed, then lets a frame
    /// pass so the handler's effects show.
    /// </summary>
    void Click(Button button)
    {
        Engine.Press(button);
        Do("wait 0.02");
    }

    [Fact]
    public void TheBacklogListsEveryPlayedNodeWithItsSpeaker()
    {
        // The played nodes 0, 4 and 7 give three entries, each with its speaker and a blank line
        // before it.
        Jump(4);
        Jump(7);
        Do("key l");
        string log = "\nNarrator : Welcome to the example story. Click the text to go on.\n\nAlice : The park is quiet today. Look, a balloon!\n\nNarrator : Later that day...\n";
        Assert.Equal(log, Core.GetComponent<CE_Backlog>().log_text.GetComponent<Text>().text);
        // The second l closes the log, and the escape menu's Backlog button shows the same text.
        Do("key l", "key escape", "press Backlog");
        Assert.Contains(log, screen);
    }

    [Fact]
    public void TheCharactersScreenShowsEachCardFromTheDatabase()
    {
        Jump(2);
        Do("key escape", "press Characters");
        // Each card lists avatar, name, affection, description and status, then an icon and a
        // number. Alice's 30 comes from node 2.
        Assert.Contains("[alice_avatar]\nAlice\n30\nYour guide through town.\nFriend\n[female_icon]\n21\n", screen);
        Assert.Contains("[bob_avatar]\nBob\n10\nAlice's neighbour.\nStranger\n[male_icon]\n24\n", screen);
        Assert.Contains("[sam_avatar]\nSam\n0\nA traveller nobody knows.\nStranger\n[other_icon]\n30\n", screen);
    }

    [Fact]
    public void TheGalleryShowsUnlockedAndLockedPicturesAndEscapeClosesTheExpandedView()
    {
        Jump(5);
        Do("key escape", "press Gallery");
        Transform tiles = Core.GetComponent<CE_CG>().CGContainer.transform;
        // Node 5 unlocked only the first CG, so the second tile shows the locked sprite.
        Assert.Equal(new[] { "cg_painting", "locked" }, tiles.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite.name));
        GameObject expanded = Core.GetComponent<CE_CG>().ExpandedCG;
        Click(tiles.GetChild(0).GetComponent<Button>());
        Assert.Equal("cg_painting", expanded.GetComponent<Image>().sprite.name);
        // Escape closes the expanded picture. A locked tile expands to the locked sprite.
        Do("key escape");
        Assert.False(expanded.activeSelf);
        Click(tiles.GetChild(1).GetComponent<Button>());
        Assert.Equal("locked", expanded.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void TheInventoryShowsObtainedItemsByCategoryAndDropsOne()
    {
        Jump(2);
        // The two OK presses dismiss node 2's item notifications before i opens the inventory.
        Do("press OK", "press OK", "key i");
        Assert.Contains("[key]\n[", screen);
        Assert.Contains("] Key\n[map]\n[", screen);
        // The Tools category hides the map. All lists every obtained item, so after the key is
        // dropped only the map remains.
        Do("press Tools");
        Assert.DoesNotContain("[map]", screen);
        Do("press Key");
        Assert.Contains("[key]\nAn old iron key.\nKey\n", screen);
        // Dropping clears the item's obtained flag and closes the inspector.
        Do("press Drop");
        Assert.False(Db.items_list[0].obtained);
        Assert.False(Core.GetComponent<CE_Inventory>().inspector_object.activeSelf);
        Do("press All");
        Assert.DoesNotContain("[key]", screen);
        Assert.Contains("[map]", screen);
    }

    [Fact]
    public void KeyBindingsToggleTheirWindows()
    {
        CE_KeyBindings keys = Core.GetComponent<CE_KeyBindings>();
        // Each key flips its window, and a second press restores the former state, whichever it
        // was.
        foreach (var (key, window) in new[] { ("l", keys.logArea), ("h", keys.textArea), ("escape", keys.escMenuObject), ("i", keys.inventory), ("t", keys.ConvTreeArea) })
        {
            bool shown = window.activeSelf;
            Do("key " + key);
            Assert.NotEqual(shown, window.activeSelf);
            Do("key " + key);
            Assert.Equal(shown, window.activeSelf);
        }
        // With dev bindings off, t no longer opens the story tree.
        keys.enableDevBindings = false;
        Do("key t");
        Assert.False(keys.ConvTreeArea.activeSelf);
    }

    [Fact]
    public void ApplyCopiesTheSettingsIntoTheGame()
    {
        // The slider and field values take effect only on Apply: the volume reaches the music
        // source, and the log key becomes b.
        Do("key escape", "press Settings", "slide Volume 0.5", "slide Auto 2", "slide Skip 0.25", "type Log b", "press Apply");
        Assert.Equal(0.5f, Core.soundVolume);
        Assert.Equal(0.5f, Core.GetComponent<AudioSource>().volume);
        Assert.Equal(2f, Core.autoWaitTime);
        Assert.Equal(0.25f, Core.skipWaitTime);
        Do("press Close", "key b");
        Assert.True(Core.GetComponent<CE_Backlog>().log.activeSelf);
    }

    [Fact]
    public void TheStoryTreeLaysOutNodesAndChoicesAndMarksTheCurrentNode()
    {
        Jump(3);
        Do("key t");
        Transform content = Core.GetComponent<CE_KeyBindings>().CEVisualizerObject.transform.GetChild(0);
        // Tree nodes are picked out by their "node" sprite and named by their label.
        Image[] nodes = content.Cast<Transform>().Where(t => t.GetComponent<Image>().sprite.name == "node").Select(t => t.GetComponent<Image>()).ToArray();
        string[] labels = nodes.Select(n => n.name).ToArray();
        // The first three are nodes 0, 1 and 2 in order, and node 1 sits at y -300.
        Assert.Equal(new[] { Dialogue(0).label, Dialogue(1).label, Dialogue(2).label }, labels.Take(3));
        Assert.Contains("Walk to the park", labels);
        Assert.Contains(Dialogue(21).label, labels);
        // Pure green marks the current node 3 and its three choices.
        Assert.Equal(new[] { Dialogue(3).label, "Walk to the park", "Open the old library (needs the key)", "Call Bob (needs Alice's trust)" },
            nodes.Where(n => n.color.g == 1 && n.color.r == 0).Select(n => n.name));
        Assert.Equal(-300, nodes[1].transform.localPosition.y);
        // A choice added afterwards appears once the tree is closed and opened again.
        Core.choice_options.Add(new choice { node = 4, label = "Back to the square", next_node = 3 });
        Do("key t", "key t");
        Assert.Contains("Back to the square", content.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void WindowsOpenAndCloseAndXSwapsTwoObjects()
    {
        Do("key escape", "press Characters");
        Toggle swap = Core.GetComponent<Toggle>();
        // x hides ch and shows chr, and a second x swaps them back.
        Do("key x");
        Assert.False(swap.ch.activeSelf);
        Assert.True(swap.chr.activeSelf);
        Do("key x");
        Assert.True(swap.ch.activeSelf);
        // Close hides the window that holds ch.
        Do("press Close");
        Assert.False(swap.ch.transform.parent.gameObject.activeSelf);
        // Exit only asks, and Close dismisses the question.
        Do("key escape", "press Main menu", "wait 2", "press Exit");
        Assert.Contains("Quit the game?", screen);
        Do("press Close");
        Assert.DoesNotContain("Quit the game?", screen);
    }
}
