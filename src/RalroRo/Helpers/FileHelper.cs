/*
 * Writes text as CryptoHelper's Base64 ciphertext and reads it back decrypted; reading throws
 * wherever CryptoHelper.Decrypt rejects the file's contents.
 */
using System.IO;

namespace RalroRo.Helpers
{
	public static class FileHelper
	{
		public static void WriteAllTextEncrypted(string path, string text)
		{
			File.WriteAllText(path, CryptoHelper.Encrypt(text));
		}

		public static string ReadAllTextEncrypted(string path)
		{
			return CryptoHelper.Decrypt(File.ReadAllText(path));
		}
	}
}
