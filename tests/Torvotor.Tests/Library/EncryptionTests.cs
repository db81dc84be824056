/*
 * Round-trip checks for two string encryption helpers: the Base64 output must differ from the
 * input and decrypt back to it. The first helper takes its key on each call; the second is a
 * shared instance.
 */
using Torvotor.Common.Encryption;
using Xunit;

namespace Torvotor.Tests.Library
{
    public class EncryptionTests
    {
        [Fact]
        public void TinyEncryptionRoundTrip()
        {
            string text = "pa55word!";
            TinyEncription tea = new TinyEncription();
            string encrypted = tea.EncryptToBase64(text, "secret");
            Assert.NotEqual(text, encrypted);
            Assert.Equal(text, tea.DecryptFromBase64(encrypted, "secret"));
        }

        [Fact]
        public void TripleDESRoundTrip()
        {
            string encrypted = TripleDESEncrypterManager.Instance.EncryptToBase64("técnico 42");
            Assert.Equal("técnico 42", TripleDESEncrypterManager.Instance.DecryptFromBase64(encrypted));
            // Three bytes that encryption never produced must make DecryptData throw
            // EncryptionException.
            Assert.Throws<EncryptionException>(() => TripleDESEncrypterManager.Instance.DecryptData(new byte[] { 1, 2, 3 }));
        }
    }
}
