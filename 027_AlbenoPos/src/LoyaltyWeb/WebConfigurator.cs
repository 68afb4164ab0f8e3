/*
 * Holds text helpers and a credential converter for the loyalty web connection.
 * WebConfigurator.Concatenate flattens a DataTable or any enumerable into one string.
 * WebConfiguratorSuperCard derives a 16-byte AES key once per instance from its key and salt
 * strings. It uses that key to encrypt plain text into Base64 or to decrypt Base64 back. The
 * isEncrypted flag, fixed at construction, chooses which way the stored user name and password are
 * converted. Its helpers swallow failures and return an empty string or an empty collection
 * instead of throwing.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
namespace Albeno.Pos.LoyaltyWeb
{
    public class WebConfigurator
    {
        /// <summary>
        /// Joins every cell of every row with no separators, or the ToString of each item of any
        /// other enumerable; a string input returns itself character by character, null or other
        /// objects give "", and a null item throws.
        /// </summary>
        public static string Concatenate(object datasouce)
        {
            string response = string.Empty;
            if (datasouce is DataTable)
            {
                DataTable dt = (DataTable)datasouce;
                foreach (DataRow dr in dt.Rows)
                    response += string.Join("", dr.ItemArray.Select(p => p.ToString()).ToArray());
            }
            else if (datasouce is System.Collections.IEnumerable)
            {
                foreach (var item in (System.Collections.IEnumerable)datasouce)
                    response += item.ToString();
            }
            return response;
        }
    }
    public class WebConfiguratorSuperCard : IWebConfigurator
    {
        private string hKey;// System key
        private byte[] getKey;
        private string salt;
        private string userName;
        private string password;
        /// <summary>
        /// False means userName and password hold plain text to encrypt; true means they hold
        /// Base64 to decrypt. The two shorter constructors leave it false.
        /// </summary>
        private bool isEncrypted;
        /// <summary>
        /// salt must be assigned before GetHashKey runs, because GetHashKey reads the salt field.
        /// </summary>
        public WebConfiguratorSuperCard()
        {
            hKey = "KEY_PLACEHOLDER";
            salt = "SALT_PLACEHOLDER";
            getKey = GetHashKey(hKey);
        }
        public WebConfiguratorSuperCard(string username, string password)
            : this()
        {
            userName = username;
            this.password = password;
        }
        public WebConfiguratorSuperCard(string userName, string password, bool isEncrypted)
            : this(userName, password)
        {
            this.isEncrypted = isEncrypted;
        }
        public string Encrypted(string text)
        {
            return Encrypt(getKey, text);
        }
        public string Decrypted(string text)
        {
            return Decrypt(getKey, text);
        }
        /// <summary>
        /// Recomputed on every read, so each access encrypts or decrypts userName again.
        /// </summary>
        public string UserNameConverted
        {
            get { return GetUserName(); }
        }
        public string PasswordConverted
        {
            get { return GetPassword(); }
        }
        /// <summary>
        /// Cuts text into chunks of rowwidth characters: "ABCDEFG" with 3 gives "ABC", "DEF", "G";
        /// empty text gives no rows, and null text or a rowwidth of 0 is caught and yields an empty
        /// collection.
        /// </summary>
        public StringCollection ParameterSplitter(string fulltext, int rowwidth)
        {
            StringCollection result = new StringCollection();
            StringBuilder currentrow = new StringBuilder();
            try
            {
                int i = 0;
                if (fulltext.Length > 0)
                    do
                    {
                        i++;
                        currentrow.Append(fulltext.Substring(i - 1, 1));
                        if (i > 0 && i % rowwidth == 0)
                        {
                            result.Add(currentrow.ToString());
                            currentrow = new StringBuilder();
                        }
                    }
                    while (i < fulltext.Length);
                if (currentrow.Length > 0)
                    result.Add(currentrow.ToString());
            }
            catch
            {
                result = new StringCollection();
            }
            return result;
        }
        /// <summary>
        /// Same behaviour as the static WebConfigurator.Concatenate, exposed through the instance.
        /// </summary>
        public string Concatenate(object datasouce)
        {
            string response = string.Empty;
            if (datasouce is DataTable)
            {
                DataTable dt = (DataTable)datasouce;
                foreach (DataRow dr in dt.Rows)
                    response += string.Join("", dr.ItemArray.Select(p => p.ToString()).ToArray());
            }
            else if (datasouce is System.Collections.IEnumerable)
            {
                foreach (var item in (System.Collections.IEnumerable)datasouce)
                    response += item.ToString();
            }
            return response;
        }

        private string GetUserName()
        {
            string userNameConverted = string.Empty;
            if (!isEncrypted)
                userNameConverted = Encrypt(getKey, this.userName);
            else
                userNameConverted = Decrypt(getKey, this.userName);
            return userNameConverted;
        }

        private string GetPassword()
        {
            string passwordConverted = string.Empty;
            if (!isEncrypted)
                passwordConverted = Encrypt(getKey, this.password);
            else
                passwordConverted = Decrypt(getKey, this.password);
            return passwordConverted;
        }

        /// <summary>
        /// Rfc2898DeriveBytes uses the library's default iteration count; 16 bytes gives an AES-128
        /// key.
        /// </summary>
        private byte[] GetHashKey(string hashKey)
        {
            UTF8Encoding encoder = new UTF8Encoding();
            var saltBytes = encoder.GetBytes(salt);
            Rfc2898DeriveBytes keyGenerator = new Rfc2898DeriveBytes(hashKey, saltBytes);

            return keyGenerator.GetBytes(16);
        }

        /// <summary>
        /// Text is UTF-8 encoded and encrypted with AesManaged defaults (CBC, PKCS7);
        /// FlushFinalBlock writes the padded last block before the buffer is read. Any failure,
        /// including null text, returns "".
        /// </summary>
        private string Encrypt(byte[] key, string dataToEncrypt)
        {
            try
            {
                AesManaged cipher = new AesManaged();
                cipher.Key = key;
                cipher.IV = key;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, cipher.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] xBuff = System.Text.Encoding.UTF8.GetBytes(dataToEncrypt);
                        cs.Write(xBuff, 0, xBuff.Length);
                        cs.FlushFinalBlock();
                        cs.Close();
                        return Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Malformed Base64 or the wrong key makes decoding or unpadding throw, which returns "".
        /// Close flushes the final block before the decrypted buffer is read.
        /// </summary>
        private string Decrypt(byte[] key, string encryptedString)
        {
            try
            {
                AesManaged cipher = new AesManaged();
                byte[] xBuff = Convert.FromBase64String(encryptedString);
                cipher.Key = key;
                cipher.IV = key;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, cipher.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(xBuff, 0, xBuff.Length);
                        cs.Flush();
                        cs.Close();
                        byte[] xRecBuff = ms.ToArray();
                        return System.Text.Encoding.UTF8.GetString(xRecBuff, 0, xRecBuff.Length);
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
