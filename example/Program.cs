// The host's part: builds "SampleScene" and runs its frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host
{
    /// <summary>
    /// Objects that have already received Start; HashSet.Add is true only the first time, so Call
    /// sends Start once, just before that object's first message.
    /// </summary>
    private static readonly HashSet<GameObject> started = new();
    /// <summary>
    /// The object under the pointer after the last move or click; enter and exit messages go out
    /// only when this changes.
    /// </summary>
    private static GameObject hovered;

    public static void Main()
    {
        Load();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Run(line));
        }
    }

    public static void Load()
    {
        // The builder must be set first, because LoadScene calls it to fill the emptied scene.
        SceneManager.builder = Build;
        SceneManager.LoadScene("SampleScene");
    }

    private static void Build(string scene)
    {
        Camera.main = Make("Main Camera", 0, 0, -10).AddComponent<Camera>();
        GameObject controller = Make("Controller"), card = Make("Card", -6, 2.5f, 0, "back", 1.2f, 1.5f);
        var original = card.AddComponent<MemoryCard>();
        // Arguments come in name/value pairs, and each name must match a private field exactly as
        // spelled there, for example "soundSourse".
        Serialize(original, "controller", controller.AddComponent<SceneController>(), "cardBack", card.GetComponent<SpriteRenderer>().sprite);
        Serialize(controller.GetComponent<SceneController>(), "originalCard", original,
            "images", Enumerable.Range(0, 18).Select(i => new Sprite { name = "face" + i }).ToArray(),
            "scoreLabel", Label("Score", "Счет: 0"), "actionsLabel", Label("Actions", "Попыток: 72"),
            "timeLabel", Label("Time", "Времени: 108"), "soundSourse", Make("Audio").AddComponent<AudioSource>(),
            "matchSound", new AudioClip { name = "match" }, "lossSound", new AudioClip { name = "loss" },
            "winSound", new AudioClip { name = "win" });
        // Both screens start at x = 30, outside the view of the camera at the origin; the tests
        // expect them to move to (0, 0, -10).
        Make("Win Screen", 30);
        Make("Loss Screen", 30);
        Make("Cursor", 0, 0, 0, "cursor").AddComponent<CoursorController>().deltaX = 12;
        Serialize(Make("Restart", 7.5f, 4.2f, 0, "restart", 1.4f, 0.6f).AddComponent<UIButton>(), "targetObject", controller, "targetMessage", "Restart");
    }

    private static GameObject Make(string name, float x = 0, float y = 0, float z = 0, string sprite = null, float width = 0, float height = 0)
    {
        GameObject o = new(name) { transform = { position = new Vector3(x, y, z) } };
        if (sprite != null)
        {
            o.AddComponent<SpriteRenderer>().sprite = new Sprite { name = sprite };
        }
        if (width > 0)
        {
            o.AddComponent<BoxCollider>().size = new Vector3(width, height, 0);
        }
        return o;
    }

    private static TMP_Text Label(string name, string text)
    {
        var label = Make(name).AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    // Sets serialized fields as a scene file does.
    private static void Serialize(object target, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            // A name that matches no private instance field makes GetField return null, and then
            // this call throws.
            target.GetType().GetField((string)fields[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, fields[i + 1]);
        }
    }

    // Runs a typed line (move X Y, click X Y, wait S) and returns the screen.
    public static string Run(string line)
    {
        var word = line.Split(' ');
        // For "wait" this is the number of seconds; for "move" and "click" it is the screen x.
        float a = float.Parse(word[1]);
        if (word[0] != "wait")
        {
            Input.mousePosition = new Vector3(a, float.Parse(word[2]), 0);
            var p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Only x and y are tested against half the collider's size, and z is ignored: "click
            // 312 810" maps to world (-6, 2.5), inside the 1.2 × 1.5 box of the card there.
            var under = GameObject.scene.FirstOrDefault(o => o.GetComponent<BoxCollider>() is BoxCollider c
                && Math.Abs(p.x - o.transform.position.x) <= c.size.x / 2 && Math.Abs(p.y - o.transform.position.y) <= c.size.y / 2);
            if (under != hovered)
            {
                hovered?.SendMessage("OnMouseExit");
                under?.SendMessage("OnMouseEnter");
                hovered = under;
            }
            if (word[0] == "click")
            {
                // GUI.click keeps the pointer until the end of the first frame's OnGUI, so a click
                // can press a button only once.
                under?.SendMessage("OnMouseDown");
                under?.SendMessage("OnMouseUp");
                GUI.click = Input.mousePosition;
            }
            // A move or click then runs exactly one frame.
            a = 0;
        }
        // Frames = max(1, round(seconds / 0.02)): "wait 0.5" runs 25 frames and "wait 0" runs one.
        for (int i = 0; i < Math.Max(1, MathF.Round(a / Time.deltaTime)); i++)
        {
            Call("FixedUpdate");
            Call("Update");
            foreach (var routine in MonoBehaviour.routines.ToArray())
            {
                // A routine parked on WaitForSeconds loses deltaTime from its seconds each frame
                // and resumes once that reaches 0 or below; any other yield resumes every frame,
                // and a routine whose MoveNext returns false is dropped. The ToArray copy lets
                // routines start others during the pass.
                if (!(routine.Current is WaitForSeconds wait && (wait.seconds -= Time.deltaTime) > 0) && !routine.MoveNext())
                {
                    MonoBehaviour.routines.Remove(routine);
                }
            }
            // Only the buttons drawn in the last frame appear in the output.
            GUI.drawn.Clear();
            Call("OnGUI");
            GUI.click = null;
        }
        var screen = string.Join("  ", new[] { "Score", "Actions", "Time" }.Select(n => GameObject.Find(n).GetComponent<TMP_Text>().text));
        // Cards() sorts top row first, so each chunk of 9 is one grid row.
        foreach (var row in Cards().Chunk(9))
        {
            screen += "\n" + string.Join(" ", row.Select(c => c.GetComponent<SpriteRenderer>().sprite.name.PadLeft(6)));
        }
        screen += $"\nsounds: {string.Join(", ", AudioSource.played)}\nbuttons: {string.Join(" | ", GUI.drawn).Replace('\n', ' ')}";
        screen += string.Concat(new[] { "Win Screen", "Loss Screen", "Cursor" }.Select(n => $"\n{n} at {GameObject.Find(n).transform.position}"));
        // Each Run reports only the sounds played during its own frames.
        AudioSource.played.Clear();
        return screen + $"\nRestart {GameObject.Find("Restart").GetComponent<SpriteRenderer>().color}\n";
    }

    // Sends the message to each object still live, after its Start.
    private static void Call(string message)
    {
        // The snapshot keeps the loop going when a handler changes the scene, and the Contains
        // filter skips objects removed earlier in the same pass, such as all the old objects after
        // a restart reloads the scene; objects added during the pass wait for the next Call.
        foreach (var o in GameObject.scene.ToArray().Where(GameObject.scene.Contains))
        {
            if (started.Add(o))
            {
                o.SendMessage("Start");
            }
            o.SendMessage(message);
        }
    }

    /// <summary>
    /// Higher y comes first, so rows go top to bottom, then left to right within a row.
    /// </summary>
    public static IEnumerable<MemoryCard> Cards() => GameObject.scene.Select(o => o.GetComponent<MemoryCard>())
        .Where(c => c != null).OrderBy(c => -c.transform.position.y).ThenBy(c => c.transform.position.x);
}
