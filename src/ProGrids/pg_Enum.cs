/*
 * Axis and unit helpers: masking a vector to keep or drop one axis's component, and mapping a snap
 * unit to a float scale.
 */
using UnityEngine;

namespace ProGrids
{
	public static class pg_Enum
	{
		public static Vector3 InverseAxisMask(Vector3 v, ProGrids.Axis axis)
		{
            // Positive and negative axes drop the same component, so the sign is ignored; (2,3,4)
            // with Y gives (2,0,4), and an unlisted axis returns v unchanged.
            switch (axis)
			{
				case Axis.X:
                case Axis.NegX:
					return Vector3.Scale(v, new Vector3(0f, 1f, 1f));
				case Axis.Y:
				case Axis.NegY:
					return Vector3.Scale(v, new Vector3(1f, 0f, 1f));
				case Axis.Z:
				case Axis.NegZ:
					return Vector3.Scale(v, new Vector3(1f, 1f, 0f));
				default:
					return v;
			}
		}

		public static Vector3 AxisMask(Vector3 v, ProGrids.Axis axis)
		{
			// Keeps only the named axis's component, so (2,3,4) with NegZ gives (0,0,4).
			switch (axis)
			{
				case Axis.X:
				case Axis.NegX:
					return Vector3.Scale(v, new Vector3(1f, 0f, 0f));
				case Axis.Y:
				case Axis.NegY:
					return Vector3.Scale(v, new Vector3(0f, 1f, 0f));
				case Axis.Z:
				case Axis.NegZ:
					return Vector3.Scale(v, new Vector3(0f, 0f, 1f));
				default:
					return v;
			}
		}

		/**
		 * Returns a snap unit value representative of the SnapUnit passed.
		 */
		public static float SnapUnitValue(ProGrids.SnapUnit su)
		{
			switch (su)
			{
				// Values are relative to Meter at 1, and any unlisted unit also falls back to 1.
				case SnapUnit.Meter:
					return 1f;
				case SnapUnit.Centimeter:
					return .01f;
				case SnapUnit.Millimeter:
					return .001f;
				case SnapUnit.Inch:
					return 0.025399987f;
				case SnapUnit.Foot:
					return .3048f;
				case SnapUnit.Yard:
					return .9144f;
				case SnapUnit.Parsec:
					return 5f;
				default:
					return 1f;
			}
		}
	}
}
