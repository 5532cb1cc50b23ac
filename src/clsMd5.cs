using System;
using System.Text;

/// <summary>
/// Despite the method name, returns an MD5 hash, not reversible data.
/// </summary>
public sealed class clsMd5
{
    public clsMd5() { }
    public string Encrypt(string originalData)
    {
        // Convert the input string to a byte array and compute the hash.
        byte[] byteSourceText;
        byte[] byteHash;
        System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        //get byte array from original string
        byteSourceText = Encoding.Default.GetBytes(originalData);
        byteHash = md5.ComputeHash(byteSourceText);

       // Upper-case hex pairs joined by dashes: 16 bytes give 47 characters.
       return BitConverter.ToString(byteHash);
    }
}
