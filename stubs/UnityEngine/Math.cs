// Plain stand-in for Unity 4's math types (Vector2/3, Quaternion, Mathf, Color, Rect, Ray, Random).
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 up { get { return new Vector2(0f, 1f); } }

		public float sqrMagnitude { get { return x * x + y * y; } }

		public static float Angle(Vector2 from, Vector2 to) { return Vector3.Angle(from, to); }

		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public struct Vector3 {
		public const float kEpsilon = 1E-05f;
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized {
			get {
				float m = magnitude;
				return m > kEpsilon ? this / m : zero;
			}
		}

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float SqrMagnitude(Vector3 a) { return a.sqrMagnitude; }
		public static float Angle(Vector3 from, Vector3 to) { return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg; }
		public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal) { return -2f * Dot(inNormal, inDirection) * inNormal + inDirection; }

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 to = target - current;
			float dist = to.magnitude;
			if (dist <= maxDistanceDelta || dist == 0f) return target;
			return current + to / dist * maxDistanceDelta;
		}

		// Direction turns along the great circle, length goes linearly (Unity's Vector3.Slerp).
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp01(t);
			float la = a.magnitude, lb = b.magnitude;
			if (la < kEpsilon || lb < kEpsilon) return Lerp(a, b, t);
			Vector3 na = a / la, nb = b / lb;
			float dot = Mathf.Clamp(Dot(na, nb), -1f, 1f);
			if (dot > 0.9999f) return Lerp(a, b, t);
			Vector3 perp = nb - na * dot;
			if (perp.sqrMagnitude < 1E-10f) {
				perp = Cross(na, Math.Abs(na.x) < 0.9f ? right : up);
			}
			perp = perp.normalized;
			double theta = Math.Acos(dot) * t;
			Vector3 dir = na * (float)Math.Cos(theta) + perp * (float)Math.Sin(theta);
			return dir * (la + (lb - la) * t);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 a, Vector3 b) { return SqrMagnitude(a - b) < kEpsilon * kEpsilon; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

		public override bool Equals(object o) { return o is Vector3 && x.Equals(((Vector3)o).x) && y.Equals(((Vector3)o).y) && z.Equals(((Vector3)o).z); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	// Left-handed like Unity; Euler angles are degrees applied Z, then X, then Y.
	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }
		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			Vector3 n = axis.normalized;
			if (n.sqrMagnitude == 0f) return identity;
			double half = angle * Math.PI / 360.0, s = Math.Sin(half);
			return new Quaternion((float)(n.x * s), (float)(n.y * s), (float)(n.z * s), (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z) {
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public Vector3 eulerAngles {
			get {
				// Rows of the rotation matrix R = Ry * Rx * Rz that the angles come from.
				double qx = x, qy = y, qz = z, qw = w;
				double r02 = 2.0 * (qx * qz + qw * qy), r12 = 2.0 * (qy * qz - qw * qx), r22 = 1.0 - 2.0 * (qx * qx + qy * qy);
				double r10 = 2.0 * (qx * qy + qw * qz), r11 = 1.0 - 2.0 * (qx * qx + qz * qz);
				double r00 = 1.0 - 2.0 * (qy * qy + qz * qz), r20 = 2.0 * (qx * qz - qw * qy);
				double cx = Math.Sqrt(r10 * r10 + r11 * r11);
				double ax = Math.Atan2(-r12, cx), ay, az;
				if (cx > 3E-04) {
					ay = Math.Atan2(r02, r22);
					az = Math.Atan2(r10, r11);
				} else {
					ay = Math.Atan2(-r20, r00);
					az = 0.0;
				}
				const double toDeg = 180.0 / Math.PI;
				return new Vector3(Positive(ax * toDeg), Positive(ay * toDeg), Positive(az * toDeg));
			}
		}

		static float Positive(double a) {
			const double flip = -0.0001 * 180.0 / Math.PI;
			if (a < flip) a += 360.0;
			else if (a > 360.0 + flip) a -= 360.0;
			return (float)a;
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			Vector3 f = forward.normalized;
			// A zero forward gives the identity rotation silently here, while Unity also logs that
			// the look rotation viewing vector is zero.
			if (f.sqrMagnitude == 0f) return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1E-10f) {
				// Up is parallel to forward: the shortest turn from Vector3.forward onto f.
				return FromToRotation(Vector3.forward, f);
			}
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			double m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z, m02 = f.x, m12 = f.y, m22 = f.z;
			double trace = m00 + m11 + m22, s;
			Quaternion q;
			if (trace > 0.0) {
				s = Math.Sqrt(trace + 1.0) * 2.0;
				q = new Quaternion((float)((m21 - m12) / s), (float)((m02 - m20) / s), (float)((m10 - m01) / s), (float)(0.25 * s));
			} else if (m00 > m11 && m00 > m22) {
				s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				q = new Quaternion((float)(0.25 * s), (float)((m01 + m10) / s), (float)((m02 + m20) / s), (float)((m21 - m12) / s));
			} else if (m11 > m22) {
				s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				q = new Quaternion((float)((m01 + m10) / s), (float)(0.25 * s), (float)((m12 + m21) / s), (float)((m02 - m20) / s));
			} else {
				s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				q = new Quaternion((float)((m02 + m20) / s), (float)((m12 + m21) / s), (float)(0.25 * s), (float)((m10 - m01) / s));
			}
			return q;
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
			Vector3 a = fromDirection.normalized, b = toDirection.normalized;
			double dot = Vector3.Dot(a, b);
			if (dot < -0.999999) {
				// Opposite directions: half a turn about any axis square to a.
				return AngleAxis(180f, Vector3.Cross(a, Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up));
			}
			Vector3 c = Vector3.Cross(a, b);
			return Normalize(c.x, c.y, c.z, 1.0 + dot);
		}

		public static float Angle(Quaternion a, Quaternion b) {
			float dot = Dot(a, b);
			if (Math.Abs(dot) > 0.999999f) return 0f;
			return (float)Math.Acos(Math.Min(Math.Abs(dot), 1f)) * 2f * Mathf.Rad2Deg;
		}

		// Normalized lerp along the shorter way, t clamped to 0..1.
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			t = Mathf.Clamp01(t);
			float sign = Dot(a, b) < 0f ? -1f : 1f;
			return Normalize(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) { return SlerpUnclamped(a, b, Mathf.Clamp01(t)); }

		static Quaternion SlerpUnclamped(Quaternion a, Quaternion b, float t) {
			double dot = Dot(a, b), sign = 1.0;
			if (dot < 0.0) { dot = -dot; sign = -1.0; }
			double wa, wb;
			if (dot > 0.9995) {
				wa = 1.0 - t;
				wb = t;
			} else {
				double theta = Math.Acos(dot), s = Math.Sin(theta);
				wa = Math.Sin((1.0 - t) * theta) / s;
				wb = Math.Sin(t * theta) / s;
			}
			wb *= sign;
			return Normalize(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
		}

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) {
			float angle = Angle(from, to);
			if (angle == 0f) return to;
			return SlerpUnclamped(from, to, Math.Min(1f, maxDegreesDelta / angle));
		}

		static Quaternion Normalize(double x, double y, double z, double w) {
			double m = Math.Sqrt(x * x + y * y + z * z + w * w);
			if (m < 1E-12) return identity;
			return new Quaternion((float)(x / m), (float)(y / m), (float)(z / m), (float)(w / m));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
			float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
			float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
				(xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
				(xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
		}

		public static bool operator ==(Quaternion a, Quaternion b) { return Dot(a, b) > 0.999999f; }
		public static bool operator !=(Quaternion a, Quaternion b) { return !(a == b); }
	}

	public static class Mathf {
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		// Math.Round rounds halves to even, as Unity does: RoundToInt(0.5f) is 0.
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
		public static float Clamp01(float value) { return value < 0f ? 0f : (value > 1f ? 1f : value); }

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }

		public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }

		public static float PingPong(float t, float length) {
			t = Repeat(t, length * 2f);
			return length - Math.Abs(t - length);
		}

		public static float LerpAngle(float a, float b, float t) {
			float delta = Repeat(b - a, 360f);
			if (delta > 180f) delta -= 360f;
			return a + delta * Clamp01(t);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime) {
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime) {
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float originalTo = target;
			float maxChange = maxSpeed * smoothTime;
			change = Clamp(change, -maxChange, maxChange);
			target = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float output = target + (change + temp) * exp;
			if (originalTo - current > 0f == output > originalTo) {
				// Never overshoot the target.
				output = originalTo;
				currentVelocity = 0f;
			}
			return output;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
		public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color cyan { get { return new Color(0f, 1f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public bool Contains(Vector2 point) { return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height; }
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	// Only a field type in the scripts (CameraAnimate.curve); nothing evaluates it.
	public class AnimationCurve {
	}

	// Unity 4 style: seedable through Random.seed, backed by System.Random.
	public static class Random {
		static System.Random rng = new System.Random();

		/// <summary>
		/// In this stub the seed can only be set, while Unity 4 can also read it, and System.Random
		/// gives a different sequence for the same seed than Unity's own generator does.
		/// </summary>
		public static int seed { set { rng = new System.Random(value); } }

		// 0..1, both ends included.
		public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded; with min > max the result lies in (max, min], and min == max gives min.
		public static int Range(int min, int max) {
			if (min < max) return min + (int)(rng.NextInt64((long)max - min));
			if (min > max) return min - (int)(rng.NextInt64((long)min - max));
			return min;
		}

		public static Vector2 insideUnitCircle {
			get {
				double angle = rng.NextDouble() * 2.0 * Math.PI, radius = Math.Sqrt(rng.NextDouble());
				return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
			}
		}

		public static Vector3 insideUnitSphere {
			get {
				// A uniform direction (z uniform in -1..1) at a radius with the cube-root law.
				double z = rng.NextDouble() * 2.0 - 1.0, angle = rng.NextDouble() * 2.0 * Math.PI;
				double ring = Math.Sqrt(1.0 - z * z), radius = Math.Pow(rng.NextDouble(), 1.0 / 3.0);
				return new Vector3((float)(radius * ring * Math.Cos(angle)), (float)(radius * ring * Math.Sin(angle)), (float)(radius * z));
			}
		}
	}
}
