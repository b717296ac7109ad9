using System;
using System.Security.Cryptography;
using System.Text;
using System.Xml.XPath;


namespace CleanupFileUploadsNetFx
{
    /// <summary>
    /// Protects and unprotects single values with DPAPI and picks the matching scope when reading a
    /// password attribute; ciphertext is Base64 of the protected bytes.
    /// </summary>
    public static class DataProtection
    {
        private const string UnencryptedPasswordAttribute = "Password";
        private const string UserEncryptedPasswordAttribute = "EncryptedPassword";
        private const string MachineEncryptedPasswordAttribute = "EncryptedPasswordM";
        public static string EntryptedPasswordAttribute
        {
            get { return MachineEncryptedPasswordAttribute; }
        }
        /// <summary>
        /// Uses machine scope, so any account on the same machine can decrypt the result, but no
        /// other machine can.
        /// </summary>
        public static string Encrypt(string plain)
        {
            return Encrypt(plain, DataProtectionScope.LocalMachine);
        }

        private static string Encrypt(string plain, DataProtectionScope scope)
        {
            // Null or empty input yields an empty string rather than protecting zero bytes.
            if (String.IsNullOrEmpty(plain))
            {
                return "";
            }
            byte[] plainBytes = Encoding.UTF8.GetBytes(plain);
            byte[] cryptedBytes = ProtectedData.Protect(
                      plainBytes,
                      null,
                      scope);
            return Convert.ToBase64String(cryptedBytes);
        }

        public static string Decrypt(string cipher)
        {
            return Decrypt(cipher, DataProtectionScope.LocalMachine);
        }

        private static string Decrypt(string cipher, DataProtectionScope scope)
        {
            // Null or empty cipher yields an empty string; non-Base64 text makes FromBase64String
            // throw, and data protected elsewhere makes Unprotect throw.
            if (String.IsNullOrEmpty(cipher))
            {
                return "";
            }
            byte[] cipherBytes = Convert.FromBase64String(cipher);
            byte[] plainBytes = ProtectedData.Unprotect(
                       cipherBytes,
                       null,
                       scope);

            return Encoding.UTF8.GetString(plainBytes);
        }


        /// <summary>
        /// Tries the machine-encrypted attribute first, then the user-encrypted one, then plain
        /// text; returns null when none is present.
        /// </summary>
        public static string ReadPassword(XPathNavigator nav)
        {
            string pass;
            if (nav.MoveToAttribute(EntryptedPasswordAttribute, ""))
            {
                pass = Decrypt(nav.Value);
                // Returns the navigator to the element after the attribute read.
                nav.MoveToParent();
            }
            else if (nav.MoveToAttribute(UserEncryptedPasswordAttribute, ""))
            {
                pass = Decrypt(nav.Value, DataProtectionScope.CurrentUser);
                nav.MoveToParent();
            }
            else if (nav.MoveToAttribute(UnencryptedPasswordAttribute, ""))
            {
                pass = nav.Value;
                nav.MoveToParent();
            }
            else
            {
                pass = null;
            }
            return pass;
        }
    }
}
