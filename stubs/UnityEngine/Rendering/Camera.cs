// Stand-in for Unity's Camera: draws nothing; projects with simple pinhole maths over the screen size.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>Vertical field of view in degrees, as in Unity.</summary>
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        float aspect => (float)pixelWidth / pixelHeight;

        float TanHalfFov => (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>x and y from 0 to 1 across the view, z the distance in front of the camera. A point behind
        /// the camera comes out mirrored, as in Unity.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = TanHalfFov;
            return new Vector3(0.5f + 0.5f * p.x / (p.z * t * aspect), 0.5f + 0.5f * p.y / (p.z * t), p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>A ray from the near plane through the given pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float t = TanHalfFov;
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * t * aspect, (position.y / pixelHeight * 2f - 1f) * t, 1f);
            Vector3 dir = transform.rotation * local;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }
}
