/*
 * Exercises the level scene: GameControl, MainLine and the triggers that Scenes.LevelScene places,
 * driven through Play with clicks timed in seconds since the load. Tests count GameControl's
 * UnityEvents by adding their own listeners, and check sounds and effects through printed lines
 * and object counts. The line moves at speed 5, so one 1/60 s frame carries it 5/60, the unit most
 * position checks are built from.
 */
using System.Linq;
using Level;
using Level.Ending;
using Trigger;
using UnityEngine;
using Xunit;

public class LevelTests
{
    GameControl control;
    readonly Transform line;

    public LevelTests()
    {
        Play.Load("level");
        control = Play.Find<GameControl>();
        line = control.mainLine.mainLine.transform;
    }

    [Fact]
    public void FirstClickStartsTheRun()
    {
        int started = 0, moving = 0;
        control.events.StartGame.AddListener(() => started++);
        control.events.Moving.AddListener(() => moving++);
        // Before the first click, Moving must not fire.
        Play.For(0.2f);
        Assert.Equal(0, moving);
        Play.Clicks(0.5f);
        Play.For(1);
        Assert.Equal(1, started);
        // Moving fires once per frame from the click's own step onward: 1 + 60 frames of
        // Play.For(1) make 61. That puts z at 61 × 5/60 ≈ 5.08.
        Assert.Equal(61, moving);
        Assert.True(control.sounds.audio.isPlaying);
        Assert.Equal(control.mainLine.way1, line.localEulerAngles);
        Assert.Equal(61 * 5 / 60f, line.position.z, 2);
    }

    [Fact]
    public void ClickTurnsAndStartsATailThatStretches()
    {
        int turns = 0;
        control.events.OnTurn.AddListener(() => turns++);
        Play.Clicks(0.5f, 1.5f);
        var tail = control.mainLine.mainLine.lineBody;
        Assert.Equal(1, turns);
        Assert.Equal(90, line.localEulerAngles.y, 2);
        // One frame after the turn, the line is 5/60 along x from StartPos, where the new tail
        // begins.
        Assert.Equal(line.position, control.mainLine.mainLine.StartPos + new Vector3(5 / 60f, 0, 0));
        Play.For(1);
        var before = line.position;
        Play.Step();
        // The tail's z scale and centre follow the position before the last step: the distance
        // from StartPos plus 1, and the midpoint.
        Assert.Equal(Vector3.Distance(control.mainLine.mainLine.StartPos, before) + 1, tail.transform.localScale.z, 3);
        Assert.Equal((control.mainLine.mainLine.StartPos + before) / 2, tail.transform.position);
        Play.Clicks(3);
        Assert.Equal(0, line.localEulerAngles.y, 2);
        // The next turn must start a new tail object.
        Assert.NotSame(tail, control.mainLine.mainLine.lineBody);
    }

    [Fact]
    public void FirstContactAndLandingStopFlyingLeavingStartsIt()
    {
        int stops = 0, starts = 0;
        control.events.StopToFly.AddListener(() => stops++);
        control.events.StartToFly.AddListener(() => starts++);
        Play.For(0.1f);
        // Touching the upper floor in the first frames counts as a landing: StopToFly fires once,
        // and a jump effect appears. That effect's lifeTime of 1 removes it by 1.2 s.
        Assert.Equal(1, stops);
        Assert.Equal(1, Play.Count("Jump effect"));
        Assert.NotNull(control.mainLine.mainLine.lineBody);
        Play.Until(1.2f);
        Assert.Equal(0, Play.Count("Jump effect"));
        Play.Clicks(1.5f, 1.9f);
        // By 4.2 s the line has left the floor: StartToFly has fired once and lineBody is cleared.
        // By 4.6 s it lands again, firing StopToFly a second time and spawning a new jump effect.
        Play.Until(4.2f);
        Assert.Equal(1, starts);
        Assert.True(control.LastStateIsFlying);
        Assert.Null(control.mainLine.mainLine.lineBody);
        Play.Until(4.6f);
        Assert.Equal(2, stops);
        Assert.False(control.LastStateIsFlying);
        Assert.Equal(1, Play.Count("Jump effect"));
    }

    [Fact]
    public void ObstacleKillsAndStopsTheLine()
    {
        int died = 0;
        control.events.Die.AddListener(() => died++);
        Play.Clicks(0.5f);
        // Heading along z at 5 units a second from 0.5 s, the line's front face reaches the
        // obstacle at z 10 near 2.4 s. A click at 2.7 s must then neither move nor turn it.
        Play.Until(2.6f);
        var stoppedAt = line.position;
        Play.Clicks(2.7f);
        Play.For(0.5f);
        Assert.Equal(1, died);
        Assert.False(control.IsAlive);
        Assert.False(control.IsMoving);
        Assert.Equal(stoppedAt, line.position);
        Assert.Equal(0, line.localEulerAngles.y, 2);
        Assert.False(control.sounds.audio.isPlaying);
        Assert.Equal(1, Play.Printed("sound: die of obstacle"));
        Assert.Equal(1, Play.Count("Obstacle shards") + Play.Count("Obstacle dust"));
    }

    [Fact]
    public void DiamondSpinsAndIsPickedOnce()
    {
        var diamond = Play.Find<Diamond>();
        int picked = 0;
        control.events.PickDiamond.AddListener(() => picked++);
        Play.Step();
        Play.Step();
        // The diamond is expected to turn about z by diamondSettings.speed on each frame.
        Assert.Equal(2 * control.diamondSettings.speed, diamond.transform.localEulerAngles.z, 2);
        Play.Clicks(0.5f, 1.9f);
        Play.Until(5);
        Assert.Equal(1, picked);
        Assert.True(diamond.picked);
        Assert.False(diamond.GetComponent<MeshRenderer>().enabled);
        Assert.Equal(1, Play.Printed("sound: pick diamond"));
        Assert.Equal(1, Play.Count("Diamond sparkle"));
        Assert.Equal(1, Play.Count("Diamond ring"));
        Play.For(1.2f);
        Assert.Equal(0, Play.Count("Diamond sparkle"));
        Assert.Equal(1, Play.Count("Diamond ring"));
        line.position -= new Vector3(4, 0, 0);
        Play.For(1);
        Assert.Equal(1, picked);
    }

    [Fact]
    public void CameraFollowsOnlyWhileFollowing()
    {
        var camera = Play.Find<CameraFollow>().transform;
        Play.Clicks(0.5f);
        Play.For(1);
        // The camera eases toward the line plus (0, 6, -8), so the gap must shrink after another
        // second.
        float gap = Vector3.Distance(camera.position, line.position + new Vector3(0, 6, -8));
        Play.For(1);
        Assert.True(Vector3.Distance(camera.position, line.position + new Vector3(0, 6, -8)) < gap);
        control.camera.cameraFollowing = false;
        var still = camera.position;
        Play.For(0.5f);
        Assert.Equal(still, camera.position);
    }

    [Fact]
    public void EndingOpensTheDoorsAndWins()
    {
        var ending = Play.Find<Ending>();
        Play.Clicks(0.5f, 1.9f, 5.5f);
        Play.Until(7.1f);
        // Reaching the Ending clears canTouch, turns the line to lineTurnToWay and starts opening
        // the doors. At 7.1 s the doors are part-way; by 8.2 s they sit at z -1 and 1, with the
        // line stopped but alive.
        Assert.False(control.canTouch);
        Assert.Equal(ending.lineTurnToWay, line.localEulerAngles);
        Assert.InRange(ending.endingLeft.localPosition.z, -0.99f, -0.01f);
        Play.Until(8.2f);
        Assert.Equal(-1, ending.endingLeft.localPosition.z, 3);
        Assert.Equal(1, ending.endingRight.localPosition.z, 3);
        Assert.False(control.IsMoving);
        Assert.True(control.IsAlive);
        var end = line.position;
        Play.Clicks(8.5f);
        Assert.Equal(end, line.position);
        Assert.Equal(ending.lineTurnToWay, line.localEulerAngles);
    }

    [Fact]
    public void TeleportMovesTheLineAhead()
    {
        Play.Clicks(0.5f, 1.9f, 5.5f);
        Play.Until(6);
        float z = line.position.z;
        // Steps until one frame moves z by at least 1, which is the teleport frame. z keeps the
        // position from before that frame, so the jump is NewPos's 3 plus that frame's 5/60.
        for (int frame = 0; frame < 60 && line.position.z - z < 1; frame++) { z = line.position.z; Play.Step(); }
        Assert.Equal(3 + 5 / 60f, line.position.z - z, 3);
        Assert.True(control.IsAlive);
    }

    [Fact]
    public void NoClipIgnoresObstacles()
    {
        control.mainLine.noClip = true;
        Play.Clicks(0.5f);
        Play.Until(2.6f);
        Assert.True(control.IsAlive);
        Assert.True(control.IsMoving);
    }

    [Fact]
    public void WaterAndAirDeathsKeepMoving()
    {
        Play.Clicks(0.5f);
        // Water and Air deaths clear IsAlive but keep the line moving. Water plays its sound and
        // spawns a splash. After the Air death only one sound line is printed in all, and a later
        // click moves the line without turning it.
        control.Die(DieReason.Water);
        Assert.True(control.IsMoving);
        Assert.False(control.IsAlive);
        Assert.Equal(1, Play.Printed("sound: die of water"));
        Assert.Equal(1, Play.Count("Water splash"));
        Play.Load("level");
        control = Play.Find<GameControl>();
        Play.Clicks(0.5f);
        control.Die(DieReason.Air);
        Assert.True(control.IsMoving);
        Assert.Equal(0, Play.Printed("sound:") - 1);
        var z = control.mainLine.mainLine.transform.position.z;
        Play.Clicks(1);
        Assert.True(control.mainLine.mainLine.transform.position.z > z);
        Assert.Equal(0, control.mainLine.mainLine.transform.localEulerAngles.y, 2);
    }

    [Fact]
    public void NoTurnWhileFlyingOrAfterTheEnding()
    {
        int turns = 0;
        control.events.OnTurn.AddListener(() => turns++);
        // The third click, at 4.2 s, comes while the line is in the air, so only one turn counts.
        Play.Clicks(0.5f, 1.9f, 4.2f);
        Assert.Equal(1, turns);
        // Clearing canTouch, as the Ending does, must block the click at 5 s.
        control.canTouch = false;
        Play.Clicks(5);
        Assert.Equal(1, turns);
    }

    [Fact]
    public void TeleportSetAddAndOnlyLine()
    {
        var teleport = Play.Find<Teleport>();
        var box = GameObject.CreatePrimitive(PrimitiveType.Cube).GetComponent<BoxCollider>();
        box.transform.position = new Vector3(1, 2, 3);
        // A plain cube is not the line, so OnlyLine leaves it in place. Add then moves (1, 2, 3)
        // by (0, 0, 3) to (1, 2, 6), and Set puts it exactly at NewPos.
        teleport.OnTriggerEnter(box);
        Assert.Equal(new Vector3(1, 2, 3), box.transform.position);
        teleport.OnlyLine = false;
        teleport.OnTriggerEnter(box);
        Assert.Equal(new Vector3(1, 2, 6), box.transform.position);
        teleport.teleportTyle = Teleport.TeleportType.Set;
        teleport.OnTriggerEnter(box);
        Assert.Equal(teleport.NewPos, box.transform.position);
        teleport.OnlyLine = true;
        teleport.OnTriggerEnter(line.GetComponent<BoxCollider>());
        Assert.Equal(teleport.NewPos, line.position);
    }
}
