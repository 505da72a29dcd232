// Stand-in for the Oculus SDK's OVRInput: the controller's sticks and buttons as the host sets them.
// With nothing set it answers zero and false, so ControlHelper falls back to the Unity axes.
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput {
  public enum Axis2D { PrimaryThumbstick, SecondaryThumbstick }
  public enum Button { One, Two, PrimaryShoulder, SecondaryShoulder }
  public enum Controller { Active }

  private static readonly Dictionary<Axis2D, Vector2> sticks = new Dictionary<Axis2D, Vector2>();
  private static readonly HashSet<Button> held = new HashSet<Button>();
  private static HashSet<Button> released = new HashSet<Button>();
  private static HashSet<Button> up = new HashSet<Button>();

  public static Vector2 Get(Axis2D axis, Controller controller) {
    Vector2 value;
    sticks.TryGetValue(axis, out value);
    return value;
  }

  public static bool Get(Button button, Controller controller) {
    return held.Contains(button);
  }

  // True in the frame after a held button is let go.
  public static bool GetUp(Button button, Controller controller) {
    return up.Contains(button);
  }

  // Host side.
  public static void Set(Axis2D axis, Vector2 value) {
    sticks[axis] = value;
  }

  public static void Set(Button button, bool down) {
    if (down) {
      held.Add(button);
    } else if (held.Remove(button)) {
      released.Add(button);
    }
  }

  // Once a frame, before the behaviours run.
  public static void Update() {
    up = released;
    released = new HashSet<Button>();
  }
}
