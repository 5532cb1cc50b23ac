/// <summary>
/// Two string operations, Encrypt and Decrypt, each taking data and a key string.
/// </summary>
public interface iTEA
{
	string Encrypt(string Data, string Key);
	string Decrypt(string Data, string Key);
}
