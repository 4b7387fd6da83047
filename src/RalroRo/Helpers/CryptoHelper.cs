using System;
using System.Text;
using RalroRo.Settings.Component;

namespace RalroRo.Helpers
{
	/// <summary>
	/// Reversible cipher for saved files and server traffic: the UTF-8 bytes XORed with
	/// ComponentSettings' CryptoBaseKey (cycled), as Base64.
	/// </summary>
	public static class CryptoHelper
	{
		public static string Encrypt(string text)
		{
			return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(text)));
		}

		/// <summary>
		/// Throws on text that is not Base64 or does not decode to valid UTF-8.
		/// </summary>
		public static string Decrypt(string text)
		{
			return new UTF8Encoding(false, true).GetString(Xor(Convert.FromBase64String(text)));
		}

		private static byte[] Xor(byte[] bytes)
		{
			int[] key = ComponentSettings.Instance.Target.CryptoBaseKey;
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] ^= (byte)key[i % key.Length];
			}
			return bytes;
		}
	}
}
