using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml.XPath;
using CleanupFileUploadsNetFx;
using Xunit;

namespace CleanupFileUploads.Tests
{
    public class DataProtectionTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTextBack()
        {
            var cipher = DataProtection.Encrypt("s3cret");
            Assert.NotEqual("s3cret", cipher);
            Assert.NotEmpty(Convert.FromBase64String(cipher));
            Assert.Equal("s3cret", DataProtection.Decrypt(cipher));
        }

        [Fact]
        public void EmptyOrNullGivesEmpty()
        {
            Assert.Equal("", DataProtection.Encrypt(null));
            Assert.Equal("", DataProtection.Decrypt(""));
        }

        static string ReadPassword(string attributes)
        {
            var nav = new XPathDocument(new StringReader("<db " + attributes + " />")).CreateNavigator();
            nav.MoveToFirstChild();
            var pass = DataProtection.ReadPassword(nav);
            Assert.Equal("db", nav.Name);
            return pass;
        }

        [Fact]
        public void ReadPasswordPicksAttributeInOrder()
        {
            var user = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes("user"), null, DataProtectionScope.CurrentUser));
            var machine = DataProtection.Encrypt("machine");
            Assert.Equal("machine", ReadPassword("EncryptedPasswordM='" + machine + "' EncryptedPassword='" + user + "' Password='plain'"));
            Assert.Equal("user", ReadPassword("EncryptedPassword='" + user + "' Password='plain'"));
            Assert.Equal("plain", ReadPassword("Password='plain'"));
            Assert.Null(ReadPassword("Name='x'"));
        }
    }
}
