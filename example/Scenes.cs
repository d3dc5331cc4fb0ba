// The host's part: each scene built in code as a Unity scene file would hold it, with blank placeholders
// for art and effects. The tests build the same scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using Level;
using Level.Ending;
using Trigger;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds each example scene from code for Host. The built scene's line, state and summary are
/// published through Current, and its UI actions through Buttons. Play registers these builders and
/// then loads scenes by name.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// State and Summary are lambdas over the scene's components, so each call formats the values
    /// of that moment, not those at build time.
    /// </summary>
    public record Info(Transform Line, Func<string> State, Func<string> Summary);

    /// <summary>
    /// Same spellings as the names Register passes to Host.Register.
    /// </summary>
    public static readonly string[] Names = { "level", "tracker", "control" };
    /// <summary>
    /// Each builder replaces this at its end, so it describes the scene built last.
    /// </summary>
    public static Info Current;
    /// <summary>The scene's UI buttons, bound as their onClick would be.</summary>
    public static readonly Dictionary<string, Action> Buttons = new Dictionary<string, Action>();

    /// <summary>
    /// Must run before a scene is loaded by name; Play does it in its static constructor.
    /// </summary>
    public static void Register()
    {
        Host.Register("level", LevelScene);
        Host.Register("tracker", TrackerScene);
        Host.Register("control", ControlScene);
    }

    /// <summary>
    /// Prints the frame time to two decimals, e.g. "[1.50] event: OnTurn".
    /// </summary>
    static void Say(string text) => Console.WriteLine($"[{Time.time:0.00}] {text}");
    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>
    /// The box is centred between the corners and scaled to their span, so a default-size
    /// BoxCollider covers exactly min to max. For example, the upper floor (-3, -1, -3) to (10, 0,
    /// 12) gets centre (3.5, -0.5, 4.5) and scale (13, 1, 15). The tag is what tests and game code
    /// find it by.
    /// </summary>
    static GameObject Box(string name, string tag, Vector3 min, Vector3 max, bool trigger = false)
    {
        var box = new GameObject(name) { tag = tag };
        box.transform.position = (min + max) / 2;
        box.transform.localScale = max - min;
        box.AddComponent<BoxCollider>().isTrigger = trigger;
        return box;
    }

    static GameObject Child(string name, GameObject parent, Vector3 localPosition, bool active = true)
    {
        var child = new GameObject(name);
        // The parent is set before localPosition, so the offset is measured from the parent.
        // Setting it on a parentless object would fix a world position that parenting then keeps.
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        child.SetActive(active);
        return child;
    }

    static GameObject Prefab(string name, string tag = "Untagged") => Host.KeepAsPrefab(new GameObject(name) { tag = tag });
    /// <summary>
    /// Mono PCM at 44100 Hz, so a 30 s clip holds 30 × 44100 = 1,323,000 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    /// <summary>
    /// The clip may be null; the control scene's sources get theirs through Control.
    /// </summary>
    static AudioSource Source(string name, AudioClip clip = null)
    {
        var source = new GameObject(name).AddComponent<AudioSource>();
        source.clip = clip;
        return source;
    }

    static GameControl.EffectSettings Effect(string name, float lifeTime) =>
        new GameControl.EffectSettings { effect = Prefab(name), lifeTime = lifeTime };

    // The level scene: the upper floor with a turn, a step down to the lower floor, a diamond, a second turn,
    // a teleport, the Ending with its doors and the win trigger. An Obstacle waits behind each turn.
    static void LevelScene()
    {
        // The upper floor's top is at y 0 and the lower floor's at y -1, giving a one-unit step
        // down where the lower floor begins at x 10.
        Box("Upper floor", "Untagged", V(-3, -1, -3), V(10, 0, 12));
        Box("Lower floor", "Untagged", V(10, -2, -3), V(30, -1, 40));
        // This obstacle spans the start lane at z 10. A line that keeps heading along z meets it.
        Box("Obstacle", "Obstacle", V(-3, 0, 10), V(3, 2, 11));
        Box("Obstacle", "Obstacle", V(22, -1, 3), V(23, 1, 11));
        var control = new GameObject("GameControl").AddComponent<GameControl>();
        // Moving is skipped because it fires every frame and would print a line each frame. Every
        // other field of Events must hold a plain UnityEvent, or the cast throws. Each loop pass
        // captures its own field, so each listener prints its own name.
        foreach (var field in typeof(GameControl.Events).GetFields().Where(f => f.Name != "Moving"))
            ((UnityEvent)field.GetValue(control.events)).AddListener(() => Say("event: " + field.Name));
        // A unit cube centred at (0, 0.5, 0), resting on the upper floor.
        var line = Box("Line", "Player", V(-0.5f, 0, -0.5f), V(0.5f, 1, 0.5f));
        line.AddComponent<Rigidbody>();
        var mainLine = line.AddComponent<MainLine>();
        mainLine.gameControl = control;
        mainLine.body = Prefab("Tail body");
        // GameControl and MainLine hold references to each other.
        control.mainLine.mainLine = mainLine;
        control.mainLine.speed = 5;
        control.mainLine.jumpEffect = Effect("Jump effect", 1);
        var camera = new GameObject("Main Camera");
        // The camera starts at the same offset that CameraFollow keeps from the line.
        camera.transform.position = V(0, 6, -8);
        control.camera.camera = camera.AddComponent<Camera>();
        control.camera.cameraFollowing = true;
        var follow = camera.AddComponent<CameraFollow>();
        follow.gameControl = control;
        follow.vector = V(0, 6, -8);
        control.sounds.audio = Source("Music", Clip("level music", 30));
        control.sounds.dieOfObstacle = Clip("die of obstacle", 1);
        control.sounds.dieOfWater = Clip("die of water", 1);
        control.dieEffects.dieOfObstacle = new[] { Effect("Obstacle shards", 2), Effect("Obstacle dust", 2) };
        control.dieEffects.dieOfWater = new[] { Effect("Water splash", 2) };
        control.diamondSettings.diamondEffect = new[] { Effect("Diamond sparkle", 1), Effect("Diamond ring", 1.5f) };
        control.diamondSettings.pickDiamondSound = Clip("pick diamond", 1);
        // Centre (16, -0.5, 7) with scale (1, 1, 4). The MeshRenderer lets tests check that the
        // diamond is hidden once picked.
        var diamond = Box("Diamond", "Untagged", V(15.5f, -1, 5), V(16.5f, 0, 9), true);
        diamond.AddComponent<MeshRenderer>();
        diamond.AddComponent<Diamond>().gameControl = control;
        // Add mode with OnlyLine: the line entering the box is pushed 3 further along z.
        var teleport = Box("Teleport", "Untagged", V(12, -1, 11), V(22, 0, 12), true).AddComponent<Teleport>();
        teleport.teleportTyle = Teleport.TeleportType.Add;
        teleport.NewPos = V(0, 0, 3);
        teleport.OnlyLine = true;
        var ending = Box("Ending", "Untagged", V(12, -1, 18), V(22, 1, 19), true).AddComponent<Ending>();
        // The doors start 0.1 either side of the Ending's centre.
        ending.endingLeft = Child("Left door", ending.gameObject, V(-0.1f, 0, 0)).transform;
        ending.endingRight = Child("Right door", ending.gameObject, V(0.1f, 0, 0)).transform;
        ending.lineTurnToWay = V(0, 0, 0);
        ending.OpenSize = 100;
        ending.OpenSpeed = 1;
        // The win trigger lies past the Ending, at z 22 to 23.
        Box("Win", "Untagged", V(12, -1, 22), V(22, 1, 23), true).AddComponent<EndingWinTrigger>();
        // The summary reports "ending reached" as canTouch being cleared, which is what the Ending
        // does.
        Current = new Info(line.transform, () => control.IsAlive ? "alive" : "dead", () =>
            $"summary: alive {control.IsAlive}, moving {control.IsMoving}, diamond picked {diamond.GetComponent<Diamond>().picked}, " +
            $"ending reached {!control.canTouch}, doors at z {ending.endingLeft.localPosition.z:0.00} / {ending.endingRight.localPosition.z:0.00}");
    }

    // The tracker scene: a turn on the upper floor, a step down, a wall that a line that does not turn runs into,
    // then a long run; checkpoint 1 waits after the step down.
    static void TrackerScene()
    {
        // Ground strips: a start lane up to z 3, a cross strip reaching x 12 for a turn, a lane on
        // to the wall, a lower floor one unit down from x 12, and a long run up to z 80. Each is
        // tagged Ground to match IntendedTouched.
        Box("Ground", "Ground", V(-2, -1, -2), V(2, 0, 3));
        Box("Ground", "Ground", V(-2, -1, 3), V(12, 0, 9));
        Box("Ground", "Ground", V(-2, -1, 9), V(2, 0, 12));
        Box("Ground", "Ground", V(12, -2, 0), V(24, -1, 9));
        Box("Ground", "Ground", V(14, -2, 9), V(60, -1, 80));
        // This wall ends the start lane at z 11. The second wall closes the lower floor at x 24.
        Box("Wall", "Untagged", V(-2, 0, 11), V(2, 3, 12));
        Box("Wall", "Untagged", V(24, -1, 0), V(25, 2, 9));
        var lineObject = new GameObject("Line");
        // Starts half a unit above ground, whose top is at y 0.
        lineObject.transform.position = V(0, 0.5f, 0);
        var line = lineObject.AddComponent<LineController>();
        // The line and the camera pivot stay disabled until the first click starts the run.
        line.enabled = false;
        line.controller = lineObject.AddComponent<CharacterController>();
        (line.MoveSpeed, line.Gravity, line.JumpHeight, line.RotationPerPress) = (6, 20, 6, 90);
        (line.Multiplier, line.MaximumMultiplier, line.MinimumMultiplier) = (0, 2, 0);
        (line.IsAlive, line.CanDetectInput) = (true, true);
        // Inactive until a crash turns it on.
        line.DeathEffect = Child("Death effect", lineObject, V(0, 0, 0), false);
        line.LineEmitter = Child("Line emitter", lineObject, V(0, 0, -0.5f)).transform;
        line.LineStretch = Prefab("Line stretch", "Line").transform;
        // A trail piece already present at the start, counted with the others by its Line tag.
        new GameObject("First trail piece") { tag = "Line" };
        // A flattened trigger at the line's foot. The kinematic Rigidbody lets Unity report its
        // trigger contacts. It starts inactive, and the first click activates it.
        var sensor = Child("Landing sensor", lineObject, V(0, -0.5f, 0), false);
        sensor.transform.localScale = V(0.8f, 0.2f, 0.8f);
        sensor.AddComponent<BoxCollider>().isTrigger = true;
        sensor.AddComponent<Rigidbody>().isKinematic = true;
        var landing = sensor.AddComponent<LandingEvents>();
        landing.lineController = line;
        landing.LandingParticles = Child("Landing particles", lineObject, V(0, -0.5f, 0), false);
        landing.LandingParticles.AddComponent<ParticleSystem>();
        landing.IntendedTouched = "Ground";
        var camera = new GameObject("Main Camera");
        camera.transform.position = V(0, 8, -8);
        camera.AddComponent<Camera>();
        var pivot = camera.AddComponent<CameraPivot>();
        (pivot.Target, pivot.FollowSpeed, pivot.RotationSpeed, pivot.SmoothMovement, pivot.enabled) = (lineObject.transform, 5, 2, true, false);

        var tracker = new GameObject("GameTracker").AddComponent<GameTracker>();
        (tracker.lineController, tracker.landingEventsHandler, tracker.cameraPivot) = (line, landing, pivot);
        var canvas = new GameObject("Canvas");
        // Screens and the prompt are inactive children of the canvas, shown by GameTracker as the
        // run proceeds.
        tracker.OverlayScreen = Child("Overlay screen", canvas, V(0, 0, 0), false);
        tracker.GameOverScreen = Child("Game over screen", canvas, V(0, 0, 0), false);
        tracker.CheckpointScreen = Child("Checkpoint screen", canvas, V(0, 0, 0), false);
        tracker.SongPlayer = Source("Song player", Clip("tracker song", 12));
        tracker.CrashPlayer = Source("Crash player", Clip("crash", 1));
        tracker.LineMaterial = new Material();
        tracker.ResetColor = new Color(1, 1, 1);
        tracker.NameOfScene = "tracker";
        tracker.ButtonPrompt = Child("Button prompt", canvas, V(0, 0, 0), false);
        tracker.KeyPromptAnimator = tracker.ButtonPrompt.AddComponent<Animator>();
        tracker.Fader = Child("Fader", canvas, V(0, 0, 0)).AddComponent<Animator>();
        tracker.PercentDisplay = tracker.GameOverScreen.AddComponent<Text>();
        tracker.GemDisplay = Child("Gems", tracker.GameOverScreen, V(0, 0, 0)).AddComponent<Text>();
        tracker.CrownFill = Child("Crown fill", tracker.GameOverScreen, V(0, 0, 0)).AddComponent<Slider>();
        // Starting at checkpoint 1 makes the first crash offer the checkpoint screen.
        tracker.LastTouchedCheckpoint = 1;
        (tracker.CheckpointSongTime, tracker.RotationMultiplier, tracker.MaxMultiplier, tracker.MinMultiplier) = (0.25f, 1, 2, 0);
        tracker.Checkpoint1LinePosition = new GameObject("Checkpoint 1").transform;
        // Checkpoints sit half a unit above the lower floor's top at y -1.
        tracker.Checkpoint1LinePosition.position = V(14, -0.5f, 6);
        tracker.Checkpoint2LinePosition = new GameObject("Checkpoint 2").transform;
        tracker.Checkpoint2LinePosition.position = V(18, -0.5f, 30);
        tracker.Checkpoint3LinePosition = new GameObject("Checkpoint 3").transform;
        tracker.Checkpoint3LinePosition.position = V(18, -0.5f, 60);
        (tracker.MaterialSetC1, tracker.MaterialSetC2, tracker.MaterialSetC3) = (new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1));
        (tracker.SpeedC1, tracker.SpeedC2, tracker.SpeedC3, tracker.GravityC1, tracker.GravityC2, tracker.GravityC3) = (6, 7, 8, 20, 21, 22);
        // Checkpoint 1 scenery starts inactive so that continuing can be seen to turn it on.
        tracker.ObjectsToRenableForC1 = new[] { new GameObject("Checkpoint 1 scenery") };
        tracker.ObjectsToRenableForC1[0].SetActive(false);
        tracker.ObjectsToDisableForC1 = new[] { new GameObject("Scenery before checkpoint 1") };
        tracker.AnimatorsToEnableForC1 = new[] { new GameObject("Checkpoint 1 lights").AddComponent<Animator>() };
        tracker.AnimationNamesForC1 = new[] { "Lights on" };
        tracker.AnimatorsToDisableForC1 = new[] { new GameObject("Intro lights").AddComponent<Animator>() };

        var beats = new GameObject("Beat automater").AddComponent<BeatAutomater>();
        // Transcript lines read one per entry. The BPM of 60 matches the 60 the test expects once
        // the run starts.
        beats.Transcript = new TextAsset("60\nMarker\n1/2\nMarker\n4/4\n\n\n\nTurn" + new string('\n', 30));
        (beats.controller, beats.BackgroundPlayer, beats.BPM) = (line, tracker.SongPlayer, 60);

        // Cleared first, so a reload replaces the actions bound to the previous tracker.
        Buttons.Clear();
        Buttons["continue"] = () => { tracker.CheckpointButton(true); tracker.CheckpointScreen.SetActive(false); };
        Buttons["decline"] = () => { tracker.CheckpointButton(false); tracker.CheckpointScreen.SetActive(false); tracker.GameOverScreen.SetActive(true); };
        Buttons["restart"] = () => tracker.ResetLevel(true);
        Buttons["quit"] = () => tracker.ResetLevel(false);
        // The checkpoint screen takes precedence over the game over screen in the state line.
        Current = new Info(lineObject.transform, () => $"{(line.IsAlive ? "alive" : "dead")}, beat {beats.ActionElementID} at {beats.BPM} BPM" +
            (tracker.CheckpointScreen.activeSelf ? ", checkpoint screen" : tracker.GameOverScreen.activeSelf ? $", game over: {tracker.PercentDisplay.text}, gems {tracker.GemDisplay.text}" : ""), () =>
            $"summary: alive {line.IsAlive}, crashed {line.Crashed}, song percent {tracker.SongPrecentInTime * 100:0}%, " +
            $"song at {tracker.SongPlayer.time:0.00} s, trail pieces {GameObject.FindGameObjectsWithTag("Line").Length}, checkpoint {tracker.LastTouchedCheckpoint}");
    }

    // The control scene: the actor runs along +x, turns to +z, drops to a lower floor and turns back to +x; it
    // passes a gem, three crowns, Finish and end. A wrong turn reaches the outofbound, the obstacle or the water.
    static void ControlScene()
    {
        // The run lane along x ends at x 24. A strip from x 16 to 21 leads to z 20, a lower floor
        // continues to z 50, and a lower x strip at z 36 to 45 reaches x 120.
        Box("Floor", "Untagged", V(-2, -1, -2), V(24, 0, 2));
        Box("Floor", "Untagged", V(16, -1, -2), V(21, 0, 20));
        Box("Lower floor", "Untagged", V(16, -2, 20), V(21, -1, 50));
        Box("Lower floor", "Untagged", V(16, -2, 36), V(120, -1, 45));
        // Lowercase tags, unlike the level scene's "Obstacle". The obstacle closes the first lane
        // at x 22, so an actor that never turns meets it.
        Box("Obstacle", "obstacle", V(22, 0, -2), V(23, 2, 2));
        // Lies across the lower floor at z 45, reached when the actor does not turn back to +x.
        Box("Water", "water", V(16, -1, 45), V(21, 1, 46));
        // Covers the open area beside the floors, x -2 to 15 and z 3 to 30, so an early turn
        // leaves the floor into it.
        Box("Out of bounds", "outofbound", V(-2, -3, 3), V(15, 3, 30), true);
        var actor = Box("Actor", "Player", V(-0.5f, 0, -0.5f), V(0.5f, 1, 0.5f));
        actor.AddComponent<Rigidbody>();
        var control = actor.AddComponent<Control>();
        // The actor refers to its own object.
        control.Actor = actor;
        (control.MusicClip, control.DeathClip, control.WaterClip) = (Clip("control music", 20), Clip("death", 1), Clip("splash", 1));
        (control.Crown1Clip, control.Crown2Clip, control.Crown3Clip) = (Clip("one crown", 1), Clip("two crowns", 1), Clip("three crowns", 1));
        (control.MusicSource, control.DeathSource, control.WaterSource) = (Source("Music"), Source("Death sound"), Source("Water sound"));
        (control.Crown1Source, control.Crown2Source, control.Crown3Source) = (Source("Crown 1 sound"), Source("Crown 2 sound"), Source("Crown 3 sound"));
        control.cam = new GameObject("Main Camera").AddComponent<Animator>();
        control.mat = new Material { name = "line" };
        control.landingDustPrefab = Prefab("Landing dust");
        // Landing dust lasts 1 s and floating orbs 2 s, before DestroyAfter removes them.
        control.landingDustPrefab.AddComponent<DestroyAfter>().timeUntilDestroyed = 1;
        control.gemFloatingOrbPrefab = Prefab("Floating orb");
        control.gemFloatingOrbPrefab.AddComponent<DestroyAfter>().timeUntilDestroyed = 2;
        control.gemShatteredPrefab = Prefab("Gem shard");
        // The renderer receives the gem's material, and the Rigidbody is what lets the Shards
        // helper tell shards apart.
        control.gemShatteredPrefab.AddComponent<MeshRenderer>();
        control.gemShatteredPrefab.AddComponent<Rigidbody>();
        var gate = Box("Gate", "Untagged", V(3.5f, 0, -2), V(4.5f, 2, 2), true);
        // The gate's Animator starts disabled, and TriggerEnter enables it when the player enters.
        gate.AddComponent<TriggerEnter>().anim = gate.AddComponent<Animator>();
        gate.GetComponent<TriggerEnter>().player = control;
        // The gem carries a named material, which its shards are expected to share.
        Box("Gem", "gem", V(7.5f, 0, -1), V(8.5f, 1, 1), true).AddComponent<MeshRenderer>().material = new Material { name = "gem" };
        Box("Crown 1", "crown1", V(11.5f, 0, -1), V(12.5f, 1, 1), true);
        Box("Crown 2", "crown2", V(16, 0, 10), V(21, 1, 11), true);
        Box("Last crown", "lastcrown", V(16, -1, 32), V(21, 0, 33), true);
        Box("Finish", "Finish", V(30, -1, 36), V(31, 0, 45), true);
        Box("End", "end", V(40, -1, 36), V(41, 0, 45), true);
        // Counts Untagged objects by name, such as the Cube tiles the actor lays and the landing
        // dust.
        Func<string, int> count = name => GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == name);
        Current = new Info(actor.transform, () => $"{(control.isAlive ? "alive" : "dead")}, tiles {count("Cube")}, gems {control.GemCollected}, " +
            $"crowns {control.CrownCollected}, landing dust {count("Landing dust")}", () =>
            $"summary: alive {control.isAlive}, gems {control.GemCollected}, crowns {control.CrownCollected}, total crowns {control.TotalCrown}, " +
            $"finished {control.Finished}, end {control.End}, music volume {control.MusicSource.volume:0.00}");
    }
}
