// Stand-in for the level editor's math types (CSharpFramework.Math).
namespace CSharpFramework.Math
{
    public struct Vector3F
    {
        public float X, Y, Z;
        public static readonly Vector3F Zero = new Vector3F(0, 0, 0);

        public override string ToString()
        {
            return X + ":" + Y + ":" + Z;
        }

        public Vector3F(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3F operator +(Vector3F a, Vector3F b)
        {
            return new Vector3F(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }
    }

    public struct Vector2F
    {
        public float X, Y;
    }

    public struct Matrix3F
    {
        public float M11, M12, M13, M21, M22, M23, M31, M32, M33;

        public void Set(float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33)
        {
            M11 = m11; M12 = m12; M13 = m13;
            M21 = m21; M22 = m22; M23 = m23;
            M31 = m31; M32 = m32; M33 = m33;
        }
    }

    public struct Matrix4F
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public void Set(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24, float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }
    }

    /// <summary>
    /// An axis-aligned box; a new one is empty and invalid until it is given its corners.
    /// </summary>
    public class BoundingBox
    {
        public float X1, Y1, Z1, X2, Y2, Z2;
        public bool Valid;

        public BoundingBox()
        {
        }

        public BoundingBox(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            Set(x1, y1, z1, x2, y2, z2);
        }

        public void Set(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            X1 = x1; Y1 = y1; Z1 = z1;
            X2 = x2; Y2 = y2; Z2 = z2;
            Valid = true;
        }
    }
}
