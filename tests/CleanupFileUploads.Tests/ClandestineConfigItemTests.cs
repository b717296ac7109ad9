using System;
using CleanupFileUploadsNetFx;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CleanupFileUploads.Tests
{
    public class ClandestineConfigItemTests
    {
        internal static string Config(string encryptType, string conn)
        {
            return "<configuration><appSettings><add key=\"ConnectionStringsMain\" value=\"" + encryptType
                + "\" /><add key=\"Conn\" value=\"" + conn + "\" /></appSettings></configuration>";
        }

        [Fact]
        public void EncryptedDecryptsPasswordPartsOnly()
        {
            var conn = "Data Source=db;User ID=app;Password=" + DataProtection.Encrypt("pw1")
                + ";Pwd=" + DataProtection.Encrypt("pw2");
            Assert.Equal("Data Source=db;User ID=app;Password=pw1;Pwd=pw2;",
                ClandestineConfigItem.DecryptConnectionString("Main", "appSettings", Config("encrypted", conn)));
        }

        [Fact]
        public void Encrypted2DecryptsUserIdPartsToo()
        {
            var conn = "User ID=" + DataProtection.Encrypt("app") + ";UID=" + DataProtection.Encrypt("app2")
                + ";Password=" + DataProtection.Encrypt("pw");
            Assert.Equal("User ID=app;UID=app2;Password=pw;",
                ClandestineConfigItem.DecryptConnectionString("Main", "appSettings", Config("encrypted2", conn)));
        }

        [Fact]
        public void OtherKindReturnsConnUnchanged()
        {
            Assert.Equal("Data Source=db;Password=plain",
                ClandestineConfigItem.DecryptConnectionString("Main", "appSettings", Config("plain", "Data Source=db;Password=plain")));
        }

        [Fact]
        public void PasswordPartWithoutEqualsIsDropped()
        {
            Assert.Equal("Data Source=db;",
                ClandestineConfigItem.DecryptConnectionString("Main", "appSettings", Config("encrypted", "Data Source=db;Password123")));
        }

        [Fact]
        public void EmptyConfigThrows()
        {
            Assert.Throws<ArgumentNullException>(() => ClandestineConfigItem.DecryptConnectionString("Main", "appSettings", ""));
        }
    }
}
