/*
 * Logs side-by-side results from Unity's Quaternion and from a plain four-float struct with
 * hand-written quaternion maths, for a tilt about x and a pan about y. Start builds each rotation
 * both ways, multiplies them pan times tilt, and rotates the vector (0,0,3) with each result. It
 * then rotates the same vector with a Unity Quaternion built from the struct's components, so the
 * logged values can be compared line by line.
 */
using UnityEngine;

public class QuaternionTesting : MonoBehaviour
{
    /// <summary>
    /// Component order matches Unity's Quaternion constructor, so the struct can be copied across
    /// field by field.
    /// </summary>
    struct cppQuat
    {
        public float x, y, z, w;
    }

    // Use this for initialization
    void Start()
    {
        float TiltRadians = 0.4f;
        float PanRadians = -0.7f;

        // unity multiply rots; TILT x, PAN y
        Quaternion unityTilt = Quaternion.AngleAxis(Mathf.Rad2Deg * TiltRadians, new Vector3(1f, 0f, 0f));
        Quaternion unityPan = Quaternion.AngleAxis(Mathf.Rad2Deg * PanRadians, new Vector3(0f, 1f, 0f));

        cppQuat cppTilt = cppQuatFromAngleAxis(TiltRadians, new Vector3(1f, 0f, 0f));
        cppQuat cppPan = cppQuatFromAngleAxis(PanRadians, new Vector3(0f, 1f, 0f));


        Debug.Log("unityTilt x=" + unityTilt.x + " y=" + unityTilt.y + " z=" + unityTilt.z + " w=" + unityTilt.w);
        Debug.Log("cppTilt x=" + cppTilt.x + " y=" + cppTilt.y + " z=" + cppTilt.z + " w=" + cppTilt.w);
        Debug.Log("unityPan x=" + unityPan.x + " y=" + unityPan.y + " z=" + unityPan.z + " w=" + unityPan.w);
        Debug.Log("cppPan x=" + cppPan.x + " y=" + cppPan.y + " z=" + cppPan.z + " w=" + cppPan.w);


        // With vectors rotated as q * v, pan * tilt applies the tilt first and then the pan.
        Quaternion unityCombined = unityPan * unityTilt;
        cppQuat cppCombined = Unity_Mult_cppQuats(cppPan, cppTilt);

        Debug.Log("unityCombined x=" + unityCombined.x + " y=" + unityCombined.y + " z=" + unityCombined.z + " w=" + unityCombined.w);
        Debug.Log("cppCombined x=" + cppCombined.x + " y=" + cppCombined.y + " z=" + cppCombined.z + " w=" + cppCombined.w);

        Vector3 spacer = new Vector3(0f, 0f, 3f);
        Vector3 unityRotatedSpacer = unityCombined * spacer;
        Vector3 cppRotatedSpacer = Unity_Mult_cppQuatV3(cppCombined, spacer);
        Debug.Log("unityRotatedSpacer x=" + unityRotatedSpacer.x + " y=" + unityRotatedSpacer.y + " z=" + unityRotatedSpacer.z);
        Debug.Log("cppRotatedSpacer x=" + cppRotatedSpacer.x + " y=" + cppRotatedSpacer.y + " z=" + cppRotatedSpacer.z);

        Quaternion crossoverQuat = new Quaternion(cppCombined.x, cppCombined.y, cppCombined.z, cppCombined.w);
        Vector3 crossoverRotatedSpacer = crossoverQuat * spacer;
        Debug.Log("crossoverRotatedSpacer x=" + crossoverRotatedSpacer.x + " y=" + crossoverRotatedSpacer.y + " z=" + crossoverRotatedSpacer.z);
    }

    /// <summary>
    /// Builds the quaternion for an angle in radians about an axis: for 0.4 about x, the half angle
    /// 0.2 gives w = cos 0.2 ≈ 0.980 and x = sin 0.2 ≈ 0.199. Only a unit axis gives a unit result.
    /// </summary>
    cppQuat cppQuatFromAngleAxis(float angle, Vector3 axis)
    {
        cppQuat temp;
        float halfAngle = 0.5f * angle;
        float s = Mathf.Sin(halfAngle);

        temp.w = Mathf.Cos(halfAngle);
        temp.x = s * axis.x;
        temp.y = s * axis.y;
        temp.z = s * axis.z;
        return temp;
    }

    /// <summary>
    /// Hamilton product lhs * rhs in the same order as Unity's operator, so swapping the arguments
    /// changes the result.
    /// </summary>
    cppQuat Unity_Mult_cppQuats(cppQuat lhs, cppQuat rhs)
    {
        cppQuat temp = new cppQuat();

        temp.x = lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y;
        temp.y = lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z;
        temp.z = lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x;
        temp.w = lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z;

        return temp;
    }

    /// <summary>
    /// Rotates the point by the rotation matrix built from the quaternion; these terms are a pure
    /// rotation only for a unit quaternion.
    /// </summary>
    Vector3 Unity_Mult_cppQuatV3(cppQuat rotation, Vector3 point)
    {
        float x = rotation.x * 2f;
        float y = rotation.y * 2f;
        float z = rotation.z * 2f;

        float xx = rotation.x * x;
        float yy = rotation.y * y;
        float zz = rotation.z * z;
        float xy = rotation.x * y;
        float xz = rotation.x * z;
        float yz = rotation.y * z;

        float wx = rotation.w * x;
        float wy = rotation.w * y;
        float wz = rotation.w * z;

        Vector3 result = new Vector3();
        // The 1.0 literals are doubles, so each row is summed in double precision and cast back to
        // float.
        result.x = (float)((1.0 - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z);
        result.y = (float)((xy + wz) * point.x + (1.0 - (xx + zz)) * point.y + (yz - wx) * point.z);
        result.z = (float)((xz - wy) * point.x + (yz + wx) * point.y + (1.0 - (xx + yy)) * point.z);

        return result;
    }

    /// <summary>
    /// Scales to unit length. A squared length of exactly 1 returns the input unchanged, and a zero
    /// quaternion divides 1 by 0, leaving NaN components.
    /// </summary>
    cppQuat normalizeQuat(cppQuat q)
    {
        float magSq = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
        if (magSq == 1f)
        {
            return q;
        }
        else
        {
            float scalar = 1f / Mathf.Sqrt(magSq);
            cppQuat temp;
            temp.x = q.x * scalar;
            temp.y = q.y * scalar;
            temp.z = q.z * scalar;
            temp.w = q.w * scalar;

            return temp;
        }
    }
}
