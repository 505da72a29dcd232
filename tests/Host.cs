using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Engine input and the settings file are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the example host does for the tests: frames, presses and a saved fence.
/// </summary>
public static class Host {
  // Where BoundsController.GetFilePath puts it with persistentDataPath ".".
  public const string BoundsFile = "..\\bounds.ini";

  public static Scene Saved(bool skipSetup, string ini = "MinX=-1\nMaxX=1\nMinZ=-1\nMaxZ=1\n") {
    File.WriteAllText(BoundsFile, ini);
    return new Scene(skipSetup);
  }

  public static void Frames(Scene scene, int count) {
    for (int i = 0; i < count; i++) {
      scene.Frame();
    }
  }

  public static void Press(Scene scene, string button) {
    Input.ReleaseButton(button);
    scene.Frame();
  }

  // The intro runs on the wall clock.
  public static void Until(DateTime time, params Scene[] scenes) {
    while (DateTime.Now < time) {
      Array.ForEach(scenes, scene => scene.Frame());
      Thread.Sleep(20);
    }
    Array.ForEach(scenes, scene => scene.Frame());
  }

  public static string Shown(SimpleMessageController message) {
    return message.MessageMesh.enabled ? message.MessageMesh.material.name : "off";
  }
}
