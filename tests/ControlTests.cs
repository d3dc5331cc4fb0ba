/*
 * Drives the control scene through Play, frame by frame, and checks Control and its helper
 * components against the layout that Scenes.ControlScene builds. The constructor calls Load, so
 * each test starts on a freshly loaded scene. A test that needs a second run calls Load again,
 * which also refreshes the control and actor fields. Clicks and key presses are timed in seconds
 * since the load, so the expected positions, deaths and counts depend on the floor, trigger and
 * obstacle coordinates in that scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ControlTests
{
    Control control;
    Transform actor;

    /// <summary>
    /// xUnit creates a new instance for every test, so each test begins on its own loaded scene.
    /// </summary>
    public ControlTests() => Load();

    void Load()
    {
        Play.Load("control");
        control = Play.Find<Control>();
        actor = control.Actor.transform;
    }

    /// <summary>
    /// Counts the Untagged objects named Cube that carry a Rigidbody. The obstacle test expects
    /// three of them after a death.
    /// </summary>
    static int Shards() => GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == "Cube" && g.GetComponent<Rigidbody>() != null);

    [Fact]
    public void ClickStartsTheRunThatLaysTilesTurnsAndLands()
    {
        Play.Step();
        Assert.False(control.cam.enabled);
        Play.Clicks(0.5f);
        Assert.True(control.Started && control.MusicSource.isPlaying && control.cam.enabled);
        // One frame after the click, the actor is expected 15.1/60 along x from (0, 0.5, 0), the
        // centre of its box in ControlScene.
        Assert.Equal(new Vector3(15.1f / 60, 0.5f, 0), actor.position);
        Assert.Equal(1, Play.Count("Cube"));
        Play.Clicks(1.7f);
        // The click at 1.7 s turns the actor to a yaw of 270 degrees. The next frame must then
        // move it 15.1/60 along z.
        Assert.Equal(270, actor.eulerAngles.y, 2);
        float z = actor.position.z;
        Play.Step();
        Assert.Equal(15.1f / 60, actor.position.z - z, 3);
        // The actor runs off the strip's end at z 20 onto the lower floor. It should be airborne
        // at 3.2 s, then grounded with one landing dust at 3.7 s.
        Play.Until(3.2f);
        Assert.False(control.onGround);
        Assert.Equal(0, Play.Count("Landing dust"));
        Play.Until(3.7f);
        Assert.True(control.onGround);
        Assert.Equal(1, Play.Count("Landing dust"));
        Play.Clicks(4.35f);
        Assert.Equal(0, actor.eulerAngles.y, 2);
    }

    [Fact]
    public void ObstacleKillsThrowsShardsAndFadesTheMusic()
    {
        // Without a turn, the actor reaches the obstacle at x 22 before 2.2 s.
        Play.Clicks(0.5f);
        Play.Until(2.2f);
        Assert.False(control.isAlive);
        Assert.True(control.Lose);
        Assert.Equal(3, Shards());
        var stopped = actor.position.x;
        // After the death, the actor must not move again, and the death sound is expected once.
        Play.For(1);
        Assert.Equal(stopped, actor.position.x);
        Assert.Equal(1, Play.Printed("sound: death"));
        // A second after the death, the music is expected part-way faded, between 0.5 and 0.9
        // volume.
        Assert.InRange(control.MusicSource.volume, 0.5f, 0.9f);
    }

    [Fact]
    public void GemAndCrownsAreCollected()
    {
        var gem = GameObject.FindGameObjectsWithTag("gem")[0];
        Play.Clicks(0.5f);
        Play.Until(1.05f);
        Assert.False(gem.activeSelf);
        Assert.Equal(1, control.GemCollected);
        var shards = GameObject.FindGameObjectsWithTag("Untagged").Where(g => g.name == "Gem shard").ToList();
        // The gem at x 8 is expected to break into six shards that share the gem's material, and
        // to leave one floating orb.
        Assert.Equal(6, shards.Count);
        Assert.All(shards, s => Assert.Same(gem.GetComponent<Renderer>().material, s.GetComponent<Renderer>().material));
        Assert.Equal(1, Play.Count("Floating orb"));
        Play.Until(1.3f);
        // CrownCollected counts crowns. CurrentCrown, CurrentCrown2 and CurrentCrown3 are flagged
        // as the crown1, crown2 and lastcrown triggers are reached in turn.
        Assert.Equal((1, 1, 0, 0), (control.CrownCollected, control.CurrentCrown, control.CurrentCrown2, control.CurrentCrown3));
        Play.Clicks(1.7f);
        Play.Until(2.5f);
        Assert.Equal((2, 1, 1, 0), (control.CrownCollected, control.CurrentCrown, control.CurrentCrown2, control.CurrentCrown3));
        Play.Until(4);
        Assert.Equal((3, 1, 1, 1), (control.CrownCollected, control.CurrentCrown, control.CurrentCrown2, control.CurrentCrown3));
        Assert.Empty(GameObject.FindGameObjectsWithTag("lastcrown"));
    }

    [Fact]
    public void FinishStopsTurningAndTheEndPlaysTheCrownSoundOnce()
    {
        // Runs the whole route: start, turn at 1.7 s, turn back at 4.35 s.
        Play.Clicks(0.5f, 1.7f, 4.35f);
        Play.Until(5.2f);
        Assert.True(control.Finished);
        // Once Finish is reached, a click must no longer turn the actor.
        Play.Clicks(5.3f);
        Assert.Equal(0, actor.eulerAngles.y, 2);
        Play.Until(6);
        Assert.True(control.End);
        Assert.Equal(3, control.TotalCrown);
        // With TotalCrown at 3, FinalCrown is expected to print only the three-crowns sound.
        control.FinalCrown();
        Assert.Equal(1, Play.Printed("sound: three crowns"));
        Assert.Equal(0, Play.Printed("sound: one crown") + Play.Printed("sound: two crowns"));
    }

    [Fact]
    public void TriggerEnterAnimatesOnceThePlayerEnters()
    {
        var gate = Play.Find<TriggerEnter>();
        Play.Step();
        Assert.False(gate.anim.enabled);
        Play.Clicks(0.5f);
        // The gate spans x 3.5 to 4.5, so the actor should enter it between 0.6 and 0.8 s.
        Play.Until(0.6f);
        Assert.False(gate.anim.enabled);
        Play.Until(0.8f);
        Assert.True(gate.anim.enabled);
    }

    [Fact]
    public void DestroyAfterRemovesTheOrb()
    {
        Play.Clicks(0.5f);
        Play.Until(1.05f);
        Assert.Equal(1, Play.Count("Floating orb"));
        // The orb appears near 1.05 s with DestroyAfter set to 2 s. It is still there near 2.85 s
        // and gone by 3.15 s.
        Play.For(1.8f);
        Assert.Equal(1, Play.Count("Floating orb"));
        Play.For(0.3f);
        Assert.Equal(0, Play.Count("Floating orb"));
    }

    [Fact]
    public void SpaceStartsAndWaterOrOutOfBoundsKill()
    {
        Play.Until(0.5f);
        // Space is expected to start the run just as a click does.
        Host.Press(KeyCode.Space);
        Play.Step();
        Assert.True(control.Started);
        Play.Clicks(1.7f);
        // Without the last turn, the actor reaches the water at z 45. That death clears isAlive
        // without setting Lose and plays only the splash sound.
        Play.Until(5);
        Assert.False(control.isAlive || control.cam.enabled || control.Lose);
        Assert.Equal(1, Play.Printed("sound: splash"));
        Assert.Equal(0, Play.Printed("sound: death"));
        Load();
        // A turn at 1.2 s, near x 10.6 (0.7 s × 15.1), sends the actor off the floor into the
        // out-of-bounds box. This kill plays no sound.
        Play.Clicks(0.5f, 1.2f);
        Play.For(0.5f);
        Assert.False(control.isAlive || control.cam.enabled);
        Assert.Equal(0, Play.Printed("sound: splash") + Play.Printed("sound: death"));
    }

    [Fact]
    public void FinalCrownPlaysTheSoundForOneOrTwoCrowns()
    {
        foreach (var (crowns, sound) in new[] { (1, "sound: one crown"), (2, "sound: two crowns") })
        {
            // Reloading clears the printed lines, so each pass counts only its own sounds.
            Load();
            Play.Step();
            control.TotalCrown = crowns;
            control.FinalCrown();
            // FinalCrown is called twice, but exactly one sound line must be printed.
            control.FinalCrown();
            Assert.Equal(1, Play.Printed(sound));
            Assert.Equal(1, Play.Printed("sound:"));
        }
    }
}
