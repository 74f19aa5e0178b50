// Stand-in for UnityEngine.SystemInfo: the device's identifier, derived from this machine and user.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				using (SHA1 sha = SHA1.Create())
				{
					byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
					return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
				}
			}
		}
	}
}
