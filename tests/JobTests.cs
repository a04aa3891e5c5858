/*
 * xUnit tests that play the game through Game.Command strings and then read what it exposes: scene
 * and fade status, the cat's position, animator flags and warmth, the save file, counts of live
 * components and the captured console. Before Game.Start, the constructor points the save path at
 * a fresh temporary folder, makes the Menu the current scene and redirects the console, so every
 * test sets out from the same state. Dispose restores the console and deletes the folder. Tests
 * that need a saved checkpoint write the file before Game.Start or before play.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The scripts and the engine keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh at the Menu, with its own save folder, and plays it
/// with the example's commands.</summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own directory and no save
    /// carries over.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    readonly StringWriter log = new();
    /// <summary>
    /// Kept so Dispose can give the console back after the constructor sends it into log.
    /// </summary>
    readonly TextWriter console = Console.Out;

    public JobTests()
    {
        Application.persistentDataPath = folder;
        SceneFader.currentScene = "Menu";
        // From here on, printed messages land in log, including the save notice counted by Saves
        // and the error checked in the cat-less hint test.
        Console.SetOut(log);
        Game.Start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(folder, true);
    }

    string SaveFile => Path.Combine(folder, "savecat.json");
    static Vector3 Cat => Game.cat.transform.position;
    static bool Animated(string name) => Game.cat.GetComponentInChildren<Animator>().GetBool(name);
    static int Count<T>() where T : Component => Object.FindObjectsByType<T>(FindObjectsSortMode.None).Length;
    /// <summary>
    /// Splitting on the notice gives one more piece than there are notices, so a log holding it
    /// once splits into two pieces and yields 1.
    /// </summary>
    int Saves => log.ToString().Split("Game Saved!").Length - 1;

    static void Do(params string[] commands)
    {
        foreach (var command in commands)
            Game.Command(command);
    }

    /// <summary>
    /// Doubled braces in the interpolated string are literal, so 1 gives {"checkpointID":1}, stored
    /// as Base64 of its UTF-8 bytes, the form the save-file test decodes.
    /// </summary>
    void SaveAt(int checkpoint) => File.WriteAllText(SaveFile, Convert.ToBase64String(Encoding.UTF8.GetBytes($"{{\"checkpointID\":{checkpoint}}}")));

    // From the spawn past the hint and the coffee, onto the step, off it with a late jump, down into
    // checkpoint 1.
    static void ToCheckpointOne() => Do("play", "wait 1.5", "right", "wait 3.3", "jump", "wait 2.3", "jump", "wait 0.6", "stop", "wait 1");

    [Fact]
    public void PlayFadesOutLoadsTheLevelAndFadesIn()
    {
        var fader = SceneFader.Instance;
        Do("play", "wait 0.3");
        // Matches reads the expected text as a regular expression whose dots match any character.
        Assert.Matches("scene=Menu fade=0.6", Game.Status());
        Do("wait 0.4");
        Assert.Equal("Level", Engine.Scene);
        Do("wait 0.6");
        // Engine objects test true only while they exist and are not destroyed, so the fader has
        // survived the scene change and a cat now exists.
        Assert.True(fader && Game.cat);
        Assert.Matches("scene=Level fade=0.00", Game.Status());
    }

    [Fact]
    public void RequestForTheSceneLoadingOrCurrentIsIgnored()
    {
        // Play is sent again during the fade-out and once more after the Level is current; neither
        // reloads, so the first cat is still the live one.
        Do("play", "wait 0.3", "play", "wait 0.5");
        var cat = Game.cat;
        Do("wait 0.5", "play", "wait 1.5");
        Assert.Same(cat, Game.cat);
        Assert.True(cat);
    }

    [Fact]
    public void ResetDeletesTheSaveAndPlayStartsAtCheckpointZero()
    {
        SaveAt(1);
        // Started again so that the game begins with the save already on disk before reset removes
        // it.
        Game.Start();
        Do("reset");
        Assert.False(File.Exists(SaveFile));
        Assert.Equal(0, SaveManager.instance.GetCheckpoint());
        Do("play", "wait 1.5");
        Assert.Equal(0, Game.cat.CheckpointID);
        Assert.Equal(0, Cat.x, 0.01);
    }

    [Fact]
    public void CatWalksFacesItsWayAndStopsBeforeAWall()
    {
        Do("play", "wait 1.5", "right", "wait 0.5");
        // At the walking speed of 3 seen in the second hint test, 0.5 s takes the cat from 0 to
        // 1.5.
        Assert.Equal(1.5, Cat.x, 0.01);
        Assert.True(Animated("walking"));
        Do("left", "wait 5");
        // Facing left shows as localScale.x flipped to -1.
        Assert.Equal(-1, Game.cat.transform.localScale.x);
        // Five seconds at speed 3 would carry it from 1.5 to -13.5, so stopping between -3.5 and
        // -3.4 shows something blocks it there.
        Assert.InRange(Cat.x, -3.5f, -3.4f);
        Do("stop", "wait 0.1");
        Assert.False(Animated("walking"));
    }

    [Fact]
    public void JumpFromTheGroundThenFlies()
    {
        Do("play", "wait 1.5", "jump", "wait 0.02");
        Assert.True(Animated("jumping") && Cat.y > 0.5f);
        // A second press just after the feet leave the ground gives no second jump.
        Do("wait 0.08", "jump", "wait 0.3");
        Assert.True(Animated("flying") && !Animated("jumping"));
        Do("wait 0.3");
        // The peak of the jump lies between 2.8 and 3.
        Assert.InRange(Cat.y, 2.8f, 3);
        Do("jump", "wait 1.2");
        // A press after the peak gives nothing, and the cat ends at 0.4, the height it rests at on
        // the ground.
        Assert.Equal(0.4, Cat.y, 0.01);
        Assert.False(Animated("flying"));
    }

    [Fact]
    public void PressJustBeforeLandingIsReplayed()
    {
        Do("play", "wait 1.5", "jump", "wait 1.3", "jump", "wait 0.3");
        Assert.True(Cat.y > 1);
    }

    [Fact]
    public void JumpJustAfterWalkingOffALedgeStillWorks()
    {
        Do("play", "wait 1.5", "right", "wait 3.3", "jump", "wait 2.3");
        Assert.InRange(Cat.y, 1.2f, 1.39f);
        Do("jump", "wait 0.5");
        // The cat is already falling off the step, between 1.2 and 1.39, when the press comes, yet
        // it still rises above 3.
        Assert.True(Cat.y > 3);
    }

    [Fact]
    public void WarmthDrainsShowsOnTheBarAndRestartsTheCatAtZero()
    {
        Do("play", "wait 1.5", "left", "wait 2");
        var warmth = Game.cat.WarmthLevel;
        // Two seconds away from any warmth source leaves it between 0.8 and 0.9.
        Assert.InRange(warmth, 0.8f, 0.9f);
        Assert.Equal(warmth, Game.bar.value);
        // The fill's red is 0.2 + 0.8 × warmth; warmth 0.85, for example, gives 0.88.
        Assert.Equal(0.2 + 0.8 * warmth, Game.fill.color.r, 0.001);
        Do("wait 8.6");
        // Warmth ran out and the cat came back full at checkpoint 0, so it is near x 0 instead of
        // far to the left.
        Assert.True(Game.cat.WarmthLevel > 0.99f && Cat.x > -1);
    }

    [Fact]
    public void CheckpointSavesOnceWarmsAndRefillsCoffee()
    {
        ToCheckpointOne();
        Assert.Equal(1, Game.cat.CheckpointID);
        Assert.Equal(1, Count<Coffee>());
        var warmth = Game.cat.WarmthLevel;
        Do("wait 0.5");
        // At the checkpoint, warmth rises by 0.1 in 0.5 s; after 0.6 s walking left it falls by
        // 0.05 in 0.5 s.
        Assert.Equal(warmth + 0.1, Game.cat.WarmthLevel, 0.001);
        Do("left", "wait 0.6", "stop");
        warmth = Game.cat.WarmthLevel;
        Do("wait 0.5");
        Assert.Equal(warmth - 0.05, Game.cat.WarmthLevel, 0.001);
        Do("right", "wait 0.6", "stop", "wait 0.1");
        // Walking back into the checkpoint does not save a second time, and the cup count stays at
        // one.
        Assert.Equal(1, Saves);
        Assert.Equal(1, Count<Coffee>());
    }

    [Fact]
    public void SaveFileHoldsTheCheckpointAndALaterLevelStartsThere()
    {
        ToCheckpointOne();
        Assert.Equal("{\"checkpointID\":1}", Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(SaveFile))));
        Do("esc", "wait 1.5", "play", "wait 1.5");
        // After leaving to the Menu and playing again, the cat starts at checkpoint 1's place, x
        // 17.
        Assert.Equal(17, Cat.x, 0.01);
    }

    [Fact]
    public void CoffeeAppearsIsDrunkFallsAndIsNotRefilledUntilACheckpointAsks()
    {
        Do("play", "wait 1.5");
        var cup = Object.FindAnyObjectByType<Coffee>();
        Assert.Equal(1, cup.GetComponent<SpriteRenderer>().color.a);
        Do("right", "wait 2.55");
        Assert.Equal(1, Game.cat.WarmthLevel, 0.02);
        // Once drunk, the cup gets a Rigidbody2D and grows past scale 1.
        Assert.NotNull(cup.GetComponent<Rigidbody2D>());
        Assert.True(cup.transform.localScale.x > 1);
        Game.cat.WarmthLevel = 0.5f;
        // A second touch, sent straight to the cup, restores nothing.
        cup.SendMessage("OnTriggerEnter2D", Game.cat.GetComponent<Collider2D>());
        Assert.Equal(0.5f, Game.cat.WarmthLevel);
        Do("stop", "wait 1.5");
        Assert.Equal(0, Count<Coffee>());
        Do("left", "wait 3");
        // Walking back left toward checkpoint 0's place at x 0 brings one cup back.
        Assert.Equal(1, Count<Coffee>());
    }

    [Fact]
    public void DangerSendsTheCatToItsCheckpointWarm()
    {
        SaveAt(1);
        Do("play", "wait 1.5", "right", "wait 1.2");
        // Starting at x 17, 1.2 s to the right meets danger, and the cat is back between 17 and 18
        // with full warmth.
        Assert.InRange(Cat.x, 17, 18);
        Assert.True(Game.cat.WarmthLevel > 0.99f);
    }

    [Fact]
    public void HintFadesInOpensPrintsSlowsThenGoes()
    {
        Do("play", "wait 1.5", "right", "wait 0.5");
        var hint = Object.FindAnyObjectByType<DialogTrigger>();
        // Halfway through its fade-in, alpha lies between 0.5 and 0.9.
        Assert.InRange(hint.GetComponent<SpriteRenderer>().color.a, 0.5f, 0.9f);
        Do("wait 0.4");
        // Near the hint, the cat walks at 1 instead of 3.
        Assert.Equal(1, Game.cat.GetComponent<Rigidbody2D>().linearVelocityX);
        Do("wait 0.4");
        Assert.Equal(1, Game.dialog.transform.localScale.x);
        // The message is being printed a few characters at a time.
        Assert.InRange(Game.text.text.Length, 1, 14);
        Do("wait 1.5");
        Assert.Equal("Jump with space", Game.text.text);
        Assert.Equal(0, Game.dialog.transform.localScale.x);
        // The shown hint is destroyed, and the one other hint in the level remains.
        Assert.False(hint);
        Assert.Equal(1, Count<DialogTrigger>());
    }

    [Fact]
    public void SecondHintWhileOneShowsNeitherOpensNorSlows()
    {
        Do("play", "wait 1.5", "right", "wait 0.9", "stop");
        var second = new GameObject("Second");
        second.AddComponent<BoxCollider2D>().isTrigger = true;
        second.AddComponent<SpriteRenderer>();
        // Game.Set assigns the trigger's message field, which gives the extra hint its own text.
        Game.Set(second.AddComponent<DialogTrigger>(), "message", "other");
        Do("wait 1.1", "right");
        // The extra hint is moved onto the cat while the first hint's dialog is still open.
        second.transform.position = Cat;
        Do("wait 0.1");
        Assert.Equal(3, Game.cat.GetComponent<Rigidbody2D>().linearVelocityX);
        Assert.StartsWith("Jump", Game.text.text);
    }

    [Fact]
    public void HintBeforeTheSavedCheckpointIsGoneAtStart()
    {
        SaveAt(1);
        Do("play", "wait 1.5");
        // With checkpoint 1 saved, the hint lying before it is gone at start, leaving one of the
        // two.
        Assert.Equal(1, Count<DialogTrigger>());
    }

    [Fact]
    public void HintWithoutACatLogsAnErrorAndRemovesItself()
    {
        Engine.RegisterScene("NoCat", () =>
        {
            new GameObject("Box").AddComponent<DialogController>();
            var hint = new GameObject("Hint");
            hint.AddComponent<BoxCollider2D>();
            hint.AddComponent<SpriteRenderer>();
            hint.AddComponent<DialogTrigger>();
        });
        // This scene has a dialog controller and a hint but no cat; one frame is enough for the
        // hint to report the error and remove itself.
        Engine.Start("NoCat");
        Engine.Frame();
        Assert.Equal(0, Count<DialogTrigger>());
        Assert.Contains("Error: Can't find cat or DialogController", log.ToString());
    }

    [Fact]
    public void ExitLoadsTheMenu()
    {
        SaveAt(1);
        Do("play", "wait 1.5", "right", "wait 0.8", "jump", "wait 6");
        Assert.Equal("Menu", Engine.Scene);
    }

    [Fact]
    public void EscapeLoadsTheMenuAndTheFirstExiterStays()
    {
        Do("play", "wait 1.5");
        var exiter = Exiter.instance;
        Do("esc", "wait 1.5");
        Assert.Equal("Menu", Engine.Scene);
        // An escape at the Menu, then play and escape again: the first exiter survives every
        // change, and no second one exists.
        Do("esc", "play", "wait 1.5", "esc", "wait 1.5");
        Assert.Equal("Menu", Engine.Scene);
        Assert.True(exiter);
        Assert.Equal(1, Count<Exiter>());
    }

    [Fact]
    public void CameraSnapsToTheCatThenFollowsPastItsDeadZone()
    {
        Do("play", "wait 1.5");
        Assert.Equal(0.4, Game.camera.transform.position.y, 0.01);
        Do("right", "wait 0.3");
        // For the first 0.3 s the cat stays inside the dead zone, so the camera does not move.
        Assert.Equal(0, Game.camera.transform.position.x);
        Do("wait 0.1");
        var gap = Cat.x - Game.camera.transform.position.x;
        Do("wait 0.02");
        // Outside the dead zone, each 0.02 s keeps 90% of the gap while the cat walks a further 3
        // × 0.02 = 0.06; a gap of 1.0 becomes 0.96.
        Assert.Equal(0.9 * gap + 0.06, Cat.x - Game.camera.transform.position.x, 0.001);
    }

    [Fact]
    public void ViewportKeepsTheTargetAspect()
    {
        Do("play", "screen 800 600", "wait 1.5");
        var rect = Game.camera.rect;
        // An 800×600 screen (aspect 1.333) against a 16:9 target (1.778) gives height 1.333 /
        // 1.778 = 0.75, centred with y = 0.125.
        Assert.Equal(0.125, rect.y, 0.001);
        Assert.Equal(0.75, rect.height, 0.001);
        Do("screen 2100 900", "wait 0.02");
        rect = Game.camera.rect;
        // A 2100×900 screen (aspect 2.333) gives width 1.778 / 2.333 = 0.762, centred with x = (1
        // − 0.762) / 2 = 0.119.
        Assert.Equal(0.119, rect.x, 0.001);
        Assert.Equal(0.762, rect.width, 0.001);
        Assert.Equal(1, rect.height);
    }
}
