using System;
using System.IO;
using System.Security.Cryptography;
using Encrypt_Decrypt;
using Xunit;

namespace Tests
{
    public class CryptionTests
    {
        const string Text = "Grüße aus Köln, ça va? Ελληνικά";

        [Fact]
        public void TextComesBackFromTheFileOfThreeBase64Lines()
        {
            string file = Path.GetTempFileName();

            Cryption.Encrypt(Text, file);

            string[] lines = File.ReadAllText(file).Split('\n');
            Assert.Equal(3, lines.Length);
            Assert.Equal("0123456789012345", System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(lines[0].Trim())));
            Assert.Equal(16, Convert.FromBase64String(lines[1].Trim()).Length);
            Assert.Equal(48, Convert.FromBase64String(lines[2]).Length);
            Assert.Equal(Text, new StreamReader(Cryption.Decrypt(file)).ReadToEnd());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AnAlteredOrCutEncryptedPartThrows(bool altered)
        {
            string file = Path.GetTempFileName();
            Cryption.Encrypt(Text, file);
            string[] lines = File.ReadAllText(file).Split('\n');
            byte[] data = Convert.FromBase64String(lines[2]);
            if (altered)
                data[data.Length - 17] ^= 1; // changes the padding of the last block
            else
                Array.Resize(ref data, data.Length - 3);
            lines[2] = Convert.ToBase64String(data);
            File.WriteAllText(file, string.Join("\n", lines));

            Assert.Throws<CryptographicException>(() => Cryption.Decrypt(file));
        }
    }
}
