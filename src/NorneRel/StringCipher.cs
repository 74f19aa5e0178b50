using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The save-file cipher: AES-256 (CBC) with keys drawn from the pass phrase by PBKDF2 and a random
/// salt, sealed with HMAC-SHA256. Output is Base64 of salt, IV, cipher text and seal.
/// The optimized form keeps drawn keys (and, for encryption, the salt) per pass phrase; both forms
/// write the same format, so either reads the other's output.
/// </summary>
public class StringCipher
{
	private const int SaltSize = 16;
	private const int IvSize = 16;
	private const int SealSize = 32;
	private const int Iterations = 10000;

	private static readonly object cacheLock = new object();
	private static Dictionary<string, byte[]> keyCache = new Dictionary<string, byte[]>();
	private static Dictionary<string, byte[]> saltCache = new Dictionary<string, byte[]>();

	public static string Encrypt(string plainText, string passPhrase, bool optimized)
	{
		byte[] salt = null;
		if (optimized)
		{
			lock (cacheLock)
			{
				saltCache.TryGetValue(passPhrase, out salt);
				if (salt == null)
				{
					salt = RandomNumberGenerator.GetBytes(SaltSize);
					saltCache[passPhrase] = salt;
				}
			}
		}
		else
		{
			salt = RandomNumberGenerator.GetBytes(SaltSize);
		}
		byte[] keys = GetKeys(passPhrase, salt, optimized);

		using (Aes aes = Aes.Create())
		{
			aes.Key = Slice(keys, 0, 32);
			byte[] iv = RandomNumberGenerator.GetBytes(IvSize);
			byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv, PaddingMode.PKCS7);

			byte[] output = new byte[SaltSize + IvSize + cipher.Length + SealSize];
			Buffer.BlockCopy(salt, 0, output, 0, SaltSize);
			Buffer.BlockCopy(iv, 0, output, SaltSize, IvSize);
			Buffer.BlockCopy(cipher, 0, output, SaltSize + IvSize, cipher.Length);
			byte[] seal = HMACSHA256.HashData(Slice(keys, 32, 32), Slice(output, 0, output.Length - SealSize));
			Buffer.BlockCopy(seal, 0, output, output.Length - SealSize, SealSize);
			return Convert.ToBase64String(output);
		}
	}

	/// <summary>
	/// Throws FormatException when the text is not cipher text of this pass phrase.
	/// </summary>
	public static string Decrypt(string cipherText, string passPhrase, bool optimized)
	{
		byte[] input = Convert.FromBase64String(cipherText);
		if (input.Length < SaltSize + IvSize + SealSize + 16)
		{
			throw new FormatException("[StringCipher] Cipher text is too short.");
		}

		byte[] keys = GetKeys(passPhrase, Slice(input, 0, SaltSize), optimized);
		byte[] seal = HMACSHA256.HashData(Slice(keys, 32, 32), Slice(input, 0, input.Length - SealSize));
		if (!CryptographicOperations.FixedTimeEquals(seal, Slice(input, input.Length - SealSize, SealSize)))
		{
			throw new FormatException("[StringCipher] Wrong pass phrase or damaged cipher text.");
		}

		using (Aes aes = Aes.Create())
		{
			aes.Key = Slice(keys, 0, 32);
			byte[] cipher = Slice(input, SaltSize + IvSize, input.Length - SaltSize - IvSize - SealSize);
			byte[] plain = aes.DecryptCbc(cipher, Slice(input, SaltSize, IvSize), PaddingMode.PKCS7);
			return Encoding.UTF8.GetString(plain);
		}
	}

	// 64 bytes: the AES key, then the seal key.
	private static byte[] GetKeys(string passPhrase, byte[] salt, bool optimized)
	{
		if (!optimized)
		{
			return Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, 64);
		}

		string cacheKey = passPhrase + "\n" + Convert.ToBase64String(salt);
		lock (cacheLock)
		{
			byte[] keys;
			if (!keyCache.TryGetValue(cacheKey, out keys))
			{
				keys = Rfc2898DeriveBytes.Pbkdf2(passPhrase, salt, Iterations, HashAlgorithmName.SHA256, 64);
				keyCache[cacheKey] = keys;
			}
			return keys;
		}
	}

	private static byte[] Slice(byte[] source, int start, int length)
	{
		byte[] part = new byte[length];
		Buffer.BlockCopy(source, start, part, 0, length);
		return part;
	}
}
