/*
 * Tests auto mode, skip mode, the name request form, the countdown and the loading of the next
 * level. Each test starts a new game and drives it with Jump, timed waits and button presses. It
 * then checks the current node, the mode flags and the labels shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J6 to J10: auto, skip, name request, countdown and level loads.
public class ModesTests : Play
{
    public ModesTests() { NewGame(); }

    static string AutoLabel { get { return Core.autoText.GetComponent<Text>().text; } }

    [Fact]
    public void AutoAdvancesAfterTheTextAndAutoWaitTimeUntilAChoiceNode()
    {
        Jump(4);
        // Node 4's text is already done, so pressing Auto has moved on to node 7 by the time the
        // press returns.
        Do("wait 3", "press Auto");
        Assert.Equal(7, Node);
        Assert.Equal("Auto (On)", AutoLabel);
        Assert.Contains("[4] Stop auto", screen);
        // Node 7 advances only after its typed text plus the auto wait: it is still there at 1.5 s
        // and on node 8 by 2.1 s.
        Do("wait 1.5");
        Assert.Equal(7, Node);
        Do("wait 0.6");
        Assert.Equal(8, Node);
        // Node 10 has choices, so auto stops there, and its label and click catcher are reset.
        Do("wait 3");
        Assert.Equal(10, Node);
        Assert.False(Core.auto);
        Assert.Equal("Auto (off)", AutoLabel);
        Assert.False(Core.clickCatcher.activeSelf);
    }

    [Fact]
    public void AutoTurnsOffOnTheClickCatcherAndAtChoiceNameAndLevelLoadNodes()
    {
        Jump(4);
        Do("wait 3", "press Auto", "press Stop auto", "wait 5");
        Assert.False(Core.auto);
        Assert.Equal(7, Node);
        // Nodes 3, 13 and 1 each turn auto off when generated. The added choice checks node 13
        // again with a choice on it.
        foreach (int node in new[] { 3, 13, 1 })
        {
            Core.auto = true;
            Jump(node);
            Assert.False(Core.auto);
        }
        Core.choice_options.Add(new choice { node = 13, label = "Stay", next_node = 13 });
        Core.auto = true;
        Jump(13);
        Assert.False(Core.auto);
    }

    [Fact]
    public void SkipAdvancesEverySkipWaitTimeUntilADecisionNode()
    {
        Jump(4);
        // Skip moves on one node every 0.5 s and turns itself off on reaching node 10's choices.
        Do("wait 3", "press Skip");
        Assert.Equal(7, Node);
        Assert.True(Core.skip);
        Do("wait 0.5");
        Assert.Equal(8, Node);
        Do("wait 0.5");
        Assert.Equal(10, Node);
        Assert.False(Core.skip);
        Do("wait 1");
        Assert.Equal(10, Node);
    }

    [Fact]
    public void TheNameFormSetsTheNameShownInTextAndAsSpeaker()
    {
        Do("click");
        Assert.True(Core.requestForm.activeSelf);
        // A click while the backlog is open closes it without leaving node 1.
        Do("key l", "click");
        Assert.False(Core.GetComponent<CE_Backlog>().log.activeSelf);
        Assert.Equal(1, Node);
        // OK only asks for confirmation. Confirm applies the name, which then appears in node text
        // and in the speaker frame.
        Assert.Contains("Choose the name : Robin?", Do("type Name Robin", "press OK"));
        Do("press Confirm", "click", "click", "wait 4");
        Assert.Equal("Nice to meet you, Robin. Take this key and this map.", Text);
        Do("press OK", "press OK", "click", "wait 2");
        Assert.Contains("[name_frame]\nRobin\nThank you!", screen);
    }

    [Fact]
    public void TheCountdownRedirectsWhenTimeRunsOut()
    {
        // Node 10's countdown starts at 8.00 and loses one each second. When time runs out, the
        // game redirects to node 11 and hides the countdown.
        Jump(10);
        Do("wait 0.1");
        Assert.True(CountDown.activeSelf);
        Assert.Equal("8.00", CountDown.transform.GetChild(0).GetComponent<Text>().text);
        Do("wait 1");
        Assert.Equal("7.00", CountDown.transform.GetChild(0).GetComponent<Text>().text);
        Do("wait 8");
        Assert.Equal(11, Node);
        Assert.False(CountDown.activeSelf);
    }

    [Fact]
    public void ChoosingInTimeStopsTheCountdown()
    {
        Db.custom_variables[Story.Courage].value = 2;
        Jump(10);
        // With Courage at 2, Climb passes its check to node 12. Choosing stops the countdown, so
        // no redirect follows.
        Do("wait 2", "press Climb");
        Assert.Equal(12, Node);
        Do("wait 8");
        Assert.Equal(12, Node);
        Assert.False(CountDown.activeSelf);
    }

    static GameObject CountDown { get { return Core.GetComponent<CE_CountDown>().countDownObject; } }

    [Fact]
    public void ALevelLoadOnClickFadesToTheNextSceneAtItsCustomStartingNode()
    {
        // A click at node 13 starts a fade. Half a second later the scene is still "game"; a
        // second after that, chapter_2 is loaded at its own starting node, 20.
        Jump(13);
        Do("wait 3", "click", "wait 0.5");
        Assert.Equal("game", Scene);
        Do("wait 1");
        Assert.Equal("chapter_2", Scene);
        Assert.Equal(20, Node);
        Assert.Contains("Chapter 2: the next morning.", screen);
        Do("click", "wait 2", "click", "click");
        Assert.Equal("credits", Scene);
    }
}
