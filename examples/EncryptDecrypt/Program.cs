using System;
using System.IO;
using Encrypt_Decrypt;

namespace EncryptDecryptExample
{
	/// <summary>
	/// Usage: EncryptDecryptExample.exe ["text"] file: encrypts the text into the file, if given,
	/// then decrypts the file and prints what it read back.
	/// </summary>
	class Program
	{
		static void Main(string[] args)
		{
			if (args.Length > 1)
				Cryption.Encrypt(args[0], args[1]);
			string file = args[args.Length - 1];
			try
			{
				Console.WriteLine(new StreamReader(Cryption.Decrypt(file)).ReadToEnd());
			}
			catch (Exception)
			{
				Cryption.ErrMessage();
			}
		}
	}
}
