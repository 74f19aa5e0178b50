// Stand-in for the sound lists of the game's scenes: the effect ids the game's code plays, read from its compiled code.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Player
{
	// AudioManager.PlaySound(id, delay) gets its id as a constant (a literal, a named constant, an enum member)
	// or as a local holding UnityEngine.Random.Range of two constants, each id from the first up to the last.
	static class SoundIds
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<short, OpCode> opCodes;
		static HashSet<int> played;

		public static HashSet<int> Played(Type manager)
		{
			if (played != null)
				return played;
			opCodes = new Dictionary<short, OpCode>();
			foreach (FieldInfo f in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
			{
				OpCode op = (OpCode)f.GetValue(null);
				opCodes[op.Value] = op;
			}
			played = new HashSet<int>();
			Type[] types;
			try
			{
				types = manager.Assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type type in types)
			{
				if (type == null)
					continue;
				foreach (MethodBase method in type.GetMethods(Declared))
					Scan(method, manager);
				foreach (MethodBase method in type.GetConstructors(Declared))
					Scan(method, manager);
			}
			return played;
		}

		static void Scan(MethodBase method, Type manager)
		{
			MethodBody body = method.GetMethodBody();
			if (body == null)
				return;
			byte[] il = body.GetILAsByteArray();
			// the two instructions before this one (the last pushes the delay), and the last Range of two constants
			OpCode before = OpCodes.Nop, last = OpCodes.Nop;
			int? beforeValue = null, lastValue = null;
			int rangeFrom = 0, rangeTo = 0;
			for (int pos = 0; pos < il.Length; )
			{
				OpCode op = opCodes[il[pos] == 0xFE ? unchecked((short)(0xFE00 | il[pos + 1])) : il[pos]];
				int at = pos + op.Size;
				pos = at + OperandSize(op, il, at);
				int? value = null;
				if (op.Value >= OpCodes.Ldc_I4_M1.Value && op.Value <= OpCodes.Ldc_I4_8.Value)
					value = op.Value - OpCodes.Ldc_I4_0.Value;
				else if (op == OpCodes.Ldc_I4_S)
					value = (sbyte)il[at];
				else if (op == OpCodes.Ldc_I4)
					value = BitConverter.ToInt32(il, at);
				MethodBase callee = op == OpCodes.Call || op == OpCodes.Callvirt ? Resolve(method, BitConverter.ToInt32(il, at)) : null;
				if (callee != null && callee.DeclaringType == manager && callee.Name == "PlaySound")
				{
					if (beforeValue.HasValue)
						played.Add(beforeValue.Value);
					else if (before.Name == "ldloc" || before.Name.StartsWith("ldloc."))
					{
						for (int id = rangeFrom; id < rangeTo; id++)
							played.Add(id);
					}
				}
				else if (callee != null && callee.DeclaringType == typeof(UnityEngine.Random) && callee.Name == "Range" && beforeValue.HasValue && lastValue.HasValue)
				{
					rangeFrom = beforeValue.Value;
					rangeTo = lastValue.Value;
				}
				before = last;
				beforeValue = lastValue;
				last = op;
				lastValue = value;
			}
		}

		static int OperandSize(OpCode op, byte[] il, int at)
		{
			switch (op.OperandType)
			{
				case OperandType.InlineNone:
					return 0;
				case OperandType.ShortInlineBrTarget:
				case OperandType.ShortInlineI:
				case OperandType.ShortInlineVar:
					return 1;
				case OperandType.InlineVar:
					return 2;
				case OperandType.InlineI8:
				case OperandType.InlineR:
					return 8;
				case OperandType.InlineSwitch:
					return 4 + 4 * BitConverter.ToInt32(il, at);
				default:
					return 4;
			}
		}

		// A callee that does not resolve (outside the assemblies at hand) plays no sound.
		static MethodBase Resolve(MethodBase method, int token)
		{
			try
			{
				return method.Module.ResolveMethod(token, method.DeclaringType.IsGenericType ? method.DeclaringType.GetGenericArguments() : null, method.IsGenericMethod ? method.GetGenericArguments() : null);
			}
			catch (ArgumentException)
			{
				return null;
			}
		}
	}
}
