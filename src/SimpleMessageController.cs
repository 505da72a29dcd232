/*
 * Shows, swaps and hides a message on a mesh by fading its material's alpha by FadeSpeed each
 * frame. ShowMessage fades a material in from hidden, or fades the current one out; Update then
 * swaps in the queued material, or hides the mesh if none. FlashMessage shows a material at full
 * opacity, holds it while fade counts up, then fades it out. A listener and state string given to
 * ShowMessage are notified once, when the mesh becomes fully shown or hidden.
 */
using UnityEngine;

public class SimpleMessageController : MonoBehaviour
{
  private enum State {
    Hidden, Hiding, Showing, Shown, Waiting
  }

  public interface ISimpleMessageNotify
  {
    void OnMessageUpdated(string state);
  }

  public MeshRenderer MessageMesh;
  public float FadeSpeed = 0.02f;

  private ISimpleMessageNotify notifyGameObject;
  private string notifyState;
  private Material nextTexture;

  private float fade;
  private State state;
  private bool initialised;

  public bool Animating
  {
    get
    {
      return (state == State.Hiding || state == State.Showing);
    }
  }

  void Start ()
  {
    Init ();
  }

  /// <summary>
  /// The state blocks run in sequence, so a state set by one block is handled by the next in the
  /// same frame.
  /// </summary>
  void Update () {
    if (state == State.Waiting)
    {
      MessageMesh.material.color = new Color (1, 1, 1, 1);
      fade = Mathf.Clamp (fade+FadeSpeed, 0, 1);
      // With FadeSpeed 0.02 the hold lasts about 50 frames.
      if (fade == 1)
        state = State.Hiding;
    }

    if (state == State.Hiding) {
      fade = Mathf.Clamp (fade-FadeSpeed, 0, 1);
      MessageMesh.material.color = new Color (1, 1, 1, fade);
      if (fade == 0) {
        if (nextTexture != null)
        {
          // The new material starts at fade 0, so it fades in from transparent.
          MessageMesh.material = nextTexture;
          state = State.Showing;
        }else{
          MessageMesh.enabled = false;
          state = State.Hidden;
          Notify();
        }
      }
    }

    if (state == State.Showing) {
      fade = Mathf.Clamp (fade+FadeSpeed, 0, 1);
      MessageMesh.material.color = new Color (1, 1, 1, fade);
      if (fade == 1)
      {
        state = State.Shown;
        Notify();
      }
    }
  }

  void Init ()
  {
    if (!initialised) {
      initialised = true;
      MessageMesh.enabled = false;
    }
  }

  void Notify()
  {
    if (notifyGameObject != null)
    {
      notifyGameObject.OnMessageUpdated(notifyState);
    }
    // Cleared even without a listener, so each notification fires at most once.
    notifyGameObject = null;
    notifyState = null;
  }

  public void ShowMessage (Material texture) {
    ShowMessage (texture: texture, notifyGameObject: null, notifyState: null);
  }

  public void ShowMessage (Material texture, ISimpleMessageNotify notifyGameObject, string notifyState) {
    Init ();

    this.notifyGameObject = notifyGameObject;
    this.notifyState = notifyState;
    nextTexture = texture;
    // From any non-hidden state, including Shown, the current message fades out first; a null
    // texture just hides it, and with nothing shown notifies at once.
    if (state == State.Hidden)
    {
      if (texture != null)
      {
        MessageMesh.material = texture;
        MessageMesh.material.color = new Color (1, 1, 1, 0);
        MessageMesh.enabled = true;
        state = State.Showing;
      }else{
        Notify();
      }
    }else{
      // A flash holding at full opacity fades out from there, not from its hold timer.
      if (state == State.Waiting)
        fade = 1;
      state = State.Hiding;
    }
  }

  public void FlashMessage (Material texture)
  {
    // Forcing Hidden takes the direct show path and drops any pending listener unnotified.
    state = State.Hidden;
    ShowMessage (texture: texture, notifyGameObject: null, notifyState: null);
    nextTexture = null;
    state = State.Waiting;
    // Waiting shows full opacity at once, so fade counts the hold, not alpha.
    fade = 0;
  }
}
