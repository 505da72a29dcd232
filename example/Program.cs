// The host's part: builds the scene, runs its frames at 50 a second in real time as `wait` asks,
// feeds typed input to the stand-ins and prints what the player would see and hear.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program {
  private const string Usage = "usage: head X Y Z [YAW] | axis NAME VALUE | press NAME | ovr STICK X Y | ovr BUTTON 1|0 | wait N";
  private static int frame;

  public static void Main(string[] args) {
    // Any argument equal to --skip-setup sets SkipSetup on both controllers; other arguments are
    // ignored.
    Scene scene = new Scene(args.Contains("--skip-setup"));
    string line;
    // Reads one command per line until input ends or Application.Quit has set QuitRequested; a bad
    // line only prints the usage text, and the loop goes on.
    while (!Application.QuitRequested && (line = Console.ReadLine()) != null) {
      try {
        Run(scene, line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
      } catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException) {
        // FormatException comes from the number parsers or an unknown command,
        // IndexOutOfRangeException from too few words (an empty line has no words[0]), and
        // ArgumentException from an Enum.Parse name that is no member.
        Console.WriteLine(Usage);
      }
    }
  }

  private static void Run(Scene scene, string[] words) {
    switch (words[0]) {
      case "head":
        // The head is the Camera's local position inside the rig; a yaw replaces the local angles
        // whole, so any earlier pitch or roll goes back to 0.
        scene.Camera.localPosition = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
        if (words.Length > 4) {
          scene.Camera.localEulerAngles = new Vector3(0, Number(words[4]), 0);
        }
        break;
      case "axis":
        Input.SetAxis(words[1], Number(words[2]));
        break;
      case "press":
        // Queues a button-up that GetButtonUp reports in the next frame only, so the press counts
        // at the next wait.
        Input.ReleaseButton(words[1]);
        break;
      case "ovr":
        // Four words name a stick and its x and y; three name a button, held for any value but 0
        // and let go for 0.
        if (words.Length > 3) {
          OVRInput.Set(Enum.Parse<OVRInput.Axis2D>(words[1]), new Vector2(Number(words[2]), Number(words[3])));
        } else {
          OVRInput.Set(Enum.Parse<OVRInput.Button>(words[1]), Number(words[2]) != 0);
        }
        break;
      case "wait":
        int frames = int.Parse(words[1]);
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 0; i < frames && !Application.QuitRequested; i++) {
          // The intro runs on the wall clock, so frames keep to real time.
          int ahead = (int)(i * Time.smoothDeltaTime * 1000 - clock.ElapsedMilliseconds);
          // Frame i is due i times 20 ms after the start: with 150 ms gone at frame 10, which is
          // due at 200 ms, the loop sleeps 50 ms; when behind, it runs frames back to back to
          // catch up.
          if (ahead > 0) {
            Thread.Sleep(ahead);
          }
          scene.Frame();
          frame++;
        }
        Console.WriteLine(State(scene));
        break;
      default:
        throw new FormatException();
    }
  }

  private static string State(Scene scene) {
    Transform box = scene.BoundsBox.transform;
    Vector3 player = scene.CameraPos.position;
    return "frame=" + frame
      + " message=" + Shown(scene.Message.MessageMesh)
      + " aid=" + Shown(scene.MoveAssistMessage.MessageMesh)
      + " fence=" + (scene.BoundsBox.activeSelf ? "on" : "off")
      + " size=" + Text(box.localScale.x) + "x" + Text(box.localScale.z)
      + " centre=" + Text(box.localPosition.x) + "," + Text(box.localPosition.z)
      + " alpha=" + Text(scene.Bounds.BoundsX.color.a)
      + " offset=" + Text(scene.CameraOffset.localPosition.y)
      + " player=" + Text(player.x) + "," + Text(player.y) + "," + Text(player.z)
      + " yaw=" + Text(scene.CameraRot.eulerAngles.y)
      + " setup=" + (scene.Movement.SetupArea.activeSelf ? "on" : "off")
      + " shade=" + Shade(scene.Movement.FovShades[0])
      + " snap=" + Shade(scene.Movement.SnapRotatingShade)
      + " cursor=" + Text(scene.WaitCursor.transform.eulerAngles.z);
  }

  private static string Shown(MeshRenderer mesh) {
    return mesh.enabled && mesh.material != null ? mesh.material.name + "@" + Text(mesh.material.color.a) : "off";
  }

  private static string Shade(GameObject shade) {
    return shade.activeSelf ? Text(shade.GetComponent<Renderer>().material.color.a) : "off";
  }

  /// <summary>
  /// Invariant culture makes 0.5 parse the same under any system locale.
  /// </summary>
  private static float Number(string word) {
    return float.Parse(word, CultureInfo.InvariantCulture);
  }

  private static string Text(float value) {
    return value.ToString("0.00", CultureInfo.InvariantCulture);
  }
}
