using System.Security.Cryptography;
using System.Text;

public class Cipher
{
    /// <summary>
    /// MD5 of the UTF-8 bytes of text, as 32 lower-case hex digits.
    /// </summary>
    public static string EncryptMD5(string text)
    {
        byte[] hash;
        using (MD5 md5 = MD5.Create())
        {
            hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
        }
        StringBuilder sb = new StringBuilder(hash.Length * 2);
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("x2"));
        }
        return sb.ToString();
    }
}
