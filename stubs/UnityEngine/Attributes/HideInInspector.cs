// Stand-in for UnityEngine.HideInInspector: a field not set in the editor (placeholders leave it alone).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
