// Stand-in for UnityEngine.ExecuteInEditMode: an editor hint; there is no editor here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
