using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;

/// <summary>
/// Encrypts the dungeon and score uploads the way the server decrypts them: the counterpart of
/// dailyDungeonController.DecryptRJ256, with the same key, IV, zero padding and Base64.
/// </summary>
public class crypt {
	const string sKy = "YOUR_32_BYTE_DECRYPTION_KEY_HERE";
	const string sIV = "YOUR_32_BYTE_DECRYPTION_IV_HERE_"; //Any 32 bytes string

	/* RIJNDAEL ENCRYPTER*/

	public static string EncryptRJ256(string prm_text_to_encrypt) {
		  RijndaelManaged RijndaelCipher = new RijndaelManaged {
		    Padding = PaddingMode.Zeros,
		    Mode = CipherMode.CBC,
		    KeySize = 256,
		    BlockSize = 256
		  };

		  byte[] key = Encoding.ASCII.GetBytes (sKy);
		  byte[] IV = Encoding.ASCII.GetBytes (sIV);

		  ICryptoTransform encryptor = RijndaelCipher.CreateEncryptor (key, IV);

		  byte[] toEncrypt = Encoding.ASCII.GetBytes (prm_text_to_encrypt);

		  MemoryStream msEncrypt = new MemoryStream();
		  CryptoStream csEncrypt = new CryptoStream(msEncrypt,
				encryptor,
				CryptoStreamMode.Write);

		  csEncrypt.Write (toEncrypt, 0, toEncrypt.Length);
		  csEncrypt.FlushFinalBlock ();

		  return Convert.ToBase64String (msEncrypt.ToArray ());
	}
}
