/*
 * Checks that AESCryption round-trips Japanese text through a cipher that differs from the input,
 * and that Decrypt of text that is not a cipher gives an empty string instead of throwing.
 */
using ScribeAssistEntitlementManagement.Utilities;
using Xunit;

namespace ScribeAssistEntitlementManagement.Tests
{
    public class AESCryptionTests
    {
        [Fact]
        public void EncryptThenDecryptGivesTheTextBack()
        {
            var cipher = AESCryption.Encrypt("パスワード123");

            Assert.NotEqual("パスワード123", cipher);
            Assert.Equal("パスワード123", AESCryption.Decrypt(cipher));
        }

        [Fact]
        public void DecryptOfSomethingThatIsNoCipherGivesEmpty()
        {
            Assert.Equal("", AESCryption.Decrypt("not a cipher"));
        }
    }
}
