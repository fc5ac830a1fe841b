/*
 * Encrypts and decrypts text with AES in CBC mode with PKCS7 padding, using 128-bit blocks and a
 * 128-bit key taken from a string. The string overloads UTF-8 encode the plaintext and Base64
 * encode the ciphertext, and do the reverse to decrypt. Each of them builds a fresh cipher object
 * through GetRijndaelManaged and passes it to the byte overloads.
 */
using System;
using System.Linq;
using System.Text;

using System.Security.Cryptography;


namespace GaldaLia
{
    public class AES
    {
        private string cErrorLog = string.Empty;

        public bool ErrorFlag
        {
            get { return cErrorFlag; }
            set { cErrorFlag = value; }
        }

        public string ErrorLog
        {
            get { return cErrorLog; }
            set { cErrorLog = value; }
        }

        public void ClearErrors()
        {
            cErrorFlag = false;
            cErrorLog = string.Empty;
        }


        private bool cErrorFlag = false;

        public RijndaelManaged GetRijndaelManaged(String secretKey)
        {
            // The UTF-8 bytes of the key are copied into a fixed 16-byte buffer. A 3-byte key is
            // followed by 13 zero bytes, and bytes past the sixteenth are dropped.
            var keyBytes = new byte[16];
            var secretKeyBytes = Encoding.UTF8.GetBytes(secretKey);
            Array.Copy(secretKeyBytes, keyBytes, Math.Min(keyBytes.Length, secretKeyBytes.Length));
            return new RijndaelManaged
            {
                Mode = CipherMode.CBC,
                Padding = PaddingMode.PKCS7,
                KeySize = 128,
                BlockSize = 128,
                Key = keyBytes,
                IV = keyBytes
            };
        }

        public Byte[] Encrypt(Byte[] plainBytes, RijndaelManaged rijndaelManaged)
        {
            // The whole input is handled in one call, and the output is padded up to the next
            // multiple of 16. For example, 20 bytes become 32 and empty input becomes 16.
            return rijndaelManaged.CreateEncryptor()
                .TransformFinalBlock(plainBytes, 0, plainBytes.Length);
        }

        public Byte[] Decrypt(Byte[] encryptedData, RijndaelManaged rijndaelManaged)
        {
            // A wrong key or altered data usually fails the PKCS7 padding check and throws a
            // CryptographicException.
            return rijndaelManaged.CreateDecryptor()
                .TransformFinalBlock(encryptedData, 0, encryptedData.Length);
        }

        public string Encrypt(string plainText, string key)
        {
            var plainBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(Encrypt(plainBytes, GetRijndaelManaged(key)));
        }

        public string Decrypt(string encryptedText, string key)
        {
            // Input that is not valid Base64 throws a FormatException before any decryption is
            // attempted.
            var encryptedBytes = Convert.FromBase64String(encryptedText);
            return Encoding.UTF8.GetString(Decrypt(encryptedBytes, GetRijndaelManaged(key)));        
        }
    }

}
