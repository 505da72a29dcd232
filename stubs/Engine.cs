// Stand-in for Unity's Input, Time, Application and Debug: only the members that src/, the example
// host and the tests call, plus the host's side of input and quitting.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public static class Input {
    private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    private static HashSet<string> released = new HashSet<string>();
    private static HashSet<string> up = new HashSet<string>();

    public static float GetAxis(string name) {
      float value;
      axes.TryGetValue(name, out value);
      return value;
    }

    public static bool GetButtonUp(string name) {
      return up.Contains(name);
    }

    // Host side: an axis holds its value until it is set again.
    public static void SetAxis(string name, float value) {
      axes[name] = value;
    }

    // Host side: GetButtonUp answers true in the next frame only.
    public static void ReleaseButton(string name) {
      released.Add(name);
    }

    internal static void NextFrame() {
      up = released;
      released = new HashSet<string>();
    }
  }

  public static class Time {
    // The host runs 50 frames a second.
    public static float smoothDeltaTime { get { return 0.02f; } }
  }

  public static class Application {
    // Host side: raised by Quit for the host to read.
    public static bool QuitRequested;

    public static string persistentDataPath { get { return "."; } }

    public static void Quit() {
      QuitRequested = true;
    }
  }

  public static class Debug {
    public static void Log(object message) {
      Console.WriteLine("log: " + message);
    }
  }
}
