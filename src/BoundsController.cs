/*
 * Runs a play-area calibration flow and then fades a box-shaped fence as the headset nears its
 * edges. Start loads saved limits from an ini file and picks the first state; each Update steps a
 * state machine on Ok and Cancel presses, growing an axis-aligned rectangle from the camera's
 * quarter-unit-rounded floor position while the fence is being set. DrawBounds fits the BoundsBox
 * and its tiling to that rectangle, and SetBoundsAlpha fades it by distance. ShowBounds caches
 * visibility so SetActive runs only on a change. Finishing the flow sends "BoundsDone" through
 * SimpleMessageController to MainGameController.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class BoundsController : MonoBehaviour
{
	public GameObject Camera;
	/// <summary>
	/// Materials for the box faces; DrawBounds sets their tiling, SetBoundsAlpha their colour.
	/// </summary>
	public Material BoundsX;
	public Material BoundsY;
	public Material BoundsZ;
	public GameObject BoundsBox;
	/// <summary>
	/// Lower clamp for the fence alpha, so a raised value keeps the fence visible even when far
	/// from every edge.
	/// </summary>
	public float BoundsMinAlpha;
	/// <summary>
	/// Upper clamp for the fence alpha; at zero or below the fence is hidden whatever the distance.
	/// </summary>
	public float BoundsMaxAlpha = 1.0f;
	public bool SkipSetup;
	public AudioSource SelectSound;
    public AudioSource ClearSound;
    public Material TexturePleaseStand;
    public Material TexturePressA;
    public Material TextureWalkCarefully;
    public SimpleMessageController Message;
    public GameObject MainGameController;
    public Transform CameraOffset;

    /// <summary>
    /// Null until ShowBounds first runs, so the first call always applies SetActive.
    /// </summary>
    private bool? boundsVisible = null;

    private enum State
    {
      NotWearing,
      InitialSetup,
      SettingFence,
      ReturnVisit,
      Done
    }

    /// <summary>
    /// True only when the last DrawBounds found both sides over 0.6; SetBoundsAlpha does nothing
    /// while it is false.
    /// </summary>
    bool hasBounds;
    /// <summary>
    /// Rectangle limits in the camera's local space, set from rounded positions or read by Load.
    /// </summary>
    float boundsMinX;
    float boundsMaxX;
    float boundsMinZ;
    float boundsMaxZ;
    State state;
    ControlHelper controlHelper;

	private void Start() {
      this.controlHelper = new ControlHelper();
      
      // Load succeeds only when the file exists and all four keys parse; otherwise full setup
      // starts.
      if (this.Load()) {
        if (this.SkipSetup) {
          this.state = State.Done;
          // Nothing is shown yet, so MainGameController gets "BoundsDone" at once.
          this.Message.ShowMessage(null, this.MainGameController.GetComponent<SimpleMessageController.ISimpleMessageNotify>(), "BoundsDone");
        } else {
          // Saved limits exist, so the player may confirm them with Ok or redraw them with Cancel.
          this.state = State.ReturnVisit;
          this.Message.ShowMessage(this.TexturePressA);
        }
      } else {
        this.state = State.InitialSetup;
        this.Message.ShowMessage(this.TexturePleaseStand);
      }
    }
    
    private void Update() {
      // Positions are rounded to the nearest quarter unit so the fence grows in whole tiles.
      Transform camera = this.Camera.GetComponent<Transform>();
      float posx = this.ClampBoundsPosition(camera.localPosition.x);
      float posz = this.ClampBoundsPosition(camera.localPosition.z);
      
      // The smallest gap from the unrounded camera position to any of the four limit lines; with X
      // limits -1..1, Z limits -1..0.8 and the camera at (0.1, 0.5), it is 0.3.
      float distance = Mathf.Min(Mathf.Abs(this.boundsMinX - camera.localPosition.x), Mathf.Abs(this.boundsMaxX - camera.localPosition.x),
      Mathf.Abs(this.boundsMinZ - camera.localPosition.z), Mathf.Abs(this.boundsMaxZ - camera.localPosition.z));
    
      // Updated every frame, so a switch between floor and eye tracking takes effect at once.
      this.CameraOffset.localPosition = this.controlHelper.GetFloorOffset(camera);
      
      if (this.state == State.Done) {
        this.SetBoundsAlpha(distance);
      } else {
        // Presses are ignored while a message is still animating, so one press cannot skip a
        // message.
        if (this.controlHelper.Ok() && !this.Message.Animating) {
          this.SelectSound.Play();
          switch (this.state) {
            case State.InitialSetup:
              this.state = State.SettingFence;
              this.Message.ShowMessage(this.TextureWalkCarefully);
              break;
              
            case State.SettingFence:
              // Saved before leaving SettingFence, so the limits just walked are what Load reads
              // next time.
              this.Save();
              this.state = State.ReturnVisit;
              this.Message.ShowMessage(this.TexturePressA);
              break;
              
            case State.ReturnVisit:
              this.state = State.Done;
              this.Message.ShowMessage(null, MainGameController.GetComponent<SimpleMessageController.ISimpleMessageNotify>(), "BoundsDone");
              break;
          }
        }
        
        if (this.controlHelper.Cancel() && !this.Message.Animating) {
          switch (this.state) {
            case State.SettingFence:
              this.ClearSound.Play();
              // Cancel collapses the rectangle to the current cell, and walking then grows it
              // again.
              this.boundsMinX = posx;
              this.boundsMaxX = posx;
              this.boundsMinZ = posz;
              this.boundsMaxZ = posz;
              break;

            case State.ReturnVisit:
              this.ClearSound.Play();
              this.boundsMinX = posx;
              this.boundsMaxX = posx;
              this.boundsMinZ = posz;
              this.boundsMaxZ = posz;
              this.state = State.SettingFence;
              this.Message.ShowMessage(this.TextureWalkCarefully);
              break;
          }          
        }
        
        if (this.state == State.ReturnVisit) {
          this.SetBoundsAlpha(distance);
        }
        
        if (this.state == State.InitialSetup) {
          // Before the fence starts, the rectangle follows the player as a single point.
          this.boundsMinX = posx;
          this.boundsMaxX = posx;
          this.boundsMinZ = posz;
          this.boundsMaxZ = posz;
        }
        
        if (this.state == State.SettingFence) {
          // Each limit only widens, so the rectangle becomes the bounding box of every cell
          // visited.
          this.boundsMinX = Mathf.Min(this.boundsMinX, posx);
          this.boundsMaxX = Mathf.Max(this.boundsMaxX, posx);
          this.boundsMinZ = Mathf.Min(this.boundsMinZ, posz);
          this.boundsMaxZ = Mathf.Max(this.boundsMaxZ, posz);
          this.DrawBounds();
        }

        if (this.state == State.SettingFence) {
          // Distance zero gives 1.3 before clamping, so the fence shows at BoundsMaxAlpha while it
          // is being drawn.
          this.SetBoundsAlpha(0);
        }
      }
    }
  
    /// <summary>
    /// Sizes and places BoundsBox to cover the rectangle and updates hasBounds, which
    /// SetBoundsAlpha depends on.
    /// </summary>
    private void DrawBounds()
    {
      float dx = this.boundsMaxX - this.boundsMinX;
      float dz = this.boundsMaxZ - this.boundsMinZ;
      
      // Rectangles 0.6 units or less on either side count as no fence and stay hidden.
      this.hasBounds = dx > 0.6 && dz > 0.6;
      if (!this.hasBounds) {
        this.ShowBounds(false);
      } else {
        this.ShowBounds(true);
        
        Transform boundsboxTransform = this.BoundsBox.GetComponent<Transform>();
        float x = (this.boundsMaxX + this.boundsMinX) / 2.0f;
        float z = (this.boundsMaxZ + this.boundsMinZ) / 2.0f;
        // Only X and Z are changed; the box keeps its own height and vertical position.
        boundsboxTransform.localScale = new Vector3(dx, boundsboxTransform.localScale.y, dz);
        boundsboxTransform.localPosition = new Vector3(x, boundsboxTransform.localPosition.y, z);
                
        // Four tiles per unit, rounded up: a 1.1-unit side gives ceil(4.4) = 5 tiles.
        float xtiles = Mathf.Ceil(dx * 4);
        float ztiles = Mathf.Ceil(dz * 4);
        // Faces across X span the Z length, faces across Z span the X length, and the top or
        // bottom uses both.
        this.BoundsX.mainTextureScale = new Vector2(ztiles, this.BoundsX.mainTextureScale.y);
        this.BoundsY.mainTextureScale = new Vector2(xtiles, ztiles);
        this.BoundsZ.mainTextureScale = new Vector2(xtiles, this.BoundsZ.mainTextureScale.y);
      }
    }

    private void ShowBounds(bool show) {
      // The null check makes the first call apply even though a null bool? never equals show.
      if (this.boundsVisible != show || this.boundsVisible == null) {
        this.BoundsBox.SetActive(show);
        this.boundsVisible = show;
      }
    }

    private void SetPositionsAndClear(GameObject bounds, List<Vector3> positions) {
      // Fewer than four points are treated as none, so the line is emptied.
      if (positions.Count < 4) {
        positions.Clear();
      }
      LineRenderer lineRenderer = bounds.GetComponent<LineRenderer>();
      lineRenderer.SetVertexCount(positions.Count);
      lineRenderer.SetPositions(positions.ToArray());
      // The list is cleared in every case, so the caller can reuse it.
      positions.Clear();
    }
    
    private void SetBoundsAlpha(float distance) {
      if (!this.hasBounds) {
        return;
      }
      
      // Holding the boundary button forces full strength, as if standing on an edge.
      if (this.controlHelper.ShowBoundary()) {
        distance = 0.0f;
      }
        
      // Alpha falls by 4 per unit of distance: at 0.2 units it is 1.3 - 0.8 = 0.5, then clamped to
      // the min and max.
      float alpha = Mathf.Clamp(1.3f - distance * 4, this.BoundsMinAlpha, this.BoundsMaxAlpha);
      
      if (alpha <= 0) {
        this.ShowBounds(false);
      } else {
        this.ShowBounds(true);
                
      // Colour alpha is a quarter of the computed value, so full strength draws at 0.25.
      Color color = new Color(1, 1, 1, alpha / 4);
      this.BoundsX.color = color;
      this.BoundsY.color = color;
      this.BoundsZ.color = color;
      }
    }
    
    private float ClampBoundsPosition(float value) {
      // Rounds to the nearest 0.25: 0.37 gives round(1.48) = 1, so 0.25.
      return Mathf.Round(value * 4.0f) / 4.0f;
    }
    
    private string GetFilePath(string filename) {
      // Slashes are turned to backslashes and the file is placed one folder above
      // persistentDataPath.
      return Path.Combine(Application.persistentDataPath.Replace('/', '\\'), "..\\" + filename);
    }
    
    private void Save() {
      var settings = new Dictionary<string,string>();
      // Values are written with the default float ToString and read back by Load with float.Parse.
      settings.Add("MinX", this.boundsMinX.ToString());
      settings.Add("MaxX", this.boundsMaxX.ToString());
      settings.Add("MinZ", this.boundsMinZ.ToString());
      settings.Add("MaxZ", this.boundsMaxZ.ToString());

      IniHelper.SaveIni(this.GetFilePath("bounds.ini"), settings);
    }
    
    private bool Load() {
      try {
        var settings = IniHelper.LoadIni(this.GetFilePath("bounds.ini"));
        this.boundsMinX = float.Parse(settings["MinX"]);
        this.boundsMaxX = float.Parse(settings["MaxX"]);
        this.boundsMinZ = float.Parse(settings["MinZ"]);
        this.boundsMaxZ = float.Parse(settings["MaxZ"]);
        // Redraws the box at once so hasBounds is correct before the first SetBoundsAlpha call.
        this.DrawBounds();
        return true;
      } catch (Exception e){
        Debug.Log(e);
        return false;
      }
    }
}
