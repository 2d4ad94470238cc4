/*
 * Rotation and camera math for the Stride engine, with bridges to System.Numerics types. It splits
 * a direction into yaw and pitch quaternions, measures the angle between rotations and converts
 * between quaternions and XYZ Euler angles. It also unprojects screen corners to size the view
 * rectangle on a plane facing the camera, with CalculateCameraPlane relying on
 * TransformScreenPointToWorldRay for the corner points.
 */
using Stride.Core.Mathematics;
using Stride.Graphics;
using Cyritor.Helper;

namespace Cyritor.Engine.Helper;

public static class GeometryHelper
{
    public static void GetYawPitch(this Vector3 normal, out Quaternion yaw, out Quaternion pitch)
    {
        // normal is a copy, so normalizing here leaves the caller's vector unchanged.
        if (normal.IsNormalized == false)
        {
            normal.Normalize();
        }

        // This is the rotation that takes +Z onto the normal, split into yaw and pitch; roll is
        // discarded.
        var rotation = Quaternion.BetweenDirections(Vector3.UnitZ, normal);
        Quaternion.RotationYawPitchRoll(ref rotation, out var yAngle, out var xAngle, out _);

        pitch = Quaternion.RotationYawPitchRoll(0, xAngle, 0);
        yaw = Quaternion.RotationYawPitchRoll(yAngle, 0, 0);
    }

    public static float AngleBetween(Quaternion left, Quaternion right)
    {
        // For unit quaternions the conjugate undoes left, so the product is the rotation from left
        // to right and its angle is the difference between them.
        return (Quaternion.Conjugate(left) * right).Angle;
    }

    public static System.Numerics.Quaternion QuaternionBetweenDirections(System.Numerics.Vector3 source, System.Numerics.Vector3 target)
    {
        // Converts to Stride types for BetweenDirections and back.
        var strideSource = MathTypeConversionHelper.ToStrideVector(source);
        var strideTarget = MathTypeConversionHelper.ToStrideVector(target);
        return MathTypeConversionHelper.ToSystemQuaternion(Stride.Core.Mathematics.Quaternion.BetweenDirections(strideSource, strideTarget));
    }

    public static System.Numerics.Vector3 QuaternionToEulerXyz(System.Numerics.Quaternion q)
    {
       var xx = q.X + q.X;
       var yy = q.Y + q.Y;
       var zz = q.Z + q.Z;

       var xex = q.X * xx;
       var xey = q.X * yy;
       var xez = q.X * zz;
       var yey = q.Y * yy;
       var yez = q.Y * zz;
       var zez = q.Z * zz;

       var wex = q.W * xx;
       var wey = q.W * yy;
       var wez = q.W * zz;

       // Holds 2(xz + wy), the sine of the Y angle; e.g. q = (0, 0.707, 0, 0.707) gives 1, so Y =
       // 90°.
       var m11 = xez + wey;
       var euler = new System.Numerics.Vector3();

       // Clamp keeps rounding error past ±1 from making Asin return NaN.
       euler.Y = (float)Math.Asin(Math.Clamp(m11, -1, 1));

       // Near ±1, X and Z turn about the same axis, so Z is fixed at 0 and the whole turn goes
       // into X.
       if (Math.Abs(m11) < 0.9999999)
       {
          euler.X = (float)Math.Atan2(wex - yez, 1f - (xex + yey));
          euler.Z = (float)Math.Atan2(wez - xey, 1f - (yey + zez));
       }
       else
       {
          euler.X = (float)Math.Atan2(yez + wex, 1f - (xex + zez));
          euler.Z = 0;
       }

       return euler;
    }

    public static System.Numerics.Quaternion EulerXyzToQuaternion(System.Numerics.Vector3 eulerRadians)
    {
        // Half angles are used because a quaternion stores the sine and cosine of half the turn.
        var x2 = eulerRadians.X * 0.5;
        var y2 = eulerRadians.Y * 0.5;
        var z2 = eulerRadians.Z * 0.5;

        var s1 = Math.Sin(x2);
        var c1 = Math.Cos(x2);
        var s2 = Math.Sin(y2);
        var c2 = Math.Cos(y2);
        var s3 = Math.Sin(z2);
        var c3 = Math.Cos(z2);

        // Equals the Hamilton product qx·qy·qz of the three single-axis rotations, in X, Y, Z
        // order.
        return new System.Numerics.Quaternion()
        {
            X = (float)(s1 * c2 * c3 + c1 * s2 * s3),
            Y = (float)(c1 * s2 * c3 - s1 * c2 * s3),
            Z = (float)(c1 * c2 * s3 + s1 * s2 * c3),
            W = (float)(c1 * c2 * c3 - s1 * s2 * s3)
        };
    }

    public static (Vector3 transformedPoint, float halfScreenWidth, float halfScreenHeight) CalculateCameraPlane(
        Vector3 pointOnPlane,
        Vector3 cameraPosition,
        Vector3 cameraNormal,
        Vector2 screenSize,
        Matrix projectionMatrix,
        Matrix viewMatrix)
    {
        // Berechne die Ursprünge der Strahlen von der Kamera für zwei gegenüberliegende Screen-Ecken
        var origin = TransformScreenPointToWorldRay(new (0, 0), screenSize, projectionMatrix, viewMatrix).Item1;
        // Opposite corners at depth 0 give the two ends of the screen diagonal.
        var origin2 = TransformScreenPointToWorldRay(screenSize, screenSize, projectionMatrix, viewMatrix).Item1;

        // Strahlrichtungen von der Kamera zu den Ursprüngen
        var rayDir1 = origin - cameraPosition;
        var rayDir2 = origin2 - cameraPosition;

        // Berechne die skalare Projektion von (pointOnPlane - cameraPosition) auf die cameraNormal
        var distanceToPlane = Vector3.Dot(pointOnPlane - cameraPosition, cameraNormal);

        // Berechne die Schnittpunkte, indem der Strahl skaliert wird
        var intersection1 = cameraPosition + rayDir1 * (distanceToPlane / Vector3.Dot(rayDir1, cameraNormal));
        var intersection2 = cameraPosition + rayDir2 * (distanceToPlane / Vector3.Dot(rayDir2, cameraNormal));

        // Berechne die Breite und Höhe der Ebene im 3D-Raum
        var p = (float)Math.Sqrt(Math.Pow(screenSize.X, 2) + Math.Pow(screenSize.Y, 2));
        // The plane diagonal is split by the screen's aspect; for 1920×1080 the diagonal is about
        // 2202.9, so width takes 0.872 of it and height 0.490.
        var width = (intersection2 - intersection1).Length() * (screenSize.X / p);
        var height = (intersection2 - intersection1).Length() * (screenSize.Y / p);

        return (intersection1, width, height);
    }

    public static (Vector3 origin, Vector3 direction) TransformScreenPointToWorldRay(Vector2 screenPos, Vector2 screenSize, Matrix projectionMatrix, Matrix viewMatrix)
    {
        Viewport viewport = new Viewport(0, 0, screenSize.X, screenSize.Y);

        // Die Kameraposition und die Blickrichtung im Weltkoordinatensystem berechnen
        var unprojectedNear = viewport.Unproject(new Vector3(screenPos, 0), projectionMatrix, viewMatrix, Matrix.Identity);
        // Depth 1 unprojects onto the far plane, and this world point is the second returned
        // value.
        var unprojectedFar = viewport.Unproject(new Vector3(screenPos, 1), projectionMatrix, viewMatrix, Matrix.Identity);

        // Kameraposition ist unprojectedNear
        return (unprojectedNear, unprojectedFar);
    }
}
