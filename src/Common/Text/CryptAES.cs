/*
 * Encrypts and decrypts text with AES, using a key and IV that are both derived from a password,
 * and exchanges the ciphertext as Base64. Encrypt turns UTF-8 bytes into AES output (with
 * Aes.Create's default mode and padding) and then into Base64; Decrypt reverses each step. Because
 * key and IV come only from the password and a fixed salt, the same text and password always
 * produce the same ciphertext.
 */
using System.Security.Cryptography;
using System.Text;

namespace Common.Text
{
    /// <summary>
    /// パスワード暗号クラス
    /// </summary>
    class CryptAES
    {
        /// <summary>
        /// 暗号化
        /// </summary>
        /// <param name="sourceString"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string Encrypt(string sourceString, string password)
        {
            // KeySize and BlockSize are in bits, 256 and 128 by default, which is why
            // GenerateKeyFromPassword divides by 8: 32 key bytes and 16 IV bytes.
            Aes aes = Aes.Create();

            // パスワードから共有キーと初期化ベクトルを作成
            GenerateKeyFromPassword(
                password, aes.KeySize, out byte[] key,
                aes.BlockSize, out byte[] iv);
            aes.Key = key;
            aes.IV = iv;

            // 文字列をバイト型配列に変換する
            byte[] strBytes = Encoding.UTF8.GetBytes(sourceString);

            // 対象文字列をセットする
            ICryptoTransform encryptor = aes.CreateEncryptor();
            byte[] encBytes = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            encryptor.Dispose();

            return Convert.ToBase64String(encBytes);
        }

        /// <summary>
        /// 復号化
        /// </summary>
        /// <param name="sourceString"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static string Decrypt(string sourceString, string password)
        {
            Aes aes = Aes.Create();
            // パスワードから共有キーと初期化ベクトルを作成
            GenerateKeyFromPassword(
                password, aes.KeySize, out byte[] key,
                aes.BlockSize, out byte[] iv);
            aes.Key = key;
            aes.IV = iv;

            // 文字列をバイト型配列に変換する
            byte[] strBytes = Convert.FromBase64String(sourceString);

            // 対象文字列をセットする
            ICryptoTransform decryptor = aes.CreateDecryptor();
            // Input that is not Base64 fails earlier, at FromBase64String, with a FormatException.
            // Ciphertext made under another password usually fails here with a
            // CryptographicException.
            byte[] encBytes = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
            decryptor.Dispose();

            return  Encoding.UTF8.GetString(encBytes);
        }

        private static void GenerateKeyFromPassword(
        string password, int keySize, out byte[] key,
        int blockSize, out byte[] iv)
        {
            // saltは固定
            byte[] salt = Encoding.UTF8.GetBytes("saltは必ず8バイト以上");

            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password, salt);
            deriveBytes.IterationCount = 1000;
            // Key and IV come from one continuous derived stream, so the IV is the 16 bytes that
            // follow the key. The fixed salt and 1000 iterations make Encrypt and Decrypt derive
            // identical values.
            key = deriveBytes.GetBytes(keySize / 8);
            iv = deriveBytes.GetBytes(blockSize / 8);
        }
    }

}
