// Stand-in for UnityEngine.Hash128: a 128-bit hash kept as its 32 hex digits.
namespace UnityEngine
{
	public struct Hash128
	{
		private string hex;

		public static Hash128 Parse(string hashString)
		{
			Hash128 hash = new Hash128();
			hash.hex = (hashString ?? string.Empty).Trim().ToLowerInvariant().PadLeft(32, '0');
			return hash;
		}

		public override string ToString()
		{
			return hex ?? new string('0', 32);
		}

		public override bool Equals(object obj)
		{
			return obj is Hash128 && ((Hash128)obj).ToString() == ToString();
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}
	}
}
