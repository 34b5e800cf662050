/*
 * Checks that two encodings round-trip: EncodeData and DecodeData on a connection string, and
 * SpineEncrypt and SpineDecrypt on a company code under a key from getHashKey. Each test also
 * asserts that the encoded text differs from its input.
 */
using SylaTec;
using Xunit;

namespace AlreRex.Tests
{
    /// <summary>The encodings that sign-in, the session and the connection string rest on.</summary>
    public class GlobalFunctionsTests
    {
        [Fact]
        public void ConnectionStringSurvivesEncodeThenDecode()
        {
            string conn = "Data Source=127.0.0.1,14330;Initial Catalog=SpinePay;User ID=sa;Password=x;Encrypt=false";
            string encoded = GlobalFunctions.EncodeData(conn);
            Assert.NotEqual(conn, encoded);
            Assert.Equal(conn, GlobalFunctions.DecodeData(encoded));
        }

        [Fact]
        public void CompanyCodeSurvivesSpineEncryptThenDecrypt()
        {
            // The same key array is used in both directions.
            byte[] key = GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT);
            string encrypted = GlobalFunctions.SpineEncrypt(key, "SPINE01");
            Assert.NotEqual("SPINE01", encrypted);
            Assert.Equal("SPINE01", GlobalFunctions.SpineDecrypt(key, encrypted));
        }
    }
}
