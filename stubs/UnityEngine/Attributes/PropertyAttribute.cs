// Stand-in for UnityEngine.PropertyAttribute: the base of the editor's field attributes.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
