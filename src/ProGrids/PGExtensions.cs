/*
 * Extension helpers: a linear search of a Transform array, the sum of a vector's components, and a
 * camera check for a visible world point.
 */
using UnityEngine;

namespace ProGrids
{
	public static class PGExtensions
	{
		public static bool Contains(this Transform[] t_arr, Transform t)
		{
			for(int i = 0; i < t_arr.Length; i++)
				if(t_arr[i] == t)
					return true;

			return false;
		}
		
		public static float Sum(this Vector3 v)
		{
			return v[0] + v[1] + v[2];
		}

		public static bool InFrustum(this Camera cam, Vector3 point)
		{
			Vector3 viewportPoint = cam.WorldToViewportPoint(point);

			// Viewport x and y span 0 to 1 across the view, and a negative z lies behind the
			// camera.
			if(	viewportPoint.x >= 0 && viewportPoint.x <= 1 &&
				viewportPoint.y >= 0 && viewportPoint.y <= 1 && 
				viewportPoint.z >= 0)
				return true;
			
			return false;
		}
	}
}
