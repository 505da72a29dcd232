// Stand-in for Unity's scene objects and components (GameObject, Component, MonoBehaviour,
// Transform, Material, renderers, AudioSource, ReflectionProbe, Collider): only the members that
// src/, the example host and the tests call. Nothing is drawn or heard: sounds and probe renders
// print the GameObject's name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
  public class GameObject {
    public string name;
    public readonly Transform transform;
    private readonly List<Component> components = new List<Component>();

    public GameObject(string name) {
      this.name = name;
      this.transform = this.AddComponent<Transform>();
    }

    public bool activeSelf { get; private set; } = true;

    public void SetActive(bool value) {
      this.activeSelf = value;
    }

    public T AddComponent<T>() where T : Component, new() {
      T component = new T();
      component.gameObject = this;
      this.components.Add(component);
      return component;
    }

    // T may be an interface that a component implements, as Unity allows.
    public T GetComponent<T>() {
      foreach (Component component in this.components) {
        if (component is T found) {
          return found;
        }
      }
      return default(T);
    }
  }

  public class Component {
    public GameObject gameObject;

    public Transform transform { get { return this.gameObject.transform; } }
  }

  public class MonoBehaviour : Component {
    private bool started;

    /// <summary>
    /// Host side: runs one frame in Unity's order, Start once before a behaviour's first frame,
    /// then FixedUpdate, then Update, skipping behaviours whose GameObject is inactive.
    /// </summary>
    public static void RunFrame(params MonoBehaviour[] behaviours) {
      Input.NextFrame();
      OVRInput.Update();
      foreach (string name in new[] { "Start", "FixedUpdate", "Update" }) {
        foreach (MonoBehaviour behaviour in behaviours) {
          if (behaviour.gameObject.activeSelf && (name != "Start" || !behaviour.started)) {
            behaviour.started = true;
            // Unity finds these methods by name, private ones included.
            MethodInfo method = behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
          }
        }
      }
    }
  }

  public class Transform : Component {
    // Host side: set before the child is placed, so its local and world values agree.
    public Transform parent;
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Vector3 localEulerAngles;

    // Scale is left out: no parent in the scene is scaled.
    public Vector3 position {
      get { return this.parent == null ? this.localPosition : this.parent.position + this.parent.rotation * this.localPosition; }
      set { this.localPosition = this.parent == null ? value : Quaternion.Inverse(this.parent.rotation) * (value - this.parent.position); }
    }

    public Quaternion rotation {
      get { return this.parent == null ? Quaternion.Euler(this.localEulerAngles) : this.parent.rotation * Quaternion.Euler(this.localEulerAngles); }
    }

    // Angles add up through the parents, which holds for turns about one axis, as the rig's yaw.
    public Vector3 eulerAngles {
      get { return this.parent == null ? this.localEulerAngles : this.parent.eulerAngles + this.localEulerAngles; }
      set { this.localEulerAngles = this.parent == null ? value : value - this.parent.eulerAngles; }
    }

    public Vector3 forward { get { return this.rotation * Vector3.forward; } }
    public Vector3 right { get { return this.rotation * Vector3.right; } }

    // Turns in local space; about one axis that is adding the angles.
    public void Rotate(Vector3 eulers) {
      this.localEulerAngles += eulers;
    }
  }

  public class Material {
    public string name;
    public Color color = new Color(1, 1, 1, 1);
    public Vector2 mainTextureScale = new Vector2(1, 1);

    public Material(string name) {
      this.name = name;
    }
  }

  public class Renderer : Component {
    public Material material;
    public bool enabled = true;
  }

  public class MeshRenderer : Renderer {
  }

  // Draws nothing: there is no renderer behind the stand-in.
  public class LineRenderer : Renderer {
    public void SetVertexCount(int count) {
    }

    public void SetPositions(Vector3[] positions) {
    }
  }

  public class AudioSource : Component {
    public void Play() {
      Console.WriteLine("sound: " + this.gameObject.name);
    }
  }

  public class ReflectionProbe : Component {
    public void RenderProbe() {
      Console.WriteLine("probe: " + this.gameObject.name);
    }
  }

  // A box of the given size around its transform's world position.
  public class Collider : Component {
    public Vector3 size;

    public Bounds bounds { get { return new Bounds(this.transform.position, this.size); } }
  }
}
