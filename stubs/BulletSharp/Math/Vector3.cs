// Stand-in for BulletSharp.Math.Vector3 (Bullet physics, native underneath): a plain 3-component
// vector for the physics stand-in in stubs/BulletSharp.
using System;

namespace BulletSharp.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static readonly Vector3 Zero = new Vector3(0f, 0f, 0f);
        public static readonly Vector3 UnitX = new Vector3(1f, 0f, 0f);
        public static readonly Vector3 UnitY = new Vector3(0f, 1f, 0f);

        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return X;
                    case 1: return Y;
                    case 2: return Z;
                }
                throw new ArgumentOutOfRangeException("index");
            }
        }

        public float Length
        {
            get { return (float)System.Math.Sqrt(LengthSquared); }
        }

        public float LengthSquared
        {
            get { return X * X + Y * Y + Z * Z; }
        }

        public void Normalize()
        {
            float length = Length;
            if (length > 1e-12f)
            {
                float inverse = 1f / length;
                X *= inverse;
                Y *= inverse;
                Z *= inverse;
            }
        }

        /// <summary>
        /// Makes each component its absolute value.
        /// </summary>
        public void Abs()
        {
            X = System.Math.Abs(X);
            Y = System.Math.Abs(Y);
            Z = System.Math.Abs(Z);
        }

        public static float Dot(Vector3 left, Vector3 right)
        {
            return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
        }

        public static void Dot(ref Vector3 left, ref Vector3 right, out float result)
        {
            result = Dot(left, right);
        }

        public static Vector3 Cross(Vector3 left, Vector3 right)
        {
            return new Vector3(left.Y * right.Z - left.Z * right.Y, left.Z * right.X - left.X * right.Z, left.X * right.Y - left.Y * right.X);
        }

        public static void Cross(ref Vector3 left, ref Vector3 right, out Vector3 result)
        {
            result = Cross(left, right);
        }

        /// <summary>
        /// The point moved by the transform: its rotation, then its origin.
        /// </summary>
        public static Vector3 TransformCoordinate(Vector3 coordinate, Matrix transform)
        {
            // The point is treated as a column and multiplied by the matrix rows, then M14, M24
            // and M34 are added, with no divide by w. BulletSharp's TransformCoordinate multiplies
            // the point as a row vector by the matrix, adds M41, M42 and M43, and divides by the
            // resulting w.
            return new Vector3(
                transform.M11 * coordinate.X + transform.M12 * coordinate.Y + transform.M13 * coordinate.Z + transform.M14,
                transform.M21 * coordinate.X + transform.M22 * coordinate.Y + transform.M23 * coordinate.Z + transform.M24,
                transform.M31 * coordinate.X + transform.M32 * coordinate.Y + transform.M33 * coordinate.Z + transform.M34);
        }

        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3 operator -(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        public static Vector3 operator -(Vector3 value)
        {
            return new Vector3(-value.X, -value.Y, -value.Z);
        }

        public static Vector3 operator *(Vector3 value, float scale)
        {
            return new Vector3(value.X * scale, value.Y * scale, value.Z * scale);
        }

        /// <summary>
        /// Component by component.
        /// </summary>
        public static Vector3 operator *(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X * right.X, left.Y * right.Y, left.Z * right.Z);
        }

        public static Vector3 operator *(float scale, Vector3 value)
        {
            return value * scale;
        }

        public static Vector3 operator /(Vector3 value, float scale)
        {
            return new Vector3(value.X / scale, value.Y / scale, value.Z / scale);
        }

        public static bool operator ==(Vector3 left, Vector3 right)
        {
            return left.X == right.X && left.Y == right.Y && left.Z == right.Z;
        }

        public static bool operator !=(Vector3 left, Vector3 right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3 && this == (Vector3)obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", X, Y, Z);
        }
    }
}
