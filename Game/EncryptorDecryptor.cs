/*
 * Encrypts and decrypts strings with a repeating key: each character is XORed with a value derived
 * from the current key character and the number of completed passes over the key. The result is
 * written as two symbols from a 64-character alphabet, one per 4-bit half. Instance builds the
 * reverse lookup table once, and DecryptAndBase64 recovers the text only when given the same key
 * used by EncryptAndBase64.
 */
using System.Linq;
using UnityEngine;
using System.Text;

/// <summary>
/// This class offers Encryption/Decryption methods (used for save files for example... to NOT use for server transmission and authentication).
/// The encrypted string is twice the size of the unencrypted one
/// The key as a flexible lenght (depending on the size of the string to encrypt)
/// </summary>
public class EncryptorDecryptor
{
    /// <summary>
    /// Used by both methods whenever the key passed in is null.
    /// </summary>
    private const string DEFAULT_KEY = "REPLACE_WITH_DEFAULT_KEY";

    private const string ENCODE_BASE_64_TABLE = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
    /// <summary>
    /// Maps each alphabet character's code back to its index; codes not in the alphabet stay 0, as
    /// does anything at or above 256 via DecodeBase64Char.
    /// </summary>
    private int[] _decodeBase64Table;

    private EncryptorDecryptor() { }

    private static EncryptorDecryptor _instance = null;
    public static EncryptorDecryptor Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EncryptorDecryptor();
                _instance.init();
            }

            return _instance;
        }
    }

    private void init()
    {
        _decodeBase64Table = new int[256];
        for (int n = 0; n < ENCODE_BASE_64_TABLE.Length; n++)
        {
            char c = ENCODE_BASE_64_TABLE[n];
            _decodeBase64Table[c] = n;
        }
    }

    public string EncryptAndBase64(string stringToEncrypt, string key)
    {
        if (key == null)
            key = DEFAULT_KEY;

        StringBuilder retString = new StringBuilder(string.Empty);

        int keyLength = key.Length;
        int stringLength = stringToEncrypt.Length;
        int currentKeyIndex = 0;
        char offset = (char)0;
        char multiplier = (char)1;

        for (int n = 0; n < stringLength; n++)
        {
            // After each full pass over the key the multiplier grows by 1 and the offset by 7. For
            // key character 'A' (65), the first pass gives 65 and the second gives (65*2+7)%128 =
            // 9. A non-empty key is required for non-empty input, since key[0] is read.
            char mod = (char)((key[currentKeyIndex] * multiplier + offset) % (char)128);

            char c = (char)(stringToEncrypt[n] ^ mod);
            // High nibble first, then low nibble, so only the first 16 alphabet symbols appear;
            // 0x41 becomes 'E' then 'B'.
            retString.Append(ENCODE_BASE_64_TABLE[c >> 4]);
            retString.Append(ENCODE_BASE_64_TABLE[c & (char)15]);

            currentKeyIndex++;
            if (currentKeyIndex >= keyLength)
            {
                currentKeyIndex = 0;
                offset += (char)7;
                multiplier++;
            }
        }

        return retString.ToString();
    }

    public string DecryptAndBase64(string stringToDecrypt, string key)
    {
        if (key == null)
            key = DEFAULT_KEY;

        StringBuilder retString = new StringBuilder(string.Empty);

        int keyLength = key.Length;
        // Symbols are read in pairs; an odd trailing symbol is ignored.
        int l = stringToDecrypt.Length / 2;
        int currentKeyIndex = 0;
        char offset = (char)0;
        char multiplier = (char)1;

        for (int n = 0; n < l; n++)
        {
            char c1 = stringToDecrypt[2 * n];
            char c2 = stringToDecrypt[2 * n + 1];

            char b1 = (char)(DecodeBase64Char(c1) << 4);
            char b2 = (char)DecodeBase64Char(c2);
            char c = (char)(b1 | b2);

            // Same key stream as encryption, advanced the same way, so the XOR restores the
            // original character.
            char mod = (char)((key[currentKeyIndex] * multiplier + offset) % (char)128);

            retString.Append((char)(c ^ mod));

            currentKeyIndex++;
            if (currentKeyIndex >= keyLength)
            {
                currentKeyIndex = 0;
                offset += (char)7;
                multiplier++;
            }

        }

        return retString.ToString();
    }

    private int DecodeBase64Char(char c)
    {
        return c < _decodeBase64Table.Length ? _decodeBase64Table[c] : 0;
    }
}
