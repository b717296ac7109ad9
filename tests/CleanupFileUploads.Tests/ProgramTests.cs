using System;
using System.IO;
using System.Reflection;
using CleanupFileUploadsNetFx;
using Xunit;

namespace CleanupFileUploads.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void PrintsDecryptedConnectionString()
        {
            var path = Path.GetTempFileName();
            var output = new StringWriter();
            var console = Console.Out;
            try
            {
                File.WriteAllText(path, ClandestineConfigItemTests.Config("encrypted", "Data Source=db;Password=" + DataProtection.Encrypt("pw")));
                Console.SetOut(output);
                var result = Assembly.Load("CleanupFileUploads").EntryPoint.Invoke(null, new object[] { new[] { path, "Main" } });
                Assert.Equal(0, result);
            }
            finally
            {
                Console.SetOut(console);
                File.Delete(path);
            }
            Assert.Equal("Data Source=db;Password=pw;" + Environment.NewLine, output.ToString());
        }
    }
}
