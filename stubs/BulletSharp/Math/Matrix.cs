// Stand-in for BulletSharp.Math.Matrix (Bullet physics, native underneath): a 4x4 transform in the
// column-vector form of Bullet's btTransform: the upper 3x3 is the basis, whose columns are the
// body's axes in world space, and M14, M24, M34 are the origin. this[row, column] reads the same
// layout, so this[0..2, axis] is the world direction of a local axis, and A * B applies B first.
using System;

namespace BulletSharp.Math
{
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static readonly Matrix Identity = new Matrix { M11 = 1f, M22 = 1f, M33 = 1f, M44 = 1f };

        public float this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return M11;
                    case 1: return M12;
                    case 2: return M13;
                    case 3: return M14;
                    case 4: return M21;
                    case 5: return M22;
                    case 6: return M23;
                    case 7: return M24;
                    case 8: return M31;
                    case 9: return M32;
                    case 10: return M33;
                    case 11: return M34;
                    case 12: return M41;
                    case 13: return M42;
                    case 14: return M43;
                    case 15: return M44;
                }
                throw new ArgumentOutOfRangeException();
            }
        }

        public Vector3 Origin
        {
            // The origin is kept in M14, M24 and M34 here. BulletSharp's own Matrix keeps the
            // translation in M41, M42 and M43, which is the row-vector layout.
            get { return new Vector3(M14, M24, M34); }
            set
            {
                M14 = value.X;
                M24 = value.Y;
                M34 = value.Z;
            }
        }

        /// <summary>
        /// The rotation part alone, without the origin.
        /// </summary>
        public Matrix Basis
        {
            get
            {
                Matrix basis = this;
                basis.M14 = 0f;
                basis.M24 = 0f;
                basis.M34 = 0f;
                basis.M41 = 0f;
                basis.M42 = 0f;
                basis.M43 = 0f;
                basis.M44 = 1f;
                return basis;
            }
        }

        public Quaternion Orientation
        {
            get { return GetOrientation(); }
        }

        public Quaternion GetOrientation()
        {
            float trace = M11 + M22 + M33;
            Quaternion q;
            if (trace > 0f)
            {
                float s = (float)System.Math.Sqrt(trace + 1f) * 2f;
                q = new Quaternion((M32 - M23) / s, (M13 - M31) / s, (M21 - M12) / s, 0.25f * s);
            }
            else if (M11 > M22 && M11 > M33)
            {
                float s = (float)System.Math.Sqrt(1f + M11 - M22 - M33) * 2f;
                q = new Quaternion(0.25f * s, (M12 + M21) / s, (M13 + M31) / s, (M32 - M23) / s);
            }
            else if (M22 > M33)
            {
                float s = (float)System.Math.Sqrt(1f + M22 - M11 - M33) * 2f;
                q = new Quaternion((M12 + M21) / s, 0.25f * s, (M23 + M32) / s, (M13 - M31) / s);
            }
            else
            {
                float s = (float)System.Math.Sqrt(1f + M33 - M11 - M22) * 2f;
                q = new Quaternion((M13 + M31) / s, (M23 + M32) / s, 0.25f * s, (M21 - M12) / s);
            }
            return q;
        }

        public static Matrix Transpose(Matrix value)
        {
            return new Matrix
            {
                M11 = value.M11, M12 = value.M21, M13 = value.M31, M14 = value.M41,
                M21 = value.M12, M22 = value.M22, M23 = value.M32, M24 = value.M42,
                M31 = value.M13, M32 = value.M23, M33 = value.M33, M34 = value.M43,
                M41 = value.M14, M42 = value.M24, M43 = value.M34, M44 = value.M44
            };
        }

        /// <summary>
        /// Rotation by angle radians about axis, laid out as BulletSharp lays it out, for row vectors
        /// (v * M): in this column form it is the transpose, a turn by -angle. The game's wheel code
        /// (steering) builds on that layout.
        /// </summary>
        public static Matrix RotationAxis(Vector3 axis, float angle)
        {
            axis.Normalize();
            float half = angle * 0.5f;
            float sin = (float)System.Math.Sin(half);
            Quaternion rotation = new Quaternion(axis.X * sin, axis.Y * sin, axis.Z * sin, (float)System.Math.Cos(half));
            Matrix result;
            RotationQuaternion(ref rotation, out result);
            return Transpose(result);
        }

        public static void RotationQuaternion(ref Quaternion rotation, out Matrix result)
        {
            float x = rotation.X, y = rotation.Y, z = rotation.Z, w = rotation.W;
            float lengthSquared = x * x + y * y + z * z + w * w;
            // The scale divides by the squared length, so a quaternion that is not unit length
            // still gives a pure rotation, and a zero quaternion gives the identity. BulletSharp's
            // RotationQuaternion assumes a unit quaternion. It also lays the result out for row
            // vectors, as the transpose of this one, so its M12 is 2(xy + zw).
            float s = lengthSquared > 0f ? 2f / lengthSquared : 0f;
            result = Identity;
            result.M11 = 1f - s * (y * y + z * z);
            result.M12 = s * (x * y - z * w);
            result.M13 = s * (x * z + y * w);
            result.M21 = s * (x * y + z * w);
            result.M22 = 1f - s * (x * x + z * z);
            result.M23 = s * (y * z - x * w);
            result.M31 = s * (x * z - y * w);
            result.M32 = s * (y * z + x * w);
            result.M33 = 1f - s * (x * x + y * y);
        }

        /// <summary>
        /// Scale, then rotation, then translation.
        /// </summary>
        public static void AffineTransformation(float scaling, ref Quaternion rotation, ref Vector3 translation, out Matrix result)
        {
            // The result uses this stub's column layout, with the origin in M14, M24 and M34.
            // BulletSharp returns the row-vector layout instead: the scaled rotation is transposed
            // and the translation goes in M41, M42 and M43.
            RotationQuaternion(ref rotation, out result);
            result.M11 *= scaling; result.M12 *= scaling; result.M13 *= scaling;
            result.M21 *= scaling; result.M22 *= scaling; result.M23 *= scaling;
            result.M31 *= scaling; result.M32 *= scaling; result.M33 *= scaling;
            result.Origin = translation;
        }

        public static Matrix operator *(Matrix left, Matrix right)
        {
            Matrix result = new Matrix();
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    float sum = 0f;
                    for (int k = 0; k < 4; k++)
                    {
                        sum += left[row, k] * right[k, column];
                    }
                    result.Set(row, column, sum);
                }
            }
            return result;
        }

        void Set(int row, int column, float value)
        {
            switch (row * 4 + column)
            {
                case 0: M11 = value; break;
                case 1: M12 = value; break;
                case 2: M13 = value; break;
                case 3: M14 = value; break;
                case 4: M21 = value; break;
                case 5: M22 = value; break;
                case 6: M23 = value; break;
                case 7: M24 = value; break;
                case 8: M31 = value; break;
                case 9: M32 = value; break;
                case 10: M33 = value; break;
                case 11: M34 = value; break;
                case 12: M41 = value; break;
                case 13: M42 = value; break;
                case 14: M43 = value; break;
                case 15: M44 = value; break;
            }
        }
    }
}
