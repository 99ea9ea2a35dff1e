// Stand-in for the vendor's string encryption (Vellanex.Vendor.DaltaTro.Kryptto): AES with a fixed key, Base64 text.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Vellanex.Vendor.DaltaTro
{
    /// <summary>Encrypts and decrypts the stored credentials.</summary>
    public class Kryptto
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("EvleLin-Kryptto-stand-in-key-32b");
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("EvleLin-IV-16byt");

        public static readonly Kryptto Instance = new Kryptto();

        public string EncryptString(string text)
        {
            return Convert.ToBase64String(Run(true, Encoding.UTF8.GetBytes(text)));
        }

        public string DecryptString(string text)
        {
            return Encoding.UTF8.GetString(Run(false, Convert.FromBase64String(text)));
        }

        private static byte[] Run(bool encrypt, byte[] data)
        {
            using (Aes aes = Aes.Create())
            using (ICryptoTransform t = encrypt ? aes.CreateEncryptor(Key, IV) : aes.CreateDecryptor(Key, IV))
                return t.TransformFinalBlock(data, 0, data.Length);
        }
    }
}
