// Stand-in for UnityEngine.Animator: keeps parameters and, per layer, the state last played or triggered.
using System.Collections.Generic;

namespace UnityEngine
{
	// There is no clip content: a state played or triggered is current at once and no transition is ever pending.
	public class Animator : Behaviour
	{
		static Dictionary<int, string> hashNames = new Dictionary<int, string>();

		private RuntimeAnimatorController controller;
		private Dictionary<string, int> parameters = new Dictionary<string, int>();
		private List<string> layerStates = new List<string>();
		private List<int> layerStarted = new List<int>();

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return controller; }
			set
			{
				// A new controller starts from its own defaults.
				controller = value;
				parameters.Clear();
				layerStates.Clear();
				layerStarted.Clear();
			}
		}

		// FNV-1a; the name is kept so that Play(hash) knows the state it names.
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name)
			{
				hash = (hash ^ c) * 16777619;
			}
			hashNames[(int)hash] = name;
			return (int)hash;
		}

		public void SetInteger(string name, int value)
		{
			parameters[name] = value;
		}

		public int GetInteger(string name)
		{
			int value;
			parameters.TryGetValue(name, out value);
			return value;
		}

		public void SetBool(string name, bool value)
		{
			parameters[name] = value ? 1 : 0;
		}

		public bool GetBool(string name)
		{
			return GetInteger(name) != 0;
		}

		public void SetTrigger(string name)
		{
			SetState(0, name);
		}

		public void ResetTrigger(string name)
		{
			// A trigger takes effect when set, so none is ever left pending.
		}

		public void Play(string stateName)
		{
			SetState(0, stateName);
		}

		public void Play(int stateNameHash, int layer)
		{
			string name;
			if (!hashNames.TryGetValue(stateNameHash, out name))
				name = stateNameHash.ToString();
			SetState(layer, name);
		}

		public void CrossFade(string stateName, float transitionDuration)
		{
			SetState(0, stateName);
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (layerIndex >= layerStates.Count)
			{
				return new AnimatorStateInfo(null, 1f);
			}
			return new AnimatorStateInfo(layerStates[layerIndex], Engine.frame > layerStarted[layerIndex] ? 1f : 0f);
		}

		void SetState(int layer, string name)
		{
			while (layerStates.Count <= layer)
			{
				layerStates.Add(null);
				layerStarted.Add(0);
			}
			layerStates[layer] = name;
			layerStarted[layer] = Engine.frame;
		}
	}
}
