// Stand-in for Unity's math types (Vector3, Vector2, Quaternion, Color, Mathf, Bounds): only the
// members that src/, the example host and the tests call.
using System;

namespace UnityEngine {
  public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
  }

  public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }
  }

  public struct Quaternion {
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    // Unity turns about z, then x, then y; positive y turns forward towards right.
    public static Quaternion Euler(Vector3 degrees) {
      return Axis(0, 1, 0, degrees.y) * Axis(1, 0, 0, degrees.x) * Axis(0, 0, 1, degrees.z);
    }

    public static Quaternion LookRotation(Vector3 forward) {
      double yaw = Math.Atan2(forward.x, forward.z);
      double pitch = -Math.Atan2(forward.y, Math.Sqrt(forward.x * forward.x + forward.z * forward.z));
      return Euler(new Vector3((float)(pitch * 180 / Math.PI), (float)(yaw * 180 / Math.PI), 0));
    }

    public static Quaternion Inverse(Quaternion q) {
      return new Quaternion(-q.x, -q.y, -q.z, q.w);
    }

    private static Quaternion Axis(float ax, float ay, float az, float degrees) {
      double half = degrees * Math.PI / 360;
      float s = (float)Math.Sin(half);
      return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(half));
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      // v + 2w(u x v) + 2u x (u x v), with u the vector part.
      Vector3 u = new Vector3(q.x, q.y, q.z);
      Vector3 t = Cross(u, v) * 2;
      return v + t * q.w + Cross(u, t);
    }

    private static Vector3 Cross(Vector3 a, Vector3 b) {
      return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
  }

  public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }
  }

  public static class Mathf {
    /// <summary>
    /// With no values this stub throws IndexOutOfRangeException at values[0], unlike Unity, whose
    /// Mathf.Min returns 0 for an empty array.
    /// </summary>
    public static float Min(params float[] values) {
      float min = values[0];
      foreach (float value in values) {
        min = Math.Min(min, value);
      }
      return min;
    }

    /// <summary>
    /// Math.Max returns NaN when either value is NaN, unlike Unity's Mathf.Max, which compares a
    /// &gt; b and so returns b when a is NaN.
    /// </summary>
    public static float Max(float a, float b) { return Math.Max(a, b); }
    public static float Abs(float value) { return Math.Abs(value); }
    public static float Round(float value) { return (float)Math.Round(value); }
    public static float Ceil(float value) { return (float)Math.Ceiling(value); }

    // The minimum is tested first, so a minimum above the maximum wins, where Math.Clamp throws.
    public static float Clamp(float value, float min, float max) {
      return value < min ? min : value > max ? max : value;
    }

    // Goes from 0 up to length and back down as t grows.
    public static float PingPong(float t, float length) {
      float repeat = t - (float)Math.Floor(t / (length * 2)) * length * 2;
      return length - Math.Abs(repeat - length);
    }
  }

  public struct Bounds {
    public Vector3 center, size;

    public Bounds(Vector3 center, Vector3 size) {
      this.center = center;
      this.size = size;
    }

    public bool Intersects(Bounds other) {
      return Math.Abs(this.center.x - other.center.x) * 2 <= this.size.x + other.size.x
        && Math.Abs(this.center.y - other.center.y) * 2 <= this.size.y + other.size.y
        && Math.Abs(this.center.z - other.center.z) * 2 <= this.size.z + other.size.z;
    }
  }
}
