using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example afresh, with its own save folder, at the main menu.</summary>
public abstract class Play : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "ce-test-" + Guid.NewGuid().ToString("N"));
    protected string screen;

    protected Play() { screen = Game.Setup(folder); }

    public void Dispose()
    {
        Directory.Delete(folder, true);
        foreach (string xml in Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(folder) + "*.xml")) File.Delete(xml);
    }

    protected string Do(params string[] commands)
    {
        foreach (string command in commands) screen = Game.Do(command);
        return screen;
    }

    protected static ChoiceEngineCore Core { get { return ChoiceEngineCore.core; } }
    protected static CE_Database Db { get { return CE_Database.core; } }
    protected static int Node { get { return Core.nodes[Core.nodes.Count - 1]; } }
    protected static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }
    protected static string Text { get { return Core.dialogue_text_object.GetComponent<Text>().text; } }
    protected static dialogue Dialogue(int node) { return Core.dialogue_prefs.First(d => d.node == node); }

    protected void NewGame() { Do("press New game", "wait 1"); }

    // Goes to a node as the scripts do: appended to the played nodes, then generated.
    protected static void Jump(int node)
    {
        Core.nodes.Add(node);
        Core.gen(node, false);
    }

    // From the start to the first choices: name "Robin", both items received, options shown.
    protected void ToFirstChoices()
    {
        NewGame();
        Do("click", "type Name Robin", "press OK", "press Confirm", "click", "click", "press OK", "press OK", "click", "click", "wait 2");
    }

    protected static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(console); }
        return output.ToString();
    }
}
