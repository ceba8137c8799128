using System;
using IXREFEN.ALRAVIA.Shared;
using Xunit;

namespace IXREFEN.ALRAVIA.Tests
{
    public class PasswordTests
    {
        [Fact]
        public void EncryptedTextDecryptsToThePlainTextAndSurvivesACopy()
        {
            Password password = new Password("s3cret ü");
            Assert.NotEqual("s3cret ü", password.EncryptedText);
            Assert.Equal("s3cret ü", password.getDecryptedText());

            // the settings file keeps only EncryptedText
            Password copy = new Password();
            copy.EncryptedText = password.EncryptedText;
            Assert.Equal("s3cret ü", copy.getDecryptedText());
            Assert.Equal("", new Password("").getDecryptedText());

            // the empty key opens neither the text nor a copy of it, but text written under it still reads
            Password emptyKey = new Password("", "");
            emptyKey.EncryptedText = password.EncryptedText;
            Assert.NotEqual("s3cret ü", SafeDecrypt(emptyKey));
            copy.EncryptedText = new Password("s3cret ü", "").EncryptedText;
            Assert.Equal("s3cret ü", copy.getDecryptedText());
        }

        [Fact]
        public void KeyedPasswordDecryptsOnlyWithItsKey()
        {
            Password keyed = new Password("s3cret", "key");
            Assert.Equal("s3cret", keyed.getDecryptedText());
            Password other = new Password();
            other.EncryptedText = keyed.EncryptedText;
            Assert.NotEqual("s3cret", SafeDecrypt(other));
        }

        [Fact]
        public void EqualsComparesPlainTexts()
        {
            Password password = new Password("abc");
            Assert.True(password.Equals("abc"));
            Assert.False(password.Equals("abd"));
            Assert.True(password.Equals(new Password("abc")));
            Assert.False(password.Equals(new Password("ab")));
            Assert.False(password.Equals(null));
            Assert.Throws<Exception>(() => password.Equals(42));
        }

        private static string SafeDecrypt(Password password)
        {
            try { return password.getDecryptedText(); }
            catch (Exception) { return null; }
        }
    }
}
