/*
 * Drives the tracker scene. GameTracker starts the run and handles crashes, checkpoints and the
 * game over screen. LineController moves and turns the line and lays trail pieces tagged Line.
 * LandingEvents reports ground contact, and BeatAutomater runs its transcript. Each test loads the
 * scene afresh through the constructor, and Load re-reads the tracker, line and landing references
 * after any reload. Timings follow Scenes.TrackerScene: speed 6, gravity 20, jump height 6, 90
 * degrees per turn.
 */
using UnityEngine;
using Xunit;

public class TrackerTests
{
    GameTracker tracker;
    LineController line;
    LandingEvents landing;

    public TrackerTests() => Load();

    void Load()
    {
        Play.Load("tracker");
        tracker = Play.Find<GameTracker>();
        (line, landing) = (tracker.lineController, tracker.landingEventsHandler);
    }

    /// <summary>
    /// Trail pieces are the objects tagged Line.
    /// </summary>
    static int Pieces() => GameObject.FindGameObjectsWithTag("Line").Length;
    /// <summary>
    /// Compares the state name on layer 0 of the key prompt's animator.
    /// </summary>
    bool Prompt(string state) => tracker.KeyPromptAnimator.GetCurrentAnimatorStateInfo(0).IsName(state);

    [Fact]
    public void LineMovesForwardAndClickTurnsWithANewTrailPiece()
    {
        Play.Clicks(0.5f);
        Play.For(0.5f);
        float z = line.transform.position.z;
        Play.Step();
        // Straight along z, the line moves MoveSpeed/60 = 0.1 per frame.
        Assert.Equal(line.MoveSpeed / 60, line.transform.position.z - z, 3);
        int pieces = Pieces(), id = line.LineListID;
        Play.Clicks(1.5f);
        Assert.Equal(90, line.transform.eulerAngles.y, 2);
        // A turn raises Multiplier by one and adds a trail piece. LineListID only advances on the
        // following frame.
        Assert.Equal(1, line.Multiplier);
        Assert.Equal(pieces + 1, Pieces());
        Play.Step();
        Assert.Equal(id + 1, line.LineListID);
        var piece = line.LineContainer[line.LineListID].transform;
        float length = piece.localScale.z;
        Play.For(0.5f);
        // The newest piece grows by the distance travelled: 30 frames × 0.1 = 3 units.
        Assert.Equal(length + 30 * line.MoveSpeed / 60, piece.localScale.z, 2);
        Assert.True(line.transform.position.x > 2.5f);
        Play.Clicks(2.5f);
        Assert.Equal(0, line.transform.eulerAngles.y, 2);
        Assert.Equal(0, line.Multiplier);

        // A turn on the last frame over the upper floor: the new piece is placed while the line is in the air.
        Load();
        // Until rounds 3.5833 × 60 to frame 215 for the third click.
        Play.Clicks(0.5f, 1.5f, 3.5833f);
        var newPiece = GameObject.FindGameObjectsWithTag("Line")[^1].transform;
        Play.Step();
        Assert.True(line.CanDetectInput);
        // On the next frame input is enabled again, and the new piece sits at the emitter.
        Assert.Equal(line.LineEmitter.position, newPiece.position);
    }

    [Fact]
    public void RunningIntoTheWallCrashes()
    {
        // At 6 units a second from 0.5 s, the line covers the 11 units to the wall at z 11 in
        // under 1.9 s.
        Play.Clicks(0.5f);
        Play.Until(2.4f);
        Assert.False(line.IsAlive);
        Assert.True(line.Crashed);
        Assert.True(line.DeathEffect.activeSelf);
    }

    [Fact]
    public void LeavingStayingAndLandingOnTheGround()
    {
        Play.Clicks(0.5f);
        Play.For(0.3f);
        // LandingEvents reports "Stayed" while on Ground and "Nothing" once the sensor has left
        // it.
        Assert.Equal("Stayed", landing.TouchedGround);
        Assert.True(line.AlignTrail);
        int pieces = Pieces();
        line.Jump = true;
        Play.For(0.1f);
        Assert.True(landing.HasExited);
        Assert.Equal("Nothing", landing.TouchedGround);
        Assert.False(line.AlignTrail);
        Assert.False(landing.LandingParticles.activeSelf);
        // About 0.6 s after the jump the line is down again: particles play, a new piece is laid
        // and trail alignment resumes.
        Play.For(0.6f);
        Assert.True(landing.LandingParticles.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(pieces + 1, Pieces());
        Assert.True(line.AlignTrail);
    }

    [Fact]
    public void PromptStartPercentAndGameOver()
    {
        // With checkpoint 0, the crash below goes straight to the game over screen. The four gems
        // show the start resetting Gems to 0.
        tracker.LastTouchedCheckpoint = 0;
        tracker.Gems = 4;
        Play.Step();
        // The first frame writes ResetColor into the line material's _Color.
        Assert.Equal(tracker.ResetColor, tracker.LineMaterial.GetColor("_Color"));
        Assert.True(tracker.ButtonPrompt.activeSelf && Prompt("Move Prompt"));
        Play.Clicks(0.5f);
        Assert.True(Prompt("Hide Prompt"));
        Assert.Equal(0, tracker.Gems);
        Assert.True(landing.gameObject.activeSelf && line.enabled && tracker.cameraPivot.enabled && tracker.SongPlayer.isPlaying);
        Play.Until(1.5f);
        // SongPrecentInTime is the song time over the 12 s clip.
        Assert.Equal(tracker.SongPlayer.time / 12, tracker.SongPrecentInTime, 2);
        // Setting Checkpoints to 3 before the crash is expected to fill CrownFill to 1.
        tracker.Checkpoints = 3;
        Play.Until(3);
        Assert.Equal(1, Play.Printed("sound: crash"));
        Assert.False(tracker.SongPlayer.isPlaying || tracker.cameraPivot.enabled || line.enabled || tracker.ButtonPrompt.activeSelf);
        Assert.True(tracker.GameOverScreen.activeSelf);
        Assert.Equal($"Percent: {tracker.SongPrecentInTime * 100:0}%", tracker.PercentDisplay.text);
        Assert.Equal("0/10", tracker.GemDisplay.text);
        Assert.Equal(1, tracker.CrownFill.value);
    }

    [Fact]
    public void CheckpointPutsTheLineBackAndTheNextStartRestoresIt()
    {
        Play.Clicks(0.5f);
        Play.Until(2.5f);
        // Starting at checkpoint 1, the crash offers the checkpoint screen instead of game over.
        Assert.True(tracker.CheckpointScreen.activeSelf);
        Scenes.Buttons["continue"]();
        Play.Step();
        // Continue puts the line at checkpoint 1, applies its color and scenery, clears the trail,
        // and keeps the line dead until a short wait has passed.
        Assert.Equal(tracker.Checkpoint1LinePosition.position, line.transform.position);
        Assert.Equal(tracker.MaterialSetC1, tracker.LineMaterial.GetColor("_Color"));
        Assert.True(tracker.ObjectsToRenableForC1[0].activeSelf);
        Assert.False(tracker.ObjectsToDisableForC1[0].activeSelf || tracker.AnimatorsToDisableForC1[0].enabled);
        Assert.Equal(0, Pieces());
        Assert.False(line.IsAlive);
        Play.For(0.1f);
        Assert.True(line.IsAlive);
        // The next click resumes the run: Multiplier comes from RotationMultiplier, and the song
        // starts at 0.25 × 12 = 3 s, one frame on by the check.
        Play.Clicks(3);
        Assert.Equal(tracker.RotationMultiplier, line.Multiplier);
        Assert.Equal(90, line.transform.eulerAngles.y, 2);
        Assert.Equal(12 * tracker.CheckpointSongTime + 1 / 60f, tracker.SongPlayer.time, 3);
        Assert.True(tracker.AnimatorsToEnableForC1[0].GetCurrentAnimatorStateInfo(0).IsName("Lights on"));
        Play.For(1);
        // Turned to +x from x 14, the line runs on along the lower floor.
        Assert.True(line.IsAlive && line.transform.position.x > 16.5f);
    }

    [Fact]
    public void RestartReloadsTheSceneAndQuitQuits()
    {
        // ResetLevel fades in and acts after roughly a second. true reloads the scene, while false
        // sets Host.Quit.
        tracker.ResetLevel(true);
        Assert.True(tracker.Fader.GetCurrentAnimatorStateInfo(0).IsName("Fade In"));
        Play.For(0.9f);
        Assert.Same(tracker, Play.Find<GameTracker>());
        Play.For(0.2f);
        Assert.NotSame(tracker, Play.Find<GameTracker>());
        Assert.Equal(1, Play.Printed("scene loaded: tracker"));
        Load();
        tracker.ResetLevel(false);
        Play.For(0.9f);
        Assert.False(Host.Quit);
        Play.For(0.2f);
        Assert.True(Host.Quit);
    }

    [Fact]
    public void CameraPivotKeepsItsOffset()
    {
        var camera = tracker.cameraPivot.transform;
        var offset = camera.position - line.transform.position;
        Play.Clicks(0.5f);
        Play.For(1);
        // After a second of smooth following, the camera stays within 0.5 to 1.5 of the line plus
        // its starting offset.
        Assert.InRange(Vector3.Distance(camera.position, line.transform.position + offset), 0.5f, 1.5f);
        tracker.cameraPivot.SmoothMovement = false;
        tracker.cameraPivot.FollowSpeed = 0.05f;
        var before = camera.position;
        Play.Step();
        // With SmoothMovement off, the camera moves exactly FollowSpeed, 0.05, in one frame.
        Assert.Equal(0.05f, Vector3.Distance(before, camera.position), 4);
    }

    [Fact]
    public void BeatsRunTheTranscript()
    {
        var beats = Play.Find<BeatAutomater>();
        // Starting the run is expected to set BPM to 60 and Quarter to 240, whatever BPM was
        // before.
        beats.BPM = 120;
        Play.Clicks(0.5f, 1.5f);
        Assert.Equal(60, beats.BPM);
        Assert.Equal(240, beats.Quarter);
        Play.Until(2.2f);
        // By 2.2 s the transcript leaves a marker: the newest Untagged object, a Cube with its
        // collider disabled.
        var marker = GameObject.FindGameObjectsWithTag("Untagged")[^1];
        Assert.Equal("Cube", marker.name);
        Assert.False(marker.GetComponent<BoxCollider>().enabled);
        Play.Until(3.2f);
        // The transcript raises BPM to 120 by 3.2 s, and a click brings it back to 60.
        Assert.Equal(120, beats.BPM);
        Play.Clicks(4.5f);
        Assert.Equal(60, beats.BPM);
        Play.Until(7.9f);
        Assert.Equal(0, line.transform.eulerAngles.y, 2);
        Play.Until(8.1f);
        // The transcript turns the line between 7.9 and 8.1 s. Pressing E prints the current beat,
        // 9.
        Assert.Equal(90, line.transform.eulerAngles.y, 2);
        Host.Press(KeyCode.E);
        Play.Step();
        Assert.Equal(1, Play.Printed("Action Takes Place at Beat #: 9"));
    }

    [Fact]
    public void MazeTurnsCountBothWaysAndWrap()
    {
        // In maze mode, a left U-turn adds one and a right one subtracts one. 3 + 1 wraps to 0,
        // and -3 - 1 also wraps to 0.
        line.UsingMazeMechanics = line.UTurnLeft = true;
        line.Multiplier = 3;
        line.InputHandler();
        Assert.Equal(0, line.Multiplier);
        line.UTurnLeft = false;
        line.InputHandler();
        Assert.Equal(-1, line.Multiplier);
        line.Multiplier = -3;
        line.InputHandler();
        Assert.Equal(0, line.Multiplier);
    }

    [Fact]
    public void JumpLiftsAndFinishedBlocksTurns()
    {
        Play.Clicks(0.5f);
        Play.For(0.2f);
        // Finished blocks turning.
        line.Finished = true;
        Play.Clicks(1);
        Assert.Equal(0, line.transform.eulerAngles.y, 2);
        float y = line.transform.position.y;
        line.Jump = true;
        Play.Step();
        // A jump's first frame lifts the line by (JumpHeight − Gravity/60)/60 = (6 − 0.333)/60 ≈
        // 0.094.
        Assert.Equal((line.JumpHeight - line.Gravity / 60) / 60, line.transform.position.y - y, 3);
    }

    [Fact]
    public void UsingLwrpResetsBaseColor()
    {
        // With UsingLWRP set, the reset color goes to _BaseColor and _Color keeps its default.
        tracker.UsingLWRP = true;
        Play.Step();
        Assert.Equal(tracker.ResetColor, tracker.LineMaterial.GetColor("_BaseColor"));
        Assert.Equal(default, tracker.LineMaterial.GetColor("_Color"));
    }

    [Fact]
    public void EachCheckpointRestoresItsOwnPositionSpeedAndGravity()
    {
        // Checkpoints 2 and 3 restore positions (18, -0.5, 30) and (18, -0.5, 60), with speeds 7
        // and 8 and gravities 21 and 22.
        foreach (var (checkpoint, position, speed, gravity) in new[] { (2, tracker.Checkpoint2LinePosition, tracker.SpeedC2, tracker.GravityC2), (3, tracker.Checkpoint3LinePosition, tracker.SpeedC3, tracker.GravityC3) })
        {
            Load();
            Play.Clicks(0.5f);
            Play.Until(2.5f);
            tracker.LastTouchedCheckpoint = checkpoint;
            tracker.CheckpointButton(true);
            Assert.Equal(position.position, line.transform.position);
            Assert.Equal((speed, gravity), (line.MoveSpeed, line.Gravity));
        }
    }

    [Fact]
    public void DeclineForgetsTheCheckpointAndFinishShowsAll()
    {
        Play.Clicks(0.5f);
        Play.Until(2.5f);
        // Decline forgets the checkpoint. Two seconds later HadCheckpoints is false, and the
        // percent of a crash about two seconds into the 12 s song begins with 1.
        Scenes.Buttons["decline"]();
        Assert.Equal(0, tracker.LastTouchedCheckpoint);
        Play.For(2);
        Assert.False(tracker.HadCheckpoints);
        Assert.StartsWith("Percent: 1", tracker.PercentDisplay.text);
        Load();
        Play.Clicks(0.5f);
        // HasFinished shows 100% and the overlay screen.
        tracker.HasFinished = true;
        Play.For(1.5f);
        Assert.Equal("Percent: 100%", tracker.PercentDisplay.text);
        Assert.True(tracker.OverlayScreen.activeSelf);
    }
}
