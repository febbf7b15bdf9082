/*
 * Two marker attributes for classes, each allowed once and inherited by subclasses; they hold no
 * data, so only their presence on a class can matter.
 */
using UnityEngine;

namespace ProGrids
{
	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited=true)]
	public class ProGridsNoSnapAttribute : System.Attribute
	{
		public ProGridsNoSnapAttribute() {}
	}

	[System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited=true)]
	public class ProGridsConditionalSnapAttribute : System.Attribute
	{
		public ProGridsConditionalSnapAttribute() {}
	}
}
