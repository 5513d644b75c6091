/*
 * Builds 4x4 matrices that rotate about a single axis by an angle given in degrees.
 */
using UnityEngine;

namespace Cyvezo.NGUI
{
    public static class CyvezoNGUIMath
    {
        public static Matrix4x4 GetZRotationMatrix(float angle)
        {
            // 0.017453292 is pi/180, converting degrees to radians.
            float a = 0.017453292f * angle;
            Matrix4x4 m = Matrix4x4.identity;
            // For 90 degrees m00 = 0, m01 = 1 and m10 = -1, so MultiplyVector maps (1,0,0) to
            // (0,-1,0).
            m.m00 = Mathf.Cos(a);
            m.m01 = Mathf.Sin(a);
            m.m10 = -m.m01;
            m.m11 = m.m00;
            return m;
        }

        public static Matrix4x4 GetXRotationMatrix(float angle)
        {
            float a = 0.017453292f * angle;
            Matrix4x4 m = Matrix4x4.identity;
            m.m11 = Mathf.Cos(a);
            // For 90 degrees m21 = -1, so MultiplyVector maps (0,1,0) to (0,0,-1).
            m.m12 = Mathf.Sin(a);
            m.m21 = -m.m12;
            m.m22 = m.m11;
            return m;
        }

        public static Matrix4x4 GetYRotationMatrix(float angle)
        {
            float a = 0.017453292f * angle;
            Matrix4x4 m = Matrix4x4.identity;
            m.m00 = Mathf.Cos(a);
            // For 90 degrees m02 = -1 and m20 = 1, so MultiplyVector maps (1,0,0) to (0,0,1).
            m.m02 = -Mathf.Sin(a);
            m.m20 = -m.m02;
            m.m22 = m.m00;
            return m;
        }
    }
}
