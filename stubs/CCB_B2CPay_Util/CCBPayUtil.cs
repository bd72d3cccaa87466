// Stand-in for the bank's CCB_B2CPay_Util library, which can't be had here. Its own scheme, not the
// bank's: the parameter string is sealed with AES-GCM under SHA-256(merchant key), so whoever holds
// the key can open it and see whether it was altered. The text is Base64url (no '+', '/' or '='),
// so it survives being put unencoded into a form body.
using System;
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;

namespace CCB_B2CPay_Util
{
    public class CCBPayUtil
    {
        /// <summary>
        /// Seals param with merchantKey: Base64url of nonce (12 bytes) + ciphertext + tag (16 bytes).
        /// </summary>
        public string makeCCBParam(string param, string merchantKey)
        {
            byte[] plain = Encoding.UTF8.GetBytes(param);
            byte[] sealedText = new byte[12 + plain.Length + 16];
            RandomNumberGenerator.Fill(sealedText.AsSpan(0, 12));
            using (AesGcm aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(merchantKey)), 16))
            {
                aes.Encrypt(sealedText.AsSpan(0, 12), plain, sealedText.AsSpan(12, plain.Length), sealedText.AsSpan(12 + plain.Length));
            }
            return Base64Url.EncodeToString(sealedText);
        }
    }
}
