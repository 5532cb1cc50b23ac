using System;
using System.Text;

public class HexEncoding
{
	// Parses pairs of hex digits; characters that are not hex digits are skipped and counted in
	// discarded, and so is a last unpaired digit.
	public static byte[] GetBytes(string hexString, out int discarded)
	{
		discarded = 0;
		StringBuilder digits = new StringBuilder();
		foreach(char c in hexString)
		{
			if(Uri.IsHexDigit(c))
				digits.Append(c);
			else
				discarded++;
		}
		if(digits.Length % 2 != 0)
		{
			discarded++;
			digits.Length--;
		}

		byte[] bytes = new byte[digits.Length / 2];
		for(int i = 0; i < bytes.Length; i++)
		{
			bytes[i] = Convert.ToByte(digits.ToString(i * 2, 2), 16);
		}
		return bytes;
	}
}
