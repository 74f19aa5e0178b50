// Stand-in for UnityEngine.RangeAttribute: the editor's bounds for a number field.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class RangeAttribute : PropertyAttribute
	{
		public RangeAttribute(float min, float max)
		{
		}
	}
}
