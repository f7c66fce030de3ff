/*
 * Mutable value-type 3D vector with double components, component-wise operators and a magnitude.
 * setZero and setFormerly shift the vector in place by another vector and reverse that shift,
 * while setZeroEd returns a shifted copy. normalize rescales in place.
 */
using System;

namespace FlightRoute
{
    public struct Vector3
    {
        public double x;
        public double y;
        public double z;

        public Vector3(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            // Exact double comparison: vectors that differ only by rounding compare unequal.
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        /// <summary>
        /// Adds d to every component, so (1,2,3)+1 gives (2,3,4), not a step along the vector.
        /// </summary>
        public static Vector3 operator +(Vector3 a, double d)
        {
            return new Vector3(a.x + d, a.y + d, a.z + d);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, double d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public void setZero(Vector3 o)
        {
            x -= o.x;
            y -= o.y;
            z -= o.z;
        }

        public Vector3 setZeroEd(Vector3 o)
        {
            return this - o;
        }

        public void setFormerly(Vector3 o)
        {
            x += o.x;
            y += o.y;
            z += o.z;
        }

        public double getMag()
        {
            return Math.Sqrt(x * x + y * y + z * z);
        }

        // 缩放到长度len,负数为反方向
        public void normalize(double len)
        {
            // For example, (3,0,4) has magnitude 5, so normalize(10) gives (6,0,8); a zero vector
            // is left unchanged rather than dividing by zero.
            double mag = getMag();
            if (mag == 0) return;
            x = x / mag * len;
            y = y / mag * len;
            z = z / mag * len;
        }
    }
}
