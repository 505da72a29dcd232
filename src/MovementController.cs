/*
 * Moves the player through the level by combining room-scale head motion with stick movement and
 * turning, with optional comfort aids. Start moves the rig to a setup area 60 units along Z;
 * OnMessageUpdated, called when calibration is done, schedules a timed startup in FixedUpdate that
 * plays sounds, hides the setup area and moves the rig back. After that, each FixedUpdate turns
 * the rig, builds a movement delta, blocks it per axis with directional colliders and places the
 * rig. Update lets the player cycle comfort modes that fade in a grid, via BoundsController's
 * alpha floor, or a field-of-view shade while moving.
 */
using System;
using UnityEngine;

public class MovementController : MonoBehaviour, SimpleMessageController.ISimpleMessageNotify
{
  public GameObject CameraPos;
  public GameObject CameraRot;
  public GameObject VrArea;
  public GameObject Camera;
  
  public GameObject SetupArea;
  public GameObject MainArea;
  public AudioSource BreakerSound;
  public AudioSource SwitchSound;
  public AudioSource Music;
  
  public BoundsController BoundsController;

  public GameObject[] FovShades;
  public GameObject SnapRotatingShade;
  
  public bool SkipSetup;
  public Material[] MoveAssistMessageMapping;
  public SimpleMessageController MoveAssistMessage;
  
  public ReflectionProbe[] Reflections;
  
  public Collider ColliderXP;
  public Collider ColliderXM;
  public Collider ColliderZP;
  public Collider ColliderZM;
  public Collider[] LevelColliders;

  private enum MovementAssists {
    None,
    GridOnCollide,
    Grid,
    FovShade,
    SnapRotation
  }
  
  /// <summary>
  /// Offset of the setup area; added in Start and subtracted when the light switch fires.
  /// </summary>
  private Vector3 setupPos = new Vector3(0, 0, 60);
  private DateTime? timeToKillSetupArea = null;
  private DateTime? timeToPullBreaker = null;
  private DateTime? timeToLightSwitch = null;

  private bool setupComplete = false;
  private bool startupComplete = false;
  private bool reflectionsComplete = false;
  
  Vector3 movementForward = new Vector3();
  Vector3 movementRight = new Vector3();
  Vector3 playerPos;
  Vector3? lastHeadPos = null;

  /// <summary>
  /// Assist strength from 0 to 100; movementAssist steps toward targetMovementAssist by 5 each
  /// fixed step.
  /// </summary>
  int targetMovementAssist;
  int movementAssist;
  MovementAssists movementAssistMode;

  /// <summary>
  /// SnapRotating runs the fade and turn; SnapRotatingActive latches until the stick returns to the
  /// middle.
  /// </summary>
  bool SnapRotating;
  bool SnapRotatingActive;
  int SnapRotatingFade;
  float SnapRotatingDir;
  
  ControlHelper controlHelper;
  
  private void Start () {
    this.controlHelper = new ControlHelper();
    
    this.CameraPos.GetComponent<Transform>().position += this.setupPos;
    this.playerPos = new Vector3(0, 0, 0);
    this.lastHeadPos = null;
    
    this.movementAssistMode = MovementAssists.None;
  }

  private void Update() {
    if (Input.GetButtonUp("Quit")) {
      Application.Quit();
    }
    
    if (!this.startupComplete) {
      return;
    }
    
    // Change Aid Mode
    if (this.controlHelper.ChangeMode()) {
      // Cycles through the modes, wrapping when the index reaches the number of message materials.
      int newMode = (int)this.movementAssistMode + 1;
      if (newMode >= this.MoveAssistMessageMapping.Length) {
        newMode = 0;
      }
      this.movementAssistMode = (MovementAssists)newMode;
      this.MoveAssistMessage.FlashMessage(this.MoveAssistMessageMapping[newMode]);
      // Clears both visual aids so the previous mode leaves nothing behind.
      this.SetFovShade(0);
      this.BoundsController.BoundsMinAlpha = 0.0f;
    }
  }

  private void FixedUpdate() {
    Transform cameraPosTransform = this.CameraPos.GetComponent<Transform>();
    Transform cameraRotTransform = this.CameraRot.GetComponent<Transform>();
    Transform cameraTransform = this.Camera.GetComponent<Transform>();
    Transform vrAreaTransform = this.VrArea.GetComponent<Transform>();

    // Nothing moves until OnMessageUpdated has set the startup times.
    if(!this.setupComplete) {
      return;
    }
    
    if (!this.startupComplete) {
      if (this.timeToKillSetupArea != null && this.timeToKillSetupArea < DateTime.Now) {
        this.SetupArea.SetActive(false);
        // With BoundsMaxAlpha at zero, SetBoundsAlpha hides the fence while the scene is dark.
        this.BoundsController.BoundsMaxAlpha = 0.0f;
        this.timeToKillSetupArea = null;
      }
      
      if (this.timeToPullBreaker != null && this.timeToPullBreaker < DateTime.Now) {
        this.BreakerSound.Play();
        this.timeToPullBreaker = null;
      }
      
      if (this.timeToLightSwitch != null && this.timeToLightSwitch < DateTime.Now) {
        // Returns the rig from the setup area; startupComplete stops this block from running
        // again.
        cameraPosTransform.position -= setupPos;
        this.SwitchSound.Play();
        this.Music.Play();
        this.BoundsController.BoundsMaxAlpha = 1.0f;
        
        this.startupComplete = true;
      }
      
      return;
    }
    
    if (!this.reflectionsComplete) {
        // Probes are rendered once, after the rig has moved into the level.
        foreach (ReflectionProbe reflection in Reflections) {
        reflection.RenderProbe();
        }
        this.reflectionsComplete = true;
    }
    
    if (this.lastHeadPos == null) {
      // The first frame sets the baseline, so head motion starts with no jump.
      this.lastHeadPos = cameraTransform.localPosition;
    }
    
    // Parse Player Movement
    this.targetMovementAssist = 0;    
    float turn = this.controlHelper.GetTurn();
    float forward = this.controlHelper.GetForward();
    float strafe = this.controlHelper.GetStrafe();

    if (this.SnapRotating) {
      this.SnapRotatingShade.SetActive(true);
      // PingPong takes the shade from clear to opaque over 10 steps and back over the next 10.
      this.SnapRotatingShade.GetComponent<MeshRenderer>().material.color = new Color(0, 0, 0, Mathf.PingPong(this.SnapRotatingFade / 10.0f, 1));
      this.SnapRotatingFade++;
      if (this.SnapRotatingFade == 10) {
        // The 45-degree turn happens at step 10, when the shade is fully opaque.
        cameraRotTransform.eulerAngles += new Vector3(0, this.SnapRotatingDir, 0);
      }
      if (this.SnapRotatingFade == 20) {
        this.SnapRotatingShade.SetActive(false);
        this.SnapRotating = false;
      }
    }
    else if (this.movementAssistMode == MovementAssists.SnapRotation) {
      // Only a push past 0.9 snaps, and the latch allows one snap per push.
      if (turn < -0.9f) {
        if (!this.SnapRotatingActive) {
          this.SnapRotatingActive = true;
          this.SnapRotating = true;
          this.SnapRotatingFade = 0;
          this.SnapRotatingDir = -45.0f;
        }
      }
      else if (turn > 0.9f) {
        if (!this.SnapRotatingActive) {
          this.SnapRotatingActive = true;
          this.SnapRotating = true;
          this.SnapRotatingFade = 0;
          this.SnapRotatingDir = 45.0f;
        }
      }
      else {
        this.SnapRotatingActive = false;
      }
    } else {
      // Smooth turning: a full stick deflection turns by 1/6 degree per fixed step.
      cameraRotTransform.eulerAngles += new Vector3(0, (turn / 6), 0) ;
    }    
    
    if (turn != 0 || forward != 0 || strafe != 0) {
      this.targetMovementAssist = 100;
    }
    
    // Directions are refreshed only while there is no move input, so they stay fixed during a push
    // even if the head turns.
    if (forward == 0 && strafe == 0) {
      Quaternion forwardOrientation = Quaternion.LookRotation(new Vector3(cameraTransform.forward.x, 0, cameraTransform.forward.z));
      Quaternion rightOrientation = Quaternion.LookRotation(new Vector3(cameraTransform.right.x, 0, cameraTransform.right.z));
      this.movementForward = forwardOrientation * Vector3.forward;
      this.movementRight = rightOrientation * Vector3.forward;
    }
    
    // Head motion since the last step, rotated by the rig's yaw, plus stick motion; a Forward
    // value of -1 adds 1/150 unit along movementForward.
    Vector3 delta = (cameraRotTransform.rotation * (cameraTransform.localPosition - this.lastHeadPos.Value)) + this.movementForward * forward / -150f + this.movementRight * strafe / 150;
    this.lastHeadPos = cameraTransform.localPosition;

    float posX = delta.x;
    float posZ = delta.z;

    // Collisions
    bool blocked = false;
    // Each axis is checked by itself, so a blocked axis is zeroed while the other still moves and
    // the player slides along walls.
    if (posX > 0 && this.CheckCollision(this.ColliderXP)) {
      posX = 0;
      blocked = true;
    }
    else if (posX < 0 && this.CheckCollision(this.ColliderXM)) {
      posX = 0;
      blocked = true;
    }

    if (posZ > 0 && this.CheckCollision(this.ColliderZP)) {
      posZ = 0;
      blocked = true;
    }
    else if (posZ < 0 && this.CheckCollision(this.ColliderZM)) {
      posZ = 0;
      blocked = true;
    }

    if (blocked) {
      this.targetMovementAssist = 100;
    }

    this.playerPos += new Vector3(posX, 0, posZ);

    // Set player position
    Vector3 roomScale = new Vector3(cameraTransform.localPosition.x, 0, cameraTransform.localPosition.z);
    
    cameraPosTransform.position = this.playerPos;
    // Moves the tracked area the opposite way, so the camera's horizontal room position is
    // cancelled and it stays at playerPos.
    vrAreaTransform.localPosition = -roomScale;
    
    if (this.movementAssistMode == MovementAssists.GridOnCollide && !blocked) {
      // In GridOnCollide mode the grid only fades in when a wall blocks movement.
      this.targetMovementAssist = 0;
    }

    bool animate = false;
    // At 5 per step, going from 0 to 100 takes 20 fixed steps.
    if (this.movementAssist > this.targetMovementAssist) {
      this.movementAssist -= 5;
      animate = true;
    }
    else if (this.movementAssist < this.targetMovementAssist) {
      this.movementAssist += 5;
      animate = true;
    }
    if (animate) {
      switch (this.movementAssistMode) {
        case MovementAssists.GridOnCollide:
        case MovementAssists.Grid:
          // Raising BoundsMinAlpha keeps the grid visible at that strength however far the player
          // is from the edges.
          this.BoundsController.BoundsMinAlpha = this.movementAssist / 100.0f;
          break;
        case MovementAssists.FovShade:
          this.SetFovShade(this.movementAssist);
          break;
      }
    }
  }
    
  /// <summary>
  /// Sets the timeline: breaker at 2 s, setup area removed at 2.2 s, lights on at 6.2 s.
  /// </summary>
  public void OnMessageUpdated(string state)
  {
    this.setupComplete = true;
    this.timeToPullBreaker = DateTime.Now.AddSeconds(2);
    this.timeToKillSetupArea = this.timeToPullBreaker.Value.AddSeconds(0.2);
    this.timeToLightSwitch = this.timeToKillSetupArea.Value.AddSeconds(4);
  }


  public bool CheckCollision(Collider source) {
    foreach (Collider collider in this.LevelColliders) {
      // Compares axis-aligned bounding boxes only; with no level colliders it returns false.
      if (source.bounds.Intersects(collider.bounds)) {
        return true;
      }
    }
    return false;
  }
  
  private void SetFovShade(int i) {
    foreach (GameObject fovShade in this.FovShades) {
      // Zero turns the shades off; other values set their alpha to i/100.
      if (i == 0) {
        fovShade.SetActive(false);
      }
      else {
        fovShade.SetActive(true);
        fovShade.GetComponent<Renderer>().material.color = new Color(0, 0, 0, i / 100.0f);
      }
    }
  }
}
