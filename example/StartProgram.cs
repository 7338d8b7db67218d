// The start program: it plays the Unity engine's part for the game on these machines. It builds the
// scene's one object, then reads commands from standard input until it ends:
//   key W                   presses that key (by its KeyCode name) for one frame
//   click PlayButtonClicked calls that UIManager method, as its button would
//   wait 1.5                runs frames for that much game time
//   screen                  prints the active scene as a tree (the stand-in for the renderer)
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class StartProgram
{
    public static void Main()
    {
        Boot();
        string line;
        while ((line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>
    /// A new scene: a GameObject with Core and its two AudioSources, and its first frame.
    /// </summary>
    public static void Boot()
    {
        Engine.Clear();
        var gameObject = new GameObject("Core");
        var core = gameObject.AddComponent<Core>();
        core.BGMAudio = gameObject.AddComponent<AudioSource>();
        core.BGMAudio.clip = Resources.Load<AudioClip>("Sounds/MenuMusic");
        core.SFXAudio = gameObject.AddComponent<AudioSource>();
        core.SFXAudio.clip = Resources.Load<AudioClip>("Sounds/Click");
        Engine.RunFrame();
    }

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "key":
                Engine.PressKey(Enum.Parse<KeyCode>(words[1]));
                Engine.RunFrame();
                break;
            case "click":
                try
                {
                    typeof(UIManager).GetMethod(words[1]).Invoke(Core.Instance.GetUIManager(), null);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.InnerException ?? e);
                }
                break;
            case "wait":
                for (var frames = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.FrameTime); frames > 0; frames--) Engine.RunFrame();
                break;
            case "screen":
                foreach (var root in Engine.Roots) _Print(root.transform, "");
                break;
        }
    }

    /// <summary>
    /// An object that is inactive or scaled to nothing is not seen, nor is anything under it.
    /// </summary>
    private static void _Print(Transform transform, string indent)
    {
        if (!transform.gameObject.activeSelf || transform.localScale == Vector3.zero) return;
        var p = transform.position;
        var text = transform.GetComponent<Text>();
        var image = transform.GetComponent<Image>();
        Console.WriteLine($"{indent}{transform.gameObject.name} ({p.x:0.##}, {p.y:0.##}, {p.z:0.##})"
                          + (text == null ? "" : $" \"{text.text}\"")
                          + (image == null ? "" : $" colour {image.color.r:0.##} {image.color.g:0.##} {image.color.b:0.##}"));
        foreach (Transform child in transform) _Print(child, indent + "  ");
    }
}
