/*
 * Holds a password only as base64 ciphertext and decrypts it on demand. Given a key, it is
 * Rijndael ciphertext: both directions derive key and IV with PasswordDeriveBytes from the key
 * string and a salt made of the ASCII digits of that string's length, so a 12-character key salts
 * with "12", and decryption works only with the same key. Without a key it is protected for the
 * current user (DPAPI); text written before under the empty key still decrypts. The parameterless
 * constructor stores nothing and leaves EncryptedText to be set. Equals compares plaintexts.
 */
using System;
using System.Text;
using System.Security;
using System.Security.Cryptography;
using System.IO;

namespace IXREFEN.ALRAVIA.Shared
{
	/// <summary>
	/// Summary description for Password.
	/// </summary>
	public class Password
	{

		private string m_password;
		private string m_key;
		
		public Password()
		{
			
		}

		public Password (string password) 
		{
			m_password = Convert.ToBase64String (ProtectedData.Protect (Encoding.Unicode.GetBytes (password), null, DataProtectionScope.CurrentUser));
		}

		public Password (string password, string key) 
		{
			m_key = key;
			m_password = this.encryptString (password, key);
		}
		public string EncryptedText
		{
			get
			{
				return this.m_password;
			}
			set
			{
				this.m_password = value;
			}
		}
		/// <summary>
		/// The getter replaces a missing key so decryption is always given a non-null string;
		/// text that is not protected for the user was encrypted under this empty key.
		/// </summary>
		private string Key
		{
			get
			{
				if (this.m_key == null) 
				{
					this.m_key = "";
				}
				return this.m_key;
			}
		}
		
		/**
		 * The password is encrypted - if we need to share this password between the plugin and 
		 * other applications - we need to decrypt it 
		 * @param encrtptedPwd
		 * @return
		 */
		public string getDecryptedText () 
		{
			if (this.m_key == null)
			{
				try
				{
					return Encoding.Unicode.GetString (ProtectedData.Unprotect (Convert.FromBase64String (this.m_password), null, DataProtectionScope.CurrentUser));
				}
				catch (CryptographicException)
				{
				}
			}
			return this.decryptString (this.m_password, this.Key);
		}
		
		/**
		 * Contract: equals
		 * @param object comparable
		 * @return true if same false otherwise
		 */
		public override bool Equals  (object pwd) 
		{
			// A string is compared with the decrypted text, and another Password is compared by
			// passing its decrypted text back into the string branch; null gives false and any
			// other type throws.
			if (pwd == null) 
			{
				return false;
			} 
			// if the pwd is a string type
			if (pwd is String) 
			{
				if (this.getDecryptedText().Equals (pwd)) 
				{
					return true;
				}
				return false;
			} 
			if (pwd is Password) 
			{
				if (this.Equals (((Password)pwd).getDecryptedText())) 
				{
					return true;
				} 
				return false;
			} 
			// An unsupported class is being compared against a password object
			throw new Exception ("Can not compare passwords! Password supplied is of type:" + pwd.GetType ().ToString ());
		}
		
		
		/**
		 * Contract: override hash code since equals is overridden
		 */
		public override int GetHashCode  () 
		{
			return this.getDecryptedText ().GetHashCode ();
		}
		
        /**
		 * Encrpt the text
		 * @param InputText
		 * @param Password
		 * @return
		 */
		private string encryptString (string InputText, string Password) 
		{
			try 
			{
				RijndaelManaged RijndaelCipher = new RijndaelManaged();
				// The text is taken as UTF-16 bytes, and decryption decodes with the same
				// encoding.
				byte [] PlainText = System.Text.Encoding.Unicode.GetBytes (InputText);
				byte [] Salt = System.Text.Encoding.ASCII.GetBytes (Password.Length.ToString ());
				PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
				//Creates a symmetric encryptor object.
				ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryptoStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);
				cryptoStream.Write (PlainText, 0, PlainText.Length);
				// FlushFinalBlock writes the padded last block, without which the ciphertext would
				// be cut short.
				cryptoStream.FlushFinalBlock ();
				byte [] CipherBytes = memoryStream.ToArray ();
				memoryStream.Close ();
				cryptoStream.Close ();
				return Convert.ToBase64String(CipherBytes);
			} 
			catch (Exception Exp) 
			{
				throw new Exception("Failed to encrypt password! Description of the error is: "+Exp.Message);
			}
		}

		/**
		 * Decrypt the text
		 * @param InputText
		 * @param Password
		 * @return
		 */
		private string decryptString (string InputText, string Password) 
		{
			try 
			{
				RijndaelManaged RijndaelCipher = new RijndaelManaged();
				byte [] EncryptedData = Convert.FromBase64String(InputText);
				byte [] Salt = System.Text.Encoding.ASCII.GetBytes(Password.Length.ToString ());
				PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(Password, Salt);
				//Creates a symmetric Rijndael decryptor object.
				ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
				MemoryStream memoryStream = new MemoryStream(EncryptedData);
				CryptoStream cryptoStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);
				// The ciphertext length bounds the plaintext, so the buffer is large enough; only
				// the DecryptedCount bytes read are decoded.
				byte [] PlainText = new byte[EncryptedData.Length];
				int DecryptedCount = cryptoStream.Read(PlainText, 0, PlainText.Length);
				memoryStream.Close();
				cryptoStream.Close();
				return System.Text.Encoding.Unicode.GetString(PlainText, 0, DecryptedCount);			  
			}	
			catch (Exception Exp) 
			{
				throw new Exception("Failed to decrypt password! Description of the error is: "+Exp.Message);
			}
		}

	}
}
