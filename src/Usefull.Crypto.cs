using System;
using System.Security.Cryptography;
using System.Text;

public static partial class Usefull
{
	/// <summary>
	/// Encryption of the files kept on the device (settings, credentials, temporary data): AES with a
	/// 256-bit key derived from the ECryptoKey, a random IV written before the cipher text, all as
	/// Base64.
	/// </summary>
	public static class Crypto
	{
		public enum ECryptoKey
		{
			NO_ENCRYPTION,
			DEFAULT_KEY
		}

		private const string KEY_SALT = "castle.files.v1/";

		private static byte[] GetKeyBytes(ECryptoKey key)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(Encoding.UTF8.GetBytes(KEY_SALT + key.ToString()));
			}
		}

		public static string EncryptToBase64String(string text, ECryptoKey key)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = GetKeyBytes(key);
				aes.GenerateIV();

				byte[] plain = Encoding.UTF8.GetBytes(text);
				byte[] cipher = aes.EncryptCbc(plain, aes.IV);
				byte[] result = new byte[aes.IV.Length + cipher.Length];
				Buffer.BlockCopy(aes.IV, 0, result, 0, aes.IV.Length);
				Buffer.BlockCopy(cipher, 0, result, aes.IV.Length, cipher.Length);

				return Convert.ToBase64String(result);
			}
		}

		/// <summary>
		/// Throws FormatException or CryptographicException when the text is not one that
		/// EncryptToBase64String wrote with this key.
		/// </summary>
		public static string DecryptFromBase64String(string base64Text, ECryptoKey key = ECryptoKey.DEFAULT_KEY)
		{
			byte[] data = Convert.FromBase64String(base64Text.Trim());

			using (Aes aes = Aes.Create())
			{
				int ivLength = aes.BlockSize / 8;
				if (data.Length <= ivLength)
				{
					throw new CryptographicException("Encrypted text is too short");
				}

				aes.Key = GetKeyBytes(key);
				byte[] iv = new byte[ivLength];
				Buffer.BlockCopy(data, 0, iv, 0, ivLength);
				byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, ivLength, data.Length - ivLength), iv);

				return Encoding.UTF8.GetString(plain);
			}
		}

		/// <summary>
		/// False, with an empty result, for text that does not decrypt.
		/// </summary>
		public static bool TryDecryptFromBase64String(string base64Text, ECryptoKey key, out string decryptedText)
		{
			decryptedText = string.Empty;

			try
			{
				decryptedText = DecryptFromBase64String(base64Text, key);
				return true;
			}
			catch (FormatException)
			{
				return false;
			}
			catch (CryptographicException)
			{
				return false;
			}
		}
	}
}
