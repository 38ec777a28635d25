using System;
using System.Security.Cryptography;

namespace Encryption
{
	/// <summary>
	/// The symmetric algorithms that Encryptor and Decryptor can use, by their framework names.
	/// </summary>
	public enum EncryptionAlgorithm
	{
		Rijndael
	}

	/// <summary>
	/// Encrypts bytes with a key; the algorithm generates a new IV for each call.
	/// </summary>
	public class Encryptor
	{
		private EncryptionAlgorithm algorithmID;
		private byte[] initVec;

		public Encryptor(EncryptionAlgorithm algId)
		{
			algorithmID = algId;
		}

		public byte[] Encrypt(byte[] bytesData, byte[] bytesKey)
		{
			using (SymmetricAlgorithm algorithm = SymmetricAlgorithm.Create(algorithmID.ToString()))
			{
				algorithm.Key = bytesKey;
				initVec = algorithm.IV;
				using (ICryptoTransform transform = algorithm.CreateEncryptor())
				{
					return transform.TransformFinalBlock(bytesData, 0, bytesData.Length);
				}
			}
		}

		/// <summary>
		/// The IV that the last Encrypt used; it is needed to decrypt.
		/// </summary>
		public byte[] IV
		{
			get { return initVec; }
		}
	}

	/// <summary>
	/// Decrypts what Encryptor encrypted, given the same key and IV. Other data throws a
	/// CryptographicException.
	/// </summary>
	public class Decryptor
	{
		private EncryptionAlgorithm algorithmID;
		private byte[] initVec;

		public Decryptor(EncryptionAlgorithm algId)
		{
			algorithmID = algId;
		}

		public byte[] Decrypt(byte[] bytesData, byte[] bytesKey)
		{
			using (SymmetricAlgorithm algorithm = SymmetricAlgorithm.Create(algorithmID.ToString()))
			{
				using (ICryptoTransform transform = algorithm.CreateDecryptor(bytesKey, initVec))
				{
					return transform.TransformFinalBlock(bytesData, 0, bytesData.Length);
				}
			}
		}

		public byte[] IV
		{
			set { initVec = value; }
		}
	}
}
