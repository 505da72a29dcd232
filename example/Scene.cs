// Builds in code what the game's scene and its inspector hold: the camera rig, a walled room, the
// fence, the messages and the controllers. Materials are blank placeholders named after their purpose.
using UnityEngine;

public class Scene {
  public readonly Transform CameraPos;
  public readonly Transform CameraRot;
  public readonly Transform CameraOffset;
  public readonly Transform Camera;
  public readonly GameObject BoundsBox;
  public readonly BoundsController Bounds;
  public readonly MovementController Movement;
  public readonly SimpleMessageController Message;
  public readonly SimpleMessageController MoveAssistMessage;
  public readonly OVRWaitCursor WaitCursor;
  private readonly MonoBehaviour[] behaviours;

  public Scene(bool skipSetup) {
    // The rig nests CameraPos, CameraRot, VrArea, CameraOffset and Camera, so the head's world
    // position adds up through each parent's position and rotation.
    GameObject cameraPos = Make("CameraPos", null);
    GameObject cameraRot = Make("CameraRot", cameraPos.transform);
    GameObject vrArea = Make("VrArea", cameraRot.transform);
    GameObject cameraOffset = Make("CameraOffset", vrArea.transform);
    GameObject camera = Make("Camera", cameraOffset.transform);
    this.CameraPos = cameraPos.transform;
    this.CameraRot = cameraRot.transform;
    this.CameraOffset = cameraOffset.transform;
    this.Camera = camera.transform;

    // The fence stays hidden until one is walked or loaded.
    this.BoundsBox = Make("BoundsBox", null);
    this.BoundsBox.SetActive(false);
    this.Message = MakeMessage("Message");
    GameObject mainGameController = Make("MainGameController", null);

    // Bounds and Movement get each reference an inspector would hold; the materials are blank, and
    // the host and tests read back only their names, colours and tiling.
    this.Bounds = Make("BoundsController", null).AddComponent<BoundsController>();
    this.Bounds.Camera = camera;
    this.Bounds.CameraOffset = this.CameraOffset;
    this.Bounds.BoundsBox = this.BoundsBox;
    this.Bounds.BoundsX = new Material("BoundsX");
    this.Bounds.BoundsY = new Material("BoundsY");
    this.Bounds.BoundsZ = new Material("BoundsZ");
    this.Bounds.TexturePleaseStand = new Material("PleaseStand");
    this.Bounds.TexturePressA = new Material("PressA");
    this.Bounds.TextureWalkCarefully = new Material("WalkCarefully");
    this.Bounds.Message = this.Message;
    // The same GameObject that gets the MovementController below.
    this.Bounds.MainGameController = mainGameController;
    this.Bounds.SelectSound = Make("Select", null).AddComponent<AudioSource>();
    this.Bounds.ClearSound = Make("Clear", null).AddComponent<AudioSource>();
    this.Bounds.SkipSetup = skipSetup;

    this.Movement = mainGameController.AddComponent<MovementController>();
    this.Movement.CameraPos = cameraPos;
    this.Movement.CameraRot = cameraRot;
    this.Movement.VrArea = vrArea;
    this.Movement.Camera = camera;
    this.Movement.SetupArea = Make("SetupArea", null);
    this.Movement.MainArea = Make("MainArea", null);
    this.Movement.BreakerSound = Make("Breaker", null).AddComponent<AudioSource>();
    this.Movement.SwitchSound = Make("Switch", null).AddComponent<AudioSource>();
    this.Movement.Music = Make("Music", null).AddComponent<AudioSource>();
    this.Movement.BoundsController = this.Bounds;
    // Shades hang under the Camera so they follow the head, and MakeShade gives each its own
    // material, so fading one leaves the others alone.
    this.Movement.FovShades = new[] { MakeShade("FovShadeLeft", this.Camera), MakeShade("FovShadeRight", this.Camera) };
    this.Movement.SnapRotatingShade = MakeShade("SnapRotatingShade", this.Camera);
    this.Movement.SkipSetup = skipSetup;
    // In MovementAssists order.
    this.Movement.MoveAssistMessageMapping = new[] {
      new Material("None"), new Material("GridOnCollide"), new Material("Grid"), new Material("FovShade"), new Material("SnapRotation")
    };
    this.MoveAssistMessage = MakeMessage("MoveAssistMessage");
    this.Movement.MoveAssistMessage = this.MoveAssistMessage;
    this.Movement.Reflections = new[] { Make("ReflectionProbe", null).AddComponent<ReflectionProbe>() };
    // Under CameraPos, not CameraRot: the code blocks world axes.
    Vector3 small = new Vector3(0.1f, 0.1f, 0.1f);
    // Each box sits 0.3 m out from CameraPos with a 0.05 m half-size; ColliderXP reaches WallXP
    // once the player's x is 1.55, since |1.85 - 2| * 2 = 0.3 equals the summed widths 0.1 + 0.2.
    this.Movement.ColliderXP = MakeBox("ColliderXP", this.CameraPos, new Vector3(0.3f, 0, 0), small);
    this.Movement.ColliderXM = MakeBox("ColliderXM", this.CameraPos, new Vector3(-0.3f, 0, 0), small);
    this.Movement.ColliderZP = MakeBox("ColliderZP", this.CameraPos, new Vector3(0, 0, 0.3f), small);
    this.Movement.ColliderZM = MakeBox("ColliderZM", this.CameraPos, new Vector3(0, 0, -0.3f), small);
    // A 4 m room around the origin.
    this.Movement.LevelColliders = new[] {
      MakeBox("WallXP", null, new Vector3(2, 1, 0), new Vector3(0.2f, 2, 4.2f)),
      MakeBox("WallXM", null, new Vector3(-2, 1, 0), new Vector3(0.2f, 2, 4.2f)),
      MakeBox("WallZP", null, new Vector3(0, 1, 2), new Vector3(4.2f, 2, 0.2f)),
      MakeBox("WallZM", null, new Vector3(0, 1, -2), new Vector3(4.2f, 2, 0.2f))
    };

    this.WaitCursor = Make("WaitCursor", null).AddComponent<OVRWaitCursor>();
    // RunFrame calls Start, FixedUpdate and Update in this array's order, so within each phase
    // Bounds runs before Movement; behaviours not listed here are never run.
    this.behaviours = new MonoBehaviour[] { this.Bounds, this.Movement, this.Message, this.MoveAssistMessage, this.WaitCursor };
  }

  /// <summary>
  /// One call is one frame of 0.02 s, as Time.smoothDeltaTime reports, and it also moves on the
  /// button-up state of Input and OVRInput.
  /// </summary>
  public void Frame() {
    MonoBehaviour.RunFrame(this.behaviours);
  }

  private static GameObject Make(string name, Transform parent) {
    GameObject gameObject = new GameObject(name);
    // The parent is set before any position, so local and world values agree as Transform
    // requires.
    gameObject.transform.parent = parent;
    return gameObject;
  }

  private static SimpleMessageController MakeMessage(string name) {
    GameObject gameObject = Make(name, null);
    SimpleMessageController message = gameObject.AddComponent<SimpleMessageController>();
    // The renderer has no material until a message is shown, which the host prints as off.
    message.MessageMesh = gameObject.AddComponent<MeshRenderer>();
    return message;
  }

  private static GameObject MakeShade(string name, Transform parent) {
    GameObject gameObject = Make(name, parent);
    gameObject.AddComponent<MeshRenderer>().material = new Material(name);
    gameObject.SetActive(false);
    return gameObject;
  }

  private static Collider MakeBox(string name, Transform parent, Vector3 localPosition, Vector3 size) {
    Collider collider = Make(name, parent).AddComponent<Collider>();
    collider.transform.localPosition = localPosition;
    // The collider's bounds are rebuilt from the transform's world position on each read, so boxes
    // under CameraPos move with the player.
    collider.size = size;
    return collider;
  }
}
