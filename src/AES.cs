/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, using one key and IV held
 * in the class as Base64 text. EncryptAES and DecryptAES exchange ciphertext as Base64 strings.
 * Each call decodes the key and IV and builds a fresh algorithm object, so the two static strings
 * are the only shared state. The two private helpers do the same round trip with RijndaelManaged
 * on raw byte arrays, and first reject null or empty input.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace DorsaLin
{
    public static class AES
    {


        /// <summary>
        /// Decoded again on every call; the key must decode to a length AES accepts (16, 24 or 32
        /// bytes), and the IV below to 16 bytes to match the 128-bit block.
        /// </summary>
        static string aes_key = "Vxsy6x6/0/qT1iJdMoRjAmQRG2DiCMQDbrI0FMywu8Q=";
        static string aes_iv = "pMzv8EJ5VknDHMKl0PkB3g==";

        public static string EncryptAES(string plainText)
        {
            byte[] encrypted;

            // Assigning Key below sets the key size from the decoded length, so the KeySize given
            // here does not fix it.
            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider() { KeySize = 256, BlockSize = 128 })
            {
                aesAlg.Key = Convert.FromBase64String(aes_key);
                aesAlg.IV = Convert.FromBase64String(aes_iv);
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;

                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // Disposing the writer flushes and closes the CryptoStream, which writes the
                    // final padded block; reading the buffer before this point would miss that
                    // block.
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }

                    // MemoryStream.ToArray still works after the stream was closed by the writer
                    // chain. Text is encoded as UTF-8 without a byte order mark. For example, 10
                    // bytes of text pad to one 16-byte block, and exactly 16 bytes pad to 32.
                    encrypted = msEncrypt.ToArray();
                }
            }

            // Base64 of one 16-byte block is 24 characters, so the shortest output, for empty
            // input, is 24 characters long.
            return Convert.ToBase64String(encrypted);
        }

        public static string DecryptAES(string encryptedText)
        {
            string plaintext = null;

            // Input that is not valid Base64 throws FormatException here, before any decryption
            // starts.
            byte[] encryptedBytes = Convert.FromBase64String(encryptedText);

            using (AesCryptoServiceProvider aesAlg = new AesCryptoServiceProvider() { KeySize = 256, BlockSize = 128 })
            {
                aesAlg.Key = Convert.FromBase64String(aes_key);
                aesAlg.IV = Convert.FromBase64String(aes_iv);
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;

                var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(encryptedBytes))
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        // A wrong key or damaged ciphertext usually throws CryptographicException
                        // on the padding check while reading; Auth.Parsing catches this.
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }

            return plaintext;
        }


        /// <summary>
        /// RijndaelManaged defaults to a 128-bit block, CBC mode and PKCS7 padding, so with this
        /// key and IV its bytes match the Base64-decoded output of EncryptAES.
        /// </summary>
        static byte[] EncryptStringToBytes(string plainText)
        {
            byte[] Key = Convert.FromBase64String(aes_key);
            byte[] IV = Convert.FromBase64String(aes_iv);

            // Check arguments.
            if (plainText == null || plainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            // Key and IV come from the constant fields, so these checks only guard against those
            // fields decoding to nothing.
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("Key");
            byte[] encrypted;

            // Create an Rijndael object
            // with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a encryptor to perform the stream transform.
                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for encryption.
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            //Write all data to the stream.
                            swEncrypt.Write(plainText);
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return encrypted;

        }


        /// <summary>
        /// Inverse of EncryptStringToBytes; an empty array throws ArgumentNullException rather than
        /// returning an empty string.
        /// </summary>
        static string DecryptStringFromBytes(byte[] cipherText)
        {
            byte[] Key = Convert.FromBase64String(aes_key);
            byte[] IV = Convert.FromBase64String(aes_iv);
            // Check arguments.
            if (cipherText == null || cipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length <= 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length <= 0)
                throw new ArgumentNullException("Key");

            // Declare the string used to hold
            // the decrypted text.
            string plaintext = null;

            // Create an Rijndael object
            // with the specified key and IV.
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Key;
                rijAlg.IV = IV;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

    }
}
