/*
 * Tests story play: clicks that finish or advance text, choices and their effects, variable,
 * affection and item checks with their redirect order, and random next nodes. Tests start a new
 * game themselves, then generate nodes with Jump and play on with clicks, waits and presses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// J2 to J10: story play in the game scene, and the routing rules they rest on.
public class StoryTests : Play
{
    [Fact]
    public void ClickingTheTextCompletesItThenAdvancesUnlessTheNodeOrAWindowForbidsIt()
    {
        NewGame();
        // A click at node 0 advances to the name request at node 1.
        Do("click");
        Assert.Equal(1, Node);
        Do("press Confirm");
        Jump(8);
        // The first click completes node 8's typing text; only the second click advances, to node
        // 10.
        Do("click");
        Assert.Equal("A cat crosses your path.", Text);
        Assert.Equal(8, Node);
        Do("click");
        Assert.Equal(10, Node);
        // Node 10 has choices, so a click there does not advance.
        Do("wait 3", "click");
        Assert.Equal(10, Node);
        Jump(11);
        // While the escape menu is open, a click is ignored. Once it is closed, the click advances
        // node 11 to 13.
        Do("wait 3", "key escape", "click");
        Assert.Equal(11, Node);
        Do("key escape", "click");
        Assert.Equal(13, Node);
    }

    [Fact]
    public void ShowFullTextOnClickOffAdvancesWhileTyping()
    {
        NewGame();
        // With this off, a click while node 8 is still typing advances straight away.
        Core.dialogue_text_object.GetComponent<CE_Dialogue>().showFullTextOnClick = false;
        Jump(8);
        Do("click");
        Assert.Equal(10, Node);
    }

    [Fact]
    public void ChoicesAppearWhenTheTextIsDoneAndAClickPlaysItsSoundAndGoesToItsNode()
    {
        ToFirstChoices();
        Assert.Equal(3, Node);
        // Once the text is done, node 3's option slots show its three choice labels in order.
        Assert.Equal(new[] { "Walk to the park", "Open the old library (needs the key)", "Call Bob (needs Alice's trust)" },
            Core.dialogue_option_spawn_points.Select(p => p.GetChild(0).GetChild(0).GetComponent<Text>().text));
        Do("press Walk");
        Assert.Equal(4, Node);
        Assert.Contains("sound: click", screen);
        // Choosing clears every option spawn point and hides the options area.
        Assert.All(Core.dialogue_option_spawn_points, p => Assert.Empty(p));
        Assert.False(Core.options_area.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void AChoiceAltersItsVariablesBeforeTheNextNodeIsGenerated()
    {
        ToFirstChoices();
        Do("press Walk");
        // Courage 1 is below the 2 with which Climb passes in ModesTests, so here Climb redirects
        // to 11.
        Assert.Equal(1, Db.custom_variables[Story.Courage].value);
        Do("wait 3", "click", "wait 3", "click", "wait 3", "click", "wait 3", "press Climb");
        Assert.Equal(11, Node);
    }

    [Fact]
    public void OptionsWaitForTheTypedText()
    {
        NewGame();
        Jump(3);
        // Half a second in, node 3's text is still typing and its options are hidden.
        Do("wait 0.5");
        Assert.False(Core.options_area.transform.GetChild(0).gameObject.activeSelf);
        Do("wait 2");
        Assert.Contains("[1] Walk to the park", screen);
    }

    [Fact]
    public void AChoiceRunsItsFunctions()
    {
        NewGame();
        // Alice is raised to 20 first. The press then runs the choice's function and the game
        // reaches node 6.
        Db.characters[Story.Alice].current_affection = 20;
        Jump(3);
        Do("wait 2");
        Assert.Contains("I got invoked!", Output(() => Do("press Call Bob", "wait 0.1")));
        Assert.Equal(6, Node);
    }

    // exact / less / more: passes when the enabled comparison holds, else goes to its redirect node.
    [Fact]
    public void VariableChecksPassOnTheirComparisonAndElseRedirect()
    {
        NewGame();
        // Each case checks Courage against 5 on node 11, which goes to 13 on a pass and 12 on a
        // fail. Exact passes only at 5, less passes at 3 but not 5, and more passes at 6 but not
        // 5. With no comparison enabled, the check fails.
        var cases = new (bool exact, bool less, bool more, int value, int expected)[]
        {
            (true, false, false, 5, 13), (true, false, false, 4, 12),
            (false, true, false, 3, 13), (false, true, false, 5, 12),
            (false, false, true, 6, 13), (false, false, true, 5, 12),
            (false, false, false, 5, 12),
        };
        foreach (var c in cases)
        {
            Db.custom_variables[Story.Courage].value = c.value;
            Dialogue(11).variableCheck = new List<variableCheck> { new variableCheck { variableId = Story.Courage, checkExactValue = c.exact, checkLessThan = c.less, checkMoreThan = c.more, valueToCheck = 5, redirectNodeIdOnCheckFail = 12 } };
            Jump(11);
            Do("wait 3", "click");
            Assert.Equal(c.expected, Node);
        }
    }

    [Fact]
    public void OnAClickAnItemFailureOverridesAnAffectionFailureWhichOverridesAVariableFailure()
    {
        NewGame();
        dialogue d = Dialogue(11);
        // Node 11 gets one failing check of each kind, each with its own target: item 21,
        // affection 20 and variable 12.
        d.variableCheck.Add(new variableCheck { variableId = Story.Courage, checkExactValue = true, valueToCheck = 99, redirectNodeIdOnCheckFail = 12 });
        d.affectionsCheck.Add(new affectionCheck { characterId = Story.Bob, minimumRequiredAffection = 99 });
        d.next_node_affection_fail = 20;
        d.itemCheck.Add(3);
        d.next_node_item_fail = 21;
        foreach (int expected in new[] { 21, 20, 12 })
        {
            Jump(11);
            Do("wait 3", "click");
            Assert.Equal(expected, Node);
            // Removing the failing item check, then the affection check, exposes the next failure
            // in line.
            if (expected == 21) d.itemCheck.Clear(); else d.affectionsCheck.Clear();
        }
    }

    [Fact]
    public void OnAChoiceAnItemFailureOverridesAnAffectionFailureWhichOverridesAVariableFailure()
    {
        NewGame();
        // Climb redirects to 11 on a variable fail. Courage 0 makes that check fail, and 2 lets it
        // pass to 12 once the other checks are cleared.
        choice climb = Core.choice_options.First(c => c.content.StartsWith("Climb"));
        Db.custom_variables[Story.Courage].value = 0;
        climb.affectionsCheck.Add(new affectionCheck { characterId = Story.Bob, minimumRequiredAffection = 99 });
        climb.next_node_affection_fail = 20;
        climb.itemCheck.Add(3);
        climb.next_node_item_fail = 21;
        foreach (int expected in new[] { 21, 20, 11, 12 })
        {
            Jump(10);
            Do("wait 2", "press Climb");
            Assert.Equal(expected, Node);
            if (expected == 21) climb.itemCheck.Clear(); else if (expected == 20) climb.affectionsCheck.Clear(); else Db.custom_variables[Story.Courage].value = 2;
        }
    }

    [Fact]
    public void AnUnknownVariableOrCharacterIdStopsTheChecks()
    {
        NewGame();
        dialogue d = Dialogue(11);
        // The unknown id 42 comes first in both lists. Reaching the Courage check (no comparison,
        // so failing) or Bob's 99 would send the node to 12 or 20. Ending on 13 shows that the
        // unknown id stopped each list's checks.
        d.variableCheck.Add(new variableCheck { variableId = 42, redirectNodeIdOnCheckFail = 12 });
        d.variableCheck.Add(new variableCheck { variableId = Story.Courage, redirectNodeIdOnCheckFail = 12 });
        d.affectionsCheck.Add(new affectionCheck { characterId = 42 });
        d.affectionsCheck.Add(new affectionCheck { characterId = Story.Bob, minimumRequiredAffection = 99 });
        d.next_node_affection_fail = 20;
        Jump(11);
        Do("wait 3", "click");
        Assert.Equal(13, Node);
    }

    [Fact]
    public void ARandomNextNodeIsDrawnFromRandomNodes()
    {
        NewGame();
        HashSet<int> onClick = new HashSet<int>(), onChoice = new HashSet<int>();
        // Thirty rounds, from node 7 and from node 10's "Let fate" choice, collect every node
        // drawn. Each set must hold both candidates and nothing else.
        for (int i = 0; i < 30; i++)
        {
            Jump(7);
            Do("wait 2", "click");
            onClick.Add(Node);
            Jump(10);
            Do("wait 2", "press Let fate");
            onChoice.Add(Node);
        }
        Assert.Equal(new[] { 8, 9 }, onClick.OrderBy(n => n));
        Assert.Equal(new[] { 12, 13 }, onChoice.OrderBy(n => n));
    }
}
