/*
 * Gathers player input behind one set of methods, trying an Oculus controller through OVRInput
 * first and falling back to named Unity Input axes and buttons. The constructor probes OVRInput
 * once; if that call throws, later calls skip it. It also guesses whether the headset reports
 * height from the floor or from eye level, and returns the vertical offset to use.
 */
using UnityEngine;

public class ControlHelper {
    bool tryOculus;
    bool floorTrackingDetected;
    readonly Vector3 floorTrackingOffset;
    readonly Vector3 eyeTrackingOffset;

    public ControlHelper() {
      // Floor tracking needs no lift; eye-level tracking is raised 1.5 units.
      floorTrackingOffset = new Vector3(0, 0.0f, 0);
      eyeTrackingOffset = new Vector3(0, 1.5f, 0);
      tryOculus = false;
      floorTrackingDetected = false;
      
      try {
        // A throw here leaves tryOculus false, so every method uses Unity Input only.
        OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.Active);
        this.tryOculus = true;
      } catch { }
    }

    /// <summary>
    /// Hysteresis on camera height: above 0.8 means floor tracking, below 0 means eye level, and in
    /// between the last choice is kept.
    /// </summary>
    public Vector3 GetFloorOffset(Transform camera) {
      if (camera.localPosition.y > 0.8f) {
        this.floorTrackingDetected = true;
      }
      if (camera.localPosition.y < 0f) {
        this.floorTrackingDetected = false;
      }
      return this.floorTrackingDetected ? this.floorTrackingOffset : this.eyeTrackingOffset;
    }
    
    public float GetForward() {
      if (this.tryOculus) {
        float value = OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.Active).y;
        // A centred stick yields zero, which falls back to the Unity axis.
        if (value != 0) {
          // Negated, so pushing the stick forward gives a negative value.
          return -value;
        }
      }
        
      return Input.GetAxis("Forward");
    }
    
    public float GetStrafe() {
      if (this.tryOculus) {
        float value = OVRInput.Get(OVRInput.Axis2D.PrimaryThumbstick, OVRInput.Controller.Active).x;
        if (value != 0) {
          return value;
        }
      }
        
      return Input.GetAxis("Strafe");
    }
    
    public float GetTurn() {
      if (this.tryOculus) {
        float value = OVRInput.Get(OVRInput.Axis2D.SecondaryThumbstick, OVRInput.Controller.Active).x;
        if (value != 0) {
          return value;
        }
      }
        
      return Input.GetAxis("Turning");
    }
    
    public bool ChangeMode() {
      if (this.tryOculus) {
        // GetUp fires once, on release, not on every frame the button is held.
        if (OVRInput.GetUp(OVRInput.Button.SecondaryShoulder, OVRInput.Controller.Active)) {
          return true;
        }
      }
      return Input.GetButtonUp("ChangeMode");
    }

    public bool Ok() {
      if (this.tryOculus) {
        if (OVRInput.GetUp(OVRInput.Button.One, OVRInput.Controller.Active)) {
          return true;
        }
      }
      return Input.GetButtonUp("Ok");
    }
    
    public bool Cancel() {
      if (this.tryOculus) {
        if (OVRInput.GetUp(OVRInput.Button.Two, OVRInput.Controller.Active)) {
          return true;
        }
      }
      return Input.GetButtonUp("Cancel");
    }
    
    public bool ShowBoundary() {
      if (this.tryOculus) {
        // The Oculus shoulder counts while held, but the Unity button only on its release frame.
        if (OVRInput.Get(OVRInput.Button.PrimaryShoulder, OVRInput.Controller.Active)) {
          return true;
        }
      }
      return Input.GetButtonUp("ShowBoundary");
    }
}
