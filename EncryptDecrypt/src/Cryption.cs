using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Encryption;

namespace Encrypt_Decrypt
{
	/// <summary>
	/// Encrypts text into a file and decrypts such files.
	/// </summary>
	public class Cryption
	{
		//encrypting the file which user has selected.
		public static void Encrypt(string strToEncrypt, string strFilePath)
		{
			//Stores encrypted data into the text file 
			StreamWriter textWriter = File.CreateText(strFilePath);
			try
			{
				//Set the Encryption algorithm.
				Encryption.Encryptor encrypt = new Encryption.Encryptor(Encryption.EncryptionAlgorithm.Rijndael);
				
				//Convert the plain text to bytes
				byte[] clearData = System.Text.Encoding.UTF8.GetBytes(strToEncrypt);

				//The key is used to encrypt the string.
				//Although alphabetical, we are converting it to bytes
				byte[] passphrase = System.Text.Encoding.ASCII.GetBytes("0123456789012345");

				//Byte array encryption method. We specify the passphrase, which is sometimes referenced as the key, 
				//or used to generate the Key and Initialization Vector (IV)
				byte[] encryptedData = encrypt.Encrypt(clearData, passphrase);
				
				//Get the automatically generated IV from this Encryptor instance
				byte[] iv=encrypt.IV;
			
				//Write the passphrase, the IV and the encrypted text
				textWriter.WriteLine(System.Convert.ToBase64String(passphrase));
				// Decrypt expects this layout: the passphrase on line one, the IV on line two,
				// then the ciphertext to the end of the file. Changing the order or the line
				// breaks breaks that reading.
				textWriter.WriteLine(System.Convert.ToBase64String(iv));
				textWriter.Write(System.Convert.ToBase64String(encryptedData));				
			}
			catch (Exception exp)
			{
				throw exp;
			}
			finally
			{
				// File.CreateText has already emptied any existing file, so if encryption fails
				// the file is left empty or partial.
				textWriter.Close();//Close the writer
			}
		}

		//Decrypting the file
		public static System.IO.Stream Decrypt(string strFilePath)
		{
			MemoryStream memStream = null;
			StreamReader textReader = null;

			try
			{
				//to open the file which will be used for decrypt
				textReader = File.OpenText(strFilePath);
				
				//Read the first line to get the passphrase
				byte[] passphrase = 
					System.Convert.FromBase64String(
					textReader.ReadLine());

				//Read the second line to get the IV
				byte[] iv = 
					System.Convert.FromBase64String(
					textReader.ReadLine());
				
				//Read the last line to get the encrypted text
				byte[] encryptedText = 
					System.Convert.FromBase64String(
					textReader.ReadToEnd());

				//Close the reader
				textReader.Close();
				Decryptor decrypt =  new Decryptor(Encryption.EncryptionAlgorithm.Rijndael);
				// The IV must be set before decrypting. It is the one the Encryptor generated when
				// the file was written.
				decrypt.IV = iv;
				memStream = new MemoryStream(decrypt.Decrypt(encryptedText, passphrase));

				// The caller reads from the first byte and owns the stream.
				memStream.Seek( 0, System.IO.SeekOrigin.Begin );
				
			}
			catch (Exception exp)
			{
				// The reader is null when OpenText itself failed.
				if (textReader != null)
					textReader.Close();
				throw exp;
			}
			return memStream;
		}

		public static void ErrMessage()
		{
			MessageBox.Show("File is corrupt.","Vista",MessageBoxButtons.OK,MessageBoxIcon.Warning);
		}
	}
}
