/*
 * Checks the first-run fence walk and its save, return visits with good or broken files, fading
 * near the edge, the eye-level lift, message fades and quitting. Host writes or deletes the shared
 * bounds file before each scene, and Head sets the head and runs one frame so the controllers see
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Host;

public class SetupTests {
  private class Listener : SimpleMessageController.ISimpleMessageNotify {
    public readonly List<string> States = new List<string>();

    public void OnMessageUpdated(string state) {
      this.States.Add(state);
    }
  }

  private static void Head(Scene scene, float x, float y, float z) {
    scene.Camera.localPosition = new Vector3(x, y, z);
    scene.Frame();
  }

  [Fact]
  public void FirstRunWalksAndSavesTheFence() {
    File.Delete(BoundsFile);
    Scene scene = new Scene(false);
    Head(scene, 0, 1.7f, 0);
    Frames(scene, 60);
    Assert.Equal("PleaseStand", Shown(scene.Message));
    Press(scene, "Ok");
    Frames(scene, 110);
    Assert.Equal("WalkCarefully", Shown(scene.Message));

    // 0.7 snaps to 0.75: one side past 0.6 m is not enough.
    Head(scene, 0.7f, 1.7f, 0.5f);
    Assert.False(scene.BoundsBox.activeSelf);
    // At z 0.88 the side snaps to 1.0, so the fence shows at 0.75 by 1.0 m, centred at x 0.375;
    // the tilings 4 and 3 are the 1.0 m and 0.75 m sides times four.
    Head(scene, 0.7f, 1.7f, 0.88f);
    Assert.True(scene.BoundsBox.activeSelf);
    Assert.Equal(0.75, scene.BoundsBox.transform.localScale.x, 3);
    Assert.Equal(1.0, scene.BoundsBox.transform.localScale.z, 3);
    Assert.Equal(0.375, scene.BoundsBox.transform.localPosition.x, 3);
    Assert.Equal(4, scene.Bounds.BoundsX.mainTextureScale.x);
    Assert.Equal(3, scene.Bounds.BoundsZ.mainTextureScale.x);

    // Cancel restarts the fence at the current spot, inside the walked one, dropping all of it.
    Head(scene, 1.25f, 1.7f, 1.25f);
    // No frame runs here, so the Cancel press's frame first sees 0.3, 0.3, which snaps to 0.25 and
    // starts the new fence.
    scene.Camera.localPosition = new Vector3(0.3f, 1.7f, 0.3f);
    Press(scene, "Cancel");
    Assert.False(scene.BoundsBox.activeSelf);
    Head(scene, 1, 1.7f, 1);
    Assert.Equal(0.75, scene.BoundsBox.transform.localScale.x, 3);
    Assert.Equal(0.75, scene.BoundsBox.transform.localScale.z, 3);
    // From 0.25 to 1 on each axis gives 0.75 m sides and a centre of 0.625.
    Assert.Equal(0.625, scene.BoundsBox.transform.localPosition.z, 3);

    Press(scene, "Ok");
    Frames(scene, 110);
    Assert.Equal("PressA", Shown(scene.Message));
    IDictionary<string, string> saved = IniHelper.LoadIni(BoundsFile);
    Assert.Equal(new[] { 0.25f, 1, 0.25f, 1 }, new[] { "MinX", "MaxX", "MinZ", "MaxZ" }.Select(key => float.Parse(saved[key])));
    Press(scene, "Ok");
    Frames(scene, 60);
    Assert.Equal("off", Shown(scene.Message));
  }

  [Fact]
  public void ReturnVisitLoadsOrStartsAgain() {
    Scene scene = Saved(false);
    Frames(scene, 60);
    Assert.Equal("PressA", Shown(scene.Message));
    // The saved fence from -1 to 1 shows at once with a 2 m side.
    Assert.Equal(2, scene.BoundsBox.transform.localScale.x);
    // The Oculus button counts in the frame after it is let go.
    OVRInput.Set(OVRInput.Button.Two, true);
    scene.Frame();
    OVRInput.Set(OVRInput.Button.Two, false);
    Frames(scene, 110);
    Assert.Equal("WalkCarefully", Shown(scene.Message));
    Assert.False(scene.BoundsBox.activeSelf);

    // A missing MaxZ and one that does not parse both fall back to the first-run PleaseStand
    // message.
    foreach (string broken in new[] { "MinX=-1\nMaxX=1\nMinZ=-1\n", "MinX=-1\nMaxX=1\nMinZ=-1\nMaxZ=one\n" }) {
      scene = Saved(false, broken);
      Frames(scene, 60);
      Assert.Equal("PleaseStand", Shown(scene.Message));
    }
  }

  [Fact]
  public void FenceFadesNearAnEdge() {
    Scene scene = Saved(true);
    Head(scene, 0.75f, 1.7f, 0);
    Assert.True(scene.BoundsBox.activeSelf);
    // Standing 0.25 m inside the edge at 1 shows the fence at alpha 0.075; 0.4 m inside, it hides.
    Assert.Equal(0.075, scene.Bounds.BoundsX.color.a, 3);
    Head(scene, 0.6f, 1.7f, 0);
    Assert.False(scene.BoundsBox.activeSelf);
    Press(scene, "ShowBoundary");
    // ShowBoundary lifts it to 0.25 for the one frame its button-up lasts; the next frame hides it
    // again.
    Assert.Equal(0.25, scene.Bounds.BoundsX.color.a, 3);
    scene.Frame();
    Assert.False(scene.BoundsBox.activeSelf);
    // The Oculus shoulder button forces it while held.
    OVRInput.Set(OVRInput.Button.PrimaryShoulder, true);
    Frames(scene, 2);
    OVRInput.Set(OVRInput.Button.PrimaryShoulder, false);
    Assert.True(scene.BoundsBox.activeSelf);
    scene.Bounds.BoundsMinAlpha = 0.5f;
    scene.Frame();
    Assert.True(scene.BoundsBox.activeSelf);
    // With BoundsMinAlpha at 0.5 the fence stays at 0.125 where it would otherwise hide.
    Assert.Equal(0.125, scene.Bounds.BoundsX.color.a, 3);
  }

  [Fact]
  public void EyeLevelTrackingIsLifted() {
    Scene scene = Saved(true);
    foreach (float[] step in new[] { new[] { -0.1f, 1.5f }, new[] { 1.0f, 0 }, new[] { 0.4f, 0 }, new[] { -0.1f, 1.5f }, new[] { 0.4f, 1.5f } }) {
      Head(scene, 0, step[0], 0);
      // Heights -0.1, 1.0, 0.4, -0.1, 0.4 give offsets 1.5, 0, 0, 1.5, 1.5: a low head lifts the
      // view by 1.5, a head at 1.0 drops the lift, and 0.4 keeps whichever was last set.
      Assert.Equal(step[1], scene.CameraOffset.localPosition.y);
    }
  }

  [Fact]
  public void MessagesFadeSwapAndFlash() {
    Scene scene = Saved(true);
    // Start's BoundsDone notice comes first.
    scene.Frame();
    SimpleMessageController message = scene.Message;
    Listener listener = new Listener();
    message.ShowMessage(new Material("First"));
    scene.Frame();
    Assert.True(message.Animating);
    // One frame after ShowMessage the alpha equals FadeSpeed, so the fade-in adds FadeSpeed a
    // frame.
    Assert.Equal(message.FadeSpeed, message.MessageMesh.material.color.a, 3);
    Frames(scene, 55);
    Assert.False(message.Animating);
    Assert.Equal(1, message.MessageMesh.material.color.a);

    message.ShowMessage(new Material("Second"), listener, "Swapped");
    Frames(scene, 25);
    Assert.Equal("First", Shown(message));
    // A new message first fades the old one out, 25 frames taking it from 1 to 0.5, and shows the
    // new material within 75 frames.
    Assert.Equal(0.5, message.MessageMesh.material.color.a, 3);
    Frames(scene, 50);
    Assert.Equal("Second", Shown(message));
    Assert.Empty(listener.States);
    Frames(scene, 60);
    // The listener hears its state only once the new message has finished, not at the swap.
    Assert.Equal(new[] { "Swapped" }, listener.States);

    message.FlashMessage(new Material("Flash"));
    Frames(scene, 45);
    Assert.Equal(1, message.MessageMesh.material.color.a);
    Frames(scene, 60);
    Assert.Equal("off", Shown(message));
    Assert.Equal(new[] { "Swapped" }, listener.States);
  }

  [Fact]
  public void QuitButtonQuits() {
    Application.QuitRequested = false;
    Press(Saved(true), "Quit");
    Assert.True(Application.QuitRequested);
  }
}
