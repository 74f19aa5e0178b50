// Stand-in for UnityEngine.SerializeField: a private field kept with the object (and cloned, and filled on placeholders).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
