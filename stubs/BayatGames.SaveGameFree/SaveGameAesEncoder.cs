// Stand-in for BayatGames.SaveGameFree.Encoders: the encoder interface and the default encoder, AES
// keyed from the password (PBKDF2 with a random salt; salt and IV are stored before the ciphertext).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BayatGames.SaveGameFree.Encoders
{
    public interface ISaveGameEncoder
    {
        string Encode(string input, string password);
        string Decode(string input, string password);
    }

    public class SaveGameAesEncoder : ISaveGameEncoder
    {
        const int SaltSize = 16, Iterations = 10000;

        static byte[] Key(string password, byte[] salt)
            => Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password ?? ""), salt, Iterations, HashAlgorithmName.SHA256, 32);

        /// <summary>Base64 of salt, IV and the AES-CBC ciphertext of the UTF-8 input.</summary>
        public string Encode(string input, string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            using var aes = Aes.Create();
            aes.Key = Key(password, salt);
            aes.GenerateIV();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(input ?? ""), aes.IV);
            using var output = new MemoryStream();
            output.Write(salt); output.Write(aes.IV); output.Write(cipher);
            return Convert.ToBase64String(output.ToArray());
        }

        public string Decode(string input, string password)
        {
            byte[] data = Convert.FromBase64String(input);
            using var aes = Aes.Create();
            int ivSize = aes.BlockSize / 8;
            if (data.Length < SaltSize + ivSize) throw new CryptographicException("Encoded data is too short.");
            aes.Key = Key(password, data.AsSpan(0, SaltSize).ToArray());
            byte[] iv = data.AsSpan(SaltSize, ivSize).ToArray();
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(SaltSize + ivSize), iv));
        }
    }
}
