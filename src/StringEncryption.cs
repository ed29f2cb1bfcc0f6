/*
 * Encrypts and decrypts text with Rijndael using a key derived from a passphrase by PBKDF2 with
 * 2000 iterations. Encryption returns "iv:salt:ciphertext", each part in Base64. Decryption splits
 * that string apart and derives the same key from the stored salt, so only the passphrase has to
 * be supplied separately.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class StringEncryption
{
	/// <summary>
	/// Divided by 8 to give a 32-byte key.
	/// </summary>
	public static readonly int KEY_LENGTH_BITS = 256;
	public static readonly int SALT_LENGTH = 8;
	public static readonly byte[] DEFAULT_IV = new byte[]
	{
		1,
		6,
		0,
		4,
		8,
		6,
		7,
		1,
		9,
		0,
		5,
		12,
		7,
		14,
		1,
		1
	};
	// Placeholder salt; supply the real value from configuration.
	public static readonly byte[] DEFAULT_SALT = new byte[]
	{
		0,
		0,
		0,
		0,
		0,
		0,
		0,
		0
	};
	private static readonly RNGCryptoServiceProvider _rng = new RNGCryptoServiceProvider();
	public static string DecryptString(string ciphertext, string passphrase)
	{
		// A limit of 3 keeps any further colons inside the third part; Base64 itself never
		// contains a colon.
		string[] parts = ciphertext.Split(":".ToCharArray(), 3);
		byte[] iv = Convert.FromBase64String(parts[0]);
		byte[] salt = Convert.FromBase64String(parts[1]);
		byte[] cipherBytes = Convert.FromBase64String(parts[2]);
		byte[] key = StringEncryption._DeriveKeyFromPassphrase(passphrase, salt, 2000);
		byte[] plainBytes = StringEncryption._DoCryptoOperation(cipherBytes, key, iv, false);
		return Encoding.UTF8.GetString(plainBytes);
	}
	public static string EncryptString(byte[] plaintext, string passphrase, bool dynamic)
	{
		byte[] iv;
		byte[] salt;
		byte[] key;
		// Dynamic mode draws a fresh 16-byte IV and 8-byte salt on each call, so equal inputs
		// encrypt differently; otherwise the fixed IV and salt make the output repeat for the same
		// plaintext and passphrase.
		if (dynamic)
		{
			iv = StringEncryption._GenerateRandomBytes(16);
			salt = StringEncryption._GenerateRandomBytes(StringEncryption.SALT_LENGTH);
			key = StringEncryption._DeriveKeyFromPassphrase(passphrase, salt, 2000);
		}
		else
		{
			iv = StringEncryption.DEFAULT_IV;
			salt = StringEncryption.DEFAULT_SALT;
			key = StringEncryption._DeriveKeyFromPassphrase(passphrase, salt, 2000);
		}
		byte[] cipherBytes = StringEncryption._DoCryptoOperation(plaintext, key, iv, true);
		return string.Format("{0}:{1}:{2}", Convert.ToBase64String(iv), Convert.ToBase64String(salt), Convert.ToBase64String(cipherBytes));
	}
	public static string EncryptString(string plaintext, string passphrase, bool dynamic = true)
	{
		return StringEncryption.EncryptString(Encoding.UTF8.GetBytes(plaintext), passphrase, dynamic);
	}
	private static byte[] _DeriveKeyFromPassphrase(string passphrase, byte[] salt, int iterationCount = 2000)
	{
		Rfc2898DeriveBytes rfc2898DeriveBytes = new Rfc2898DeriveBytes(passphrase, salt, iterationCount);
		return rfc2898DeriveBytes.GetBytes(StringEncryption.KEY_LENGTH_BITS / 8);
	}
	private static byte[] _GenerateRandomBytes(int lengthBytes)
	{
		byte[] bytes = new byte[lengthBytes];
		StringEncryption._rng.GetBytes(bytes);
		return bytes;
	}
	private static byte[] _DoCryptoOperation(byte[] inputData, byte[] key, byte[] iv, bool encrypt)
	{
		byte[] result = null;
		using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// RijndaelManaged defaults to a 128-bit block with CBC and PKCS7 padding, which is
				// why the IV is 16 bytes.
				ICryptoTransform transform = (!encrypt) ? rijndaelManaged.CreateDecryptor(key, iv) : rijndaelManaged.CreateEncryptor(key, iv);
				using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
				{
					cryptoStream.Write(inputData, 0, inputData.Length);
				}
				// Read only after the CryptoStream is disposed, because disposing it writes the
				// final padded block.
				result = memoryStream.ToArray();
			}
		}
		return result;
	}
}
