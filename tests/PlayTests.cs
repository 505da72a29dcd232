/*
 * Checks play after the intro: moving by stick, head and turning, walls blocking, the comfort aids
 * and the intro's own timing. xUnit builds one InRoom for the class and hands it to every test, so
 * the tests share its scenes and the process-wide input. Each test therefore takes a scene of its
 * own and sets each axis it moved back to 0 before it ends, while IntroFollowsTheNotice builds a
 * fresh scene to time the intro from its notice.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using static Host;

/// <summary>
/// Plays the wall-clock intro once for every scene that the play tests move in.
/// </summary>
public class InRoom {
  public readonly Scene Walking = Saved(true);
  public readonly Scene Walls = Saved(true);
  public readonly Scene Aids = Saved(true);
  public readonly Scene Skipped = Saved(true);
  public readonly Scene Unsaved;

  public InRoom() {
    // Start reads the saved fence in a scene's first frame, so the file goes only after those.
    Until(DateTime.Now, this.Walking, this.Walls, this.Aids, this.Skipped);
    File.Delete(BoundsFile);
    this.Unsaved = new Scene(true);
    // 6.5 s covers the intro, which SkipSetup starts unasked in the saved scenes.
    Until(DateTime.Now.AddSeconds(6.5), this.Walking, this.Walls, this.Aids, this.Skipped, this.Unsaved);
  }
}

public class PlayTests : IClassFixture<InRoom> {
  private readonly InRoom room;

  public PlayTests(InRoom room) {
    this.room = room;
  }

  [Fact]
  public void IntroFollowsTheNotice() {
    TextWriter console = Console.Out;
    StringWriter output = new StringWriter();
    // Sounds and probe renders print to the console, so output is captured and restored in finally
    // even when an assertion fails.
    Console.SetOut(output);
    try {
      Scene scene = Saved(false);
      Frames(scene, 60);
      Press(scene, "Ok");
      while (scene.Message.MessageMesh.enabled) {
        scene.Frame();
      }
      DateTime notice = DateTime.Now;
      Until(notice.AddSeconds(1.8), scene);
      // The breaker sound comes between 1.8 s and 2.1 s after the notice, with SetupArea still on;
      // by 2.4 s the setup area is gone and the fence fully faded.
      Assert.DoesNotContain("Breaker", output.ToString());
      Until(notice.AddSeconds(2.1), scene);
      Assert.Contains("sound: Breaker", output.ToString());
      Assert.True(scene.Movement.SetupArea.activeSelf);
      Until(notice.AddSeconds(2.4), scene);
      Assert.False(scene.Movement.SetupArea.activeSelf);
      Assert.Equal(0, scene.Bounds.BoundsMaxAlpha);
      Until(notice.AddSeconds(6.0), scene);
      // At 6.0 s the rig is still 60 m out along z; by 6.4 s and five frames it is back at the
      // origin, the fence can show fully, and switch, music and probe are the last output.
      Assert.Equal(60, scene.CameraPos.position.z);
      Until(notice.AddSeconds(6.4), scene);
      Frames(scene, 5);
      Assert.Equal(0, scene.CameraPos.position.z);
      Assert.Equal(1, scene.Bounds.BoundsMaxAlpha);
      Assert.EndsWith("sound: Switch\nsound: Music\nprobe: ReflectionProbe\n", output.ToString());
    } finally {
      Console.SetOut(console);
    }
  }

  [Fact]
  public void SkipSetupStartsTheIntroUnasked() {
    Assert.Equal(0, this.room.Skipped.CameraPos.position.z);
    Assert.False(this.room.Skipped.Movement.SetupArea.activeSelf);
    Assert.Equal("off", Shown(this.room.Skipped.Message));
    // With no saved fence, SkipSetup still walks one first.
    Assert.Equal(60, this.room.Unsaved.CameraPos.position.z);
    Assert.Equal("PleaseStand", Shown(this.room.Unsaved.Message));
  }

  [Fact]
  public void StickHeadAndTurnMoveThePlayer() {
    Scene scene = this.room.Walking;
    // The head looks along +x; its direction is read while the stick is idle.
    scene.Camera.localEulerAngles = new Vector3(0, 90, 0);
    scene.Frame();
    Input.SetAxis("Forward", -1);
    // Forward -1 moves along the head's look: 0.1 m in 15 frames of 0.02 s is 0.33 m/s; Strafe 1
    // then moves 0.1 m to the head's right, which is -z when looking along +x.
    Frames(scene, 15);
    Assert.Equal(0.1, scene.CameraPos.position.x, 3);
    Input.SetAxis("Forward", 0);
    Input.SetAxis("Strafe", 1);
    Frames(scene, 15);
    Assert.Equal(-0.1, scene.CameraPos.position.z, 3);

    // The Oculus stick wins over the Unity axis.
    Input.SetAxis("Strafe", 0);
    Input.SetAxis("Forward", 1);
    OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, new Vector2(0, 1));
    Frames(scene, 15);
    Assert.Equal(0.2, scene.CameraPos.position.x, 3);
    Input.SetAxis("Forward", 0);
    OVRInput.Set(OVRInput.Axis2D.PrimaryThumbstick, new Vector2(0, 0));

    Input.SetAxis("Turning", 1);
    // 540 frames are 10.8 s, so 90 degrees means 8.33 degrees a second.
    Frames(scene, 540);
    Input.SetAxis("Turning", 0);
    Assert.Equal(90, scene.CameraRot.eulerAngles.y, 1);
    // Real walking, turned by the rig: a step along the room's z is a step along the world's x.
    scene.Camera.localPosition = new Vector3(0, 0, 0.5f);
    scene.Frame();
    // The rig's 90-degree yaw turns the 0.5 m local step to +x, giving 0.2 + 0.5 = 0.7, with z
    // unchanged.
    Assert.Equal(0.7, scene.CameraPos.position.x, 2);
    Assert.Equal(-0.1, scene.CameraPos.position.z, 2);
  }

  [Fact]
  public void WallsBlockOneAxis() {
    Scene scene = this.room.Walls;
    scene.Camera.localPosition = new Vector3(1.5f, 0, 0);
    scene.Camera.localEulerAngles = new Vector3(0, 45, 0);
    scene.Frame();
    Input.SetAxis("Forward", -1);
    Frames(scene, 60);
    Input.SetAxis("Forward", 0);
    // 60 frames at 0.33 m/s are 0.4 m along the 45-degree look, 0.283 m on each axis; z takes all
    // of it, while x stops once ColliderXP meets WallXP near 1.55.
    Assert.InRange(scene.CameraPos.position.x, 1.5, 1.6);
    Assert.Equal(0.283, scene.CameraPos.position.z, 2);
  }

  [Fact]
  public void ComfortAidsCycle() {
    Scene scene = this.room.Aids;
    BoundsController bounds = scene.Bounds;
    Press(scene, "ChangeMode");
    Assert.Equal("GridOnCollide", Shown(scene.MoveAssistMessage));
    Input.SetAxis("Forward", -1);
    Frames(scene, 10);
    // With GridOnCollide, moving in the open leaves the grid at 0; only touching a wall raises it
    // to 1, and it fades to 0 within 25 frames of stopping.
    Assert.Equal(0, bounds.BoundsMinAlpha);
    // A real step puts the player against the wall ahead.
    scene.Camera.localPosition = new Vector3(0, 0, 1.7f);
    Frames(scene, 25);
    Assert.Equal(1, bounds.BoundsMinAlpha);
    Input.SetAxis("Forward", 0);
    Frames(scene, 25);
    Assert.Equal(0, bounds.BoundsMinAlpha);

    Press(scene, "ChangeMode");
    Assert.Equal("Grid", Shown(scene.MoveAssistMessage));
    Input.SetAxis("Forward", 1);
    Frames(scene, 10);
    Assert.Equal(0.5, bounds.BoundsMinAlpha, 3);
    Input.SetAxis("Forward", 0);
    Frames(scene, 25);
    Assert.Equal(0, bounds.BoundsMinAlpha);

    Press(scene, "ChangeMode");
    Assert.Equal("FovShade", Shown(scene.MoveAssistMessage));
    GameObject shade = scene.Movement.FovShades[1];
    Input.SetAxis("Strafe", 1);
    Frames(scene, 10);
    Assert.True(shade.activeSelf);
    Assert.Equal(0.5, shade.GetComponent<Renderer>().material.color.a, 3);
    Input.SetAxis("Strafe", 0);
    Frames(scene, 25);
    Assert.False(shade.activeSelf);

    Press(scene, "ChangeMode");
    Assert.Equal("SnapRotation", Shown(scene.MoveAssistMessage));
    GameObject snapShade = scene.Movement.SnapRotatingShade;
    float yaw = scene.CameraRot.eulerAngles.y;
    Input.SetAxis("Turning", 0.95f);
    Frames(scene, 5);
    // Turning at 0.95 starts the snap: five frames in, the shade is mid-fade and the yaw has not
    // changed at all.
    Assert.True(snapShade.activeSelf);
    Assert.InRange(snapShade.GetComponent<Renderer>().material.color.a, 0.1, 0.9);
    Assert.Equal(yaw, scene.CameraRot.eulerAngles.y);
    Frames(scene, 60);
    Assert.False(snapShade.activeSelf);
    // Once the shade is gone the yaw has jumped one 45-degree step; the axis rests at 0 for a
    // frame, then -1 turns it back to the start.
    Assert.Equal(yaw + 45, scene.CameraRot.eulerAngles.y, 3);
    Input.SetAxis("Turning", 0);
    scene.Frame();
    Input.SetAxis("Turning", -1);
    Frames(scene, 25);
    Input.SetAxis("Turning", 0);
    Assert.Equal(yaw, scene.CameraRot.eulerAngles.y, 3);

    Press(scene, "ChangeMode");
    Assert.Equal("None", Shown(scene.MoveAssistMessage));
  }
}
