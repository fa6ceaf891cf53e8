/*
 * Turns strings into AES-encrypted byte arrays and back, and computes HMAC-SHA1 tags, for any code
 * that reaches the component through the static Instance. Awake derives the key and IV once with
 * Rfc2898DeriveBytes (PBKDF2) from two password and salt pairs set in the inspector. Init then
 * builds the cipher and HMAC from them, so EncodeString, DecodeString and GetHmac all depend on
 * Awake having run. The static EncryptString and DecryptString do the stream work and accept any
 * configured SymmetricAlgorithm. Each encryption takes a random IV that is stored with the
 * ciphertext; the derived IV only reads data written before that.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Gravity.Farm {
    /// <summary>
    /// Encryption service that derives an AES key and IV from the configured passwords and salts
    /// to encrypt and decrypt strings to and from byte arrays.
    /// </summary>
    public class EncryptionService : MonoBehaviour {

        /// <summary>
        /// password and passwordSalt feed the key derivation, and ivPassword and ivSalt feed the IV
        /// derivation. Both salts are UTF-8 encoded in Awake, so a null salt throws there, and
        /// Rfc2898DeriveBytes rejects a salt shorter than 8 bytes.
        /// </summary>
        public string password = null;
        public string passwordSalt = null;
        public string ivPassword = null;
        public string ivSalt = null;
        public string uidSalt = null;
        /// <summary>
        /// keySize and ivSize are byte counts passed to GetBytes. AES takes a 16, 24 or 32 byte key
        /// and a 16 byte IV, and the setters in Init throw on any other length.
        /// </summary>
        public int keySize;
        public int ivSize;
        
        private SymmetricAlgorithm codec;
        private KeyedHashAlgorithm hmac;

        private bool useEncryption = true;

        public SymmetricAlgorithm Codec
        {
            get { return codec; }
        }

        public KeyedHashAlgorithm Hmac
        {
            get { return hmac; }
        }


        private static EncryptionService instance;

        /// <summary>
        /// Returns the cached component, or searches the scene when nothing is cached; if none
        /// exists it logs and returns null, so callers must handle null.
        /// </summary>
        public static EncryptionService Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(EncryptionService)) as EncryptionService;
                    if (!instance)
                    {
                        Debug.Log("Can not find EncryptionService instance");
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Clearing the cache makes the next Instance access search the scene again instead of
        /// returning this disabled component.
        /// </summary>
        void OnDisable()
        {
            instance = null;
        }

        void Awake()
        {
            instance = this;

            // Each derivation uses its own password and salt, so the IV is derived separately from
            // the key.
            byte[] salt = Encoding.UTF8.GetBytes(passwordSalt);
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
            byte[] key = deriveBytes.GetBytes(keySize);

            byte[] ivSalt = Encoding.UTF8.GetBytes(this.ivSalt);
            Rfc2898DeriveBytes ivDeriveBytes = new Rfc2898DeriveBytes(ivPassword, ivSalt);
            byte[] iv = ivDeriveBytes.GetBytes(ivSize);

            Init(key, iv);
        }

        private void Init(byte[] key, byte[] iv)
        {
            this.codec = new AesManaged();
            this.codec.Key = key;
            this.codec.IV = iv;
            this.hmac = new HMACSHA1(key);
        }

        /// <summary>
        /// With encryption on, the result is a format byte, a random 16 byte IV and AES ciphertext
        /// padded to whole 16 byte blocks: a 5 byte string gives 33 bytes, and a 16 byte string
        /// gives 49 because a full padding block is added. Without encryption the result is plain
        /// UTF-8, and DecodeString must run with the same setting.
        /// </summary>
        public byte[] EncodeString(string content)
        {
            byte[] bytes = null;
            if (useEncryption)
            {
                bytes = EncryptString(content, this.codec);
            }
            else
            {
                bytes = Encoding.UTF8.GetBytes(content);
            }
            return bytes;
        }

        /// <summary>
        /// Reverses EncodeString; bytes made with a different key, IV or setting typically fail the
        /// padding check and throw a CryptographicException, or else decode to garbled text.
        /// </summary>
        public string DecodeString(byte[] data)
        {
            string result = null;
            if (useEncryption)
            {
                result = DecryptString(data, this.codec);
            }
            else
            {
                result = Encoding.UTF8.GetString(data);
            }
            return result;
        }

        /// <summary>
        /// Produces a 20 byte HMAC-SHA1 tag keyed with the derived AES key.
        /// </summary>
        public byte[] GetHmac(byte[] data)
        {
            return this.hmac.ComputeHash(data);
        }

        public static string DecryptString(byte[] data, SymmetricAlgorithm codec)
        {
            string result = null;
            using (MemoryStream memoryStream = new MemoryStream(data))
            {
                // Data from EncryptString holds a format byte and its own IV before the whole
                // blocks; data of whole blocks only was encrypted with the codec's IV.
                byte[] iv = codec.IV;
                if (data.Length % iv.Length == 1)
                {
                    memoryStream.ReadByte();
                    memoryStream.Read(iv, 0, iv.Length);
                }
                using (ICryptoTransform transform = codec.CreateDecryptor(codec.Key, iv))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read))
                    {
                        // The reader detects UTF-8, which matches the default encoding of the
                        // StreamWriter in EncryptString.
                        using (StreamReader reader = new StreamReader(cryptoStream))
                        {
                            result = reader.ReadToEnd();
                        }
                    }
                }
            }

            return result;
        }

        public static byte[] EncryptString(string content, SymmetricAlgorithm codec)
        {
            byte[] result = null;
            byte[] iv = new byte[codec.BlockSize / 8];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(iv);
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                memoryStream.WriteByte(1);
                memoryStream.Write(iv, 0, iv.Length);
                using (ICryptoTransform transform = codec.CreateEncryptor(codec.Key, iv))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write))
                    {
                        using (StreamWriter writer = new StreamWriter(cryptoStream))
                        {
                            writer.Write(content);
                        }
                        // Read only after the writer's using block ends, because disposing the
                        // writer closes the CryptoStream and that writes the final padded block;
                        // reading earlier would lose it. ToArray still works on the closed
                        // MemoryStream.
                        result = memoryStream.ToArray();
                    }
                }
            }

            return result;
        }

    }

}
