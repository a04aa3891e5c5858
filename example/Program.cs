// The host's part, which the engine and the player do in Unity: builds the Menu and the Level in code
// on the stand-in engine (plain boxes stand in for art), reads one command a line from standard input,
// hands it on as a button, a key or the cat's input message, and prints a status line after each wait.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Game
{
    public const string Usage = "commands: play, reset, left, right, stop, jump, esc, wait S, screen W H";
    const int GroundLayer = 6;

    // The Level's objects that the status line reads, set each time the Level is built.
    public static Cat cat;
    public static Slider bar;
    public static Image fill;
    public static DialogController dialog;
    public static TextMeshProUGUI text;
    public static Camera camera;

    static void Main()
    {
        Start();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            var output = Command(line);
            if (output != null)
                Console.WriteLine(output);
        }
    }

    /// <summary>Starts the game as a build does: the Menu first.</summary>
    public static void Start()
    {
        Engine.RegisterScene("Menu", BuildMenu);
        Engine.RegisterScene("Level", BuildLevel);
        Engine.Start("Menu");
    }

    /// <summary>Carries out one command; returns the line to print, if any.</summary>
    public static string Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var numbers = words.Skip(1).Select(word => float.TryParse(word, CultureInfo.InvariantCulture, out var n) ? n : float.NaN).ToArray();
        switch (words.FirstOrDefault())
        {
            case "play": Navigator.GoToScene("Level"); return null;
            case "reset": Navigator.ResetSave(); return null;
            case "left": Move(-1f); return null;
            case "right": Move(1f); return null;
            case "stop": Move(0f); return null;
            case "jump": if (cat) cat.SendMessage("OnJump"); return null;
            case "esc": InputAction.Press("<Keyboard>/escape"); return null;
            case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                Engine.Run(numbers[0]);
                return Status();
            case "screen" when numbers.Length == 2 && numbers.All(n => n >= 1):
                Screen.width = (int)numbers[0];
                Screen.height = (int)numbers[1];
                return null;
            default: return Usage;
        }
    }

    // As Unity's PlayerInput sends the "Move" action to the cat's scripts.
    static void Move(float direction)
    {
        if (cat)
            cat.SendMessage("OnMove", new InputValue(direction));
    }

    public static string Status()
    {
        var fadeImage = (Image)typeof(SceneFader).GetField("fadeImage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(SceneFader.Instance);
        var status = $"t={F(Time.time)} scene={Engine.Scene} fade={F(fadeImage.color.a)}";
        if (!cat)
            return status;
        var animator = cat.GetComponentInChildren<Animator>();
        var bools = new[] { "walking", "jumping", "flying" }.Where(animator.GetBool).ToArray();
        var p = cat.transform.position;
        var c = camera.transform.position;
        var r = camera.rect;
        return status + $" cat=({F(p.x)},{F(p.y)}) facing={F(cat.transform.localScale.x)} anim={(bools.Length > 0 ? string.Join(",", bools) : "-")}"
            + $" warmth={F(cat.WarmthLevel)} bar={F(bar.value)} fill=({F(fill.color.r)},{F(fill.color.g)},{F(fill.color.b)})"
            + $" checkpoint={cat.CheckpointID} saved={SaveManager.instance.GetCheckpoint()} dialog=\"{text.text}\" box={F(dialog.transform.localScale.x)}"
            + $" hints={Object.FindObjectsByType<DialogTrigger>(FindObjectsSortMode.None).Length} coffee={Object.FindObjectsByType<Coffee>(FindObjectsSortMode.None).Length}"
            + $" camera=({F(c.x)},{F(c.y)}) rect=({F(r.x)},{F(r.y)},{F(r.width)},{F(r.height)})";
    }

    static string F(float value) => value.ToString("0.00", CultureInfo.InvariantCulture);

    public static void BuildMenu()
    {
        var fader = Make("SceneFader", 0, 0).AddComponent<SceneFader>();
        var image = Make("FadeImage", 0, 0, Make("FadeCanvas", 0, 0).transform).AddComponent<Image>();
        image.color = new Color(0, 0, 0, 0);
        Set(fader, "fadeImage", image);
        Make("SaveManager", 0, 0).AddComponent<SaveManager>();
        Make("Exiter", 0, 0).AddComponent<Exiter>().pauseAction = new InputAction("Pause", binding: "<Keyboard>/escape");
    }

    // The Level, left to right: a wall, the spawn (checkpoint 0), a hint tied to checkpoint 0, coffee,
    // a step to jump on and walk off, checkpoint 1, a danger to jump over, a hint that stays, the exit.
    public static void BuildLevel()
    {
        Make("SaveManager", 0, 0).AddComponent<SaveManager>();
        foreach (var (name, x, y, width, height) in new[] { ("Ground", 15f, -0.5f, 50f, 1f), ("Wall", -4.5f, 2f, 1f, 4f), ("Step", 12f, 0.5f, 4f, 1f) })
            Box(Make(name, x, y), width, height).gameObject.layer = GroundLayer;

        // The cat comes before the hints: their Start reads its checkpoint, which its own Start loads.
        var body = Make("Cat", 0, 0.4f);
        body.AddComponent<Rigidbody2D>();
        Box(body, 0.8f, 0.8f);
        Make("Sprite", 0, 0, body.transform).AddComponent<Animator>();
        var feet = new[] { Make("FootLeft", -0.3f, -0.4f, body.transform).transform, Make("FootRight", 0.3f, -0.4f, body.transform).transform };
        bar = Make("WarmthBar", 0, 0).AddComponent<Slider>();
        fill = Make("Fill", 0, 0, bar.transform).AddComponent<Image>();
        cat = Set(body.AddComponent<Cat>(), "speed", 3f, "slowSpeed", 1f, "slowTime", 1f, "jumpForce", 7f, "grounding", feet,
            "groundLayer", (LayerMask)(1 << GroundLayer), "warmthDecrease", 0.1f, "warmthIncrease", 0.3f, "warmFillArea", fill,
            "coldColor", new Color(0.2f, 0.4f, 1f), "warmColor", new Color(1f, 0.5f, 0f), "warmthBar", bar);

        for (int id = 0; id < 2; id++)
            Set(Box(Make("Checkpoint" + id, 17 * id, 0.4f), 2, 2, true).gameObject.AddComponent<Checkpoint>(), "id", id);
        Hint("Hint", 3, "Jump with space", 0, true);
        Hint("Sign", 24, "The way out is ahead", -1, false);

        var cup = GameObject.Prefab("Coffee");
        Box(cup, 0.5f, 0.5f, true);
        cup.AddComponent<SpriteRenderer>();
        var coffee = Set(cup.AddComponent<Coffee>(), "appearingCurve", Curve(0, 0, 1, 1), "levitationCurve", Curve(0, 0, 0.25f, 1, 0.5f, 0));
        Set(Make("CoffeeSpawner", 6, 0.7f).AddComponent<CoffeeSpawner>(), "coffeePrefab", coffee);

        Box(Make("Danger", 21, 0.25f), 1, 0.5f, true).gameObject.AddComponent<Danger>();
        Set(Box(Make("Exit", 27, 1), 1, 2, true).gameObject.AddComponent<SceneSwitchTrigger>(), "sceneName", "Menu");

        var box = Make("DialogBox", 0, 0);
        text = Make("Text", 0, 0, box.transform).AddComponent<TextMeshProUGUI>();
        dialog = Set(box.AddComponent<DialogController>(), "printTextSpeed", 0.05f, "appearCurve", Curve(0, 0, 1, 1));

        var view = Make("Camera", 0, 0);
        view.transform.position = new Vector3(0, 0, -10);
        camera = view.AddComponent<Camera>();
        view.AddComponent<AspectRatioController>();
        Set(view.AddComponent<CameraController>(), "toFollow", cat.transform);
    }

    static void Hint(string name, float x, string message, int lastCheckpoint, bool destroyOnExit)
    {
        var go = Box(Make(name, x, 1), 1, 2, true).gameObject;
        go.AddComponent<SpriteRenderer>();
        Set(go.AddComponent<DialogTrigger>(), "message", message, "lastCheckpoint", lastCheckpoint, "destroyOnExit", destroyOnExit);
    }

    static GameObject Make(string name, float x, float y, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    static BoxCollider2D Box(GameObject go, float width, float height, bool isTrigger = false)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        return box;
    }

    static AnimationCurve Curve(params float[] timesAndValues) =>
        new(timesAndValues.Chunk(2).Select(key => new Keyframe(key[0], key[1])).ToArray());

    /// <summary>Sets serialized fields by name, private ones too, as the engine's scene loader does.</summary>
    public static T Set<T>(T target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2)
            typeof(T).GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, namesAndValues[i + 1]);
        return target;
    }
}
