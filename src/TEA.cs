// Tiny Encryption Algorithm

using System;
using System.Text;

/// <summary>
/// Block cipher over 8-byte blocks with a 128-bit key. The key is made from the hex MD5 text of the
/// passphrase. Ciphertext travels as lowercase hex, two characters per byte.
/// </summary>
public sealed class TEA : iTEA
{ 
	
	#region Method_Public
	/// <summary>
	/// Turns the string into ASCII bytes, pads it with zero bytes to a multiple of 8, and enciphers
	/// each block as two little-endian uints. Any exception is logged, and an empty string is
	/// returned.
	/// </summary>
	public string Encrypt(string Data, string Key)
	{
		try
		{
			clsMd5 oMD5Key = new clsMd5();
			
			uint[] encK = FormatKey(oMD5Key.Encrypt(Key));
			byte[] encData = Encoding.ASCII.GetBytes(Data);
			
			if(encData.Length % 8 != 0) //8BYTE
			{
				int newSize = encData.Length;
                // This steps up to the next multiple of 8. For example, 13 bytes become 16, and
                // the three new bytes are zero from ReDimPreserve.
                for(; (newSize % 8) != 0; newSize++);
				encData = (byte[])ArrayHelper.ReDimPreserve(encData, newSize);
			}

			string cipherText = string.Empty;
			uint[] v = new uint[2];
			for(int cnt = 0;cnt < encData.Length;cnt += 8)
			{
				v[0] = ConvertBytesToUInt(encData[cnt], encData[cnt+1], encData[cnt+2], encData[cnt+3]); //8BYTE
				v[1] = ConvertBytesToUInt(encData[cnt+4], encData[cnt+5], encData[cnt+6], encData[cnt+7]);
				
				code(v, encK);
				
				// Each block adds 16 hex characters, so a 13-character input gives 32.
				cipherText += ConvertUIntToHexString(v[0]) + ConvertUIntToHexString(v[1]);
			}
		
			return cipherText;
		}
		catch(Exception e)
		{
			UnityEngine.Debug.LogError(e.Message);
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Reverses Encrypt. It turns the hex into bytes, deciphers each 8-byte block, and maps each
	/// byte back to a char.
	/// </summary>
	public string Decrypt(string Data, string Key)
	{
		try
		{
			clsMd5 oMD5Key = new clsMd5();
			
			uint[] decK = FormatKey(oMD5Key.Encrypt(Key));
			int byteCount = 0;
			byte[] decData = HexEncoding.GetBytes(Data, out byteCount);
			
			if(decData.Length % 8 != 0)
			{
				int newSize = decData.Length;
                for(; (newSize % 8) != 0; newSize++);
				decData = (byte[])ArrayHelper.ReDimPreserve(decData, newSize);
			}

			string plainText = string.Empty;
			uint[] v = new uint[2];
			for(int cnt = 0;cnt < decData.Length;cnt += 8) //8BYTE
			{
				v[0] = ConvertBytesToUInt(decData[cnt], decData[cnt+1], decData[cnt+2], decData[cnt+3]); //8BYTE
				v[1] = ConvertBytesToUInt(decData[cnt+4], decData[cnt+5], decData[cnt+6], decData[cnt+7]);
				decode(v, decK);
				plainText += ConvertUIntToString(v[0]) + ConvertUIntToString(v[1]);
			}
				
			// Removing "\0" strips the zero padding that Encrypt added. It also removes any NUL
			// characters that were in the original text.
			return plainText.Replace("\0",string.Empty);
		}
		catch(Exception e)
		{
			UnityEngine.Debug.LogError(e.Message);
			return string.Empty;
		}
	}
	#endregion

	#region Method_Private
	/// <summary>
	/// Runs eight rounds. sum grows by delta until it equals delta*8 in wrapping uint arithmetic,
	/// which happens after exactly eight steps because delta is odd.
	/// </summary>
	void code(uint[] v, uint[] k) 
	{ 
		uint y = v[0];
		uint z = v[1]; 
		uint sum = 0; 
		uint delta = 0x9e3779b9; 
		uint n = delta * 8; 
		
		while(sum != n) 
		{ 
			// Because + binds tighter than ^, this computes ((z<<4 ^ z>>5) + z) XOR (sum + key
			// word). The key word is chosen by the low two bits of sum.
			y += (z << 4 ^ z >> 5) + z ^ sum + k[sum & 3]; 
			sum += delta; 
			z += (y << 4 ^ y >> 5) + y ^ sum + k[sum >> 11 & 3]; 
		} 
		
		v[0] = y; 
		v[1] = z; 
	} 

	/// <summary>
	/// Undoes code by running the same rounds in reverse. n starts at delta*8 and drops by delta
	/// until it reaches 0, and the key indexing matches code at each step.
	/// </summary>
	void decode(uint[] v, uint[] k) 
	{ 
		uint y = v[0]; 
		uint z = v[1]; 
		uint delta = 0x9e3779b9; 
		uint n = delta * 8; 
		
		while(n > 0)
		{ 
			// The z step is undone first, using the sum value from after the increment, mirroring
			// the order in code.
			z -= (y << 4 ^ y >> 5) + y ^ n + k[n >> 11 & 3]; 
			n -= delta;
			y -= (z << 4 ^ z >> 5) + z ^ n + k[n & 3]; 
		} 
		
		v[0] = y; 
		v[1] = z; 
	} 
	
	string ConvertUIntToString(uint Input)
	{
		StringBuilder sOutput = new StringBuilder();
		// The low byte comes first, so the four chars come out in the same little-endian order
		// that ConvertBytesToUInt read them.
		sOutput.Append((char) (Input & 0xff));
		sOutput.Append((char) ((Input >> 8) & 0xff));
		sOutput.Append((char) ((Input >> 16) & 0xff));
		sOutput.Append((char) ((Input >> 24) & 0xff));
		return sOutput.ToString();
	}
	
	string ConvertUIntToHexString(uint Input)
	{
		StringBuilder sOutput = new StringBuilder();
		sOutput.Append(ConvertByteToHex((byte) (Input & 0xff)));
		sOutput.Append(ConvertByteToHex((byte) ((Input >> 8) & 0xff)));
		sOutput.Append(ConvertByteToHex((byte) ((Input >> 16) & 0xff)));
		sOutput.Append(ConvertByteToHex((byte) ((Input >> 24) & 0xff)));
		return sOutput.ToString();
	}
	
	string ConvertByteToHex(byte bByte)
	{
		string sOutput = string.Empty;
		int convertByte = bByte;
		// Formats the byte as two lowercase hex digits. For example, 10 becomes "0a".
		sOutput += string.Format("{0:x2}",Convert.ToUInt32(convertByte.ToString()));
		return sOutput;
	}
	
	uint ConvertStringToUInt_OLD(string Input)
	{
		uint iOutput = Input[0];
		iOutput += ((uint) Input[1] << 8);
		iOutput += ((uint) Input[2] << 16);
		iOutput += ((uint) Input[3] << 24);
		return iOutput;
	}
	
	uint ConvertHexStringToUInt(string Input)
	{
		int byteCount = 0;
		byte[] hexByte = HexEncoding.GetBytes(Input, out byteCount);
		
		uint iOutput = hexByte[0];
		iOutput += ((uint) hexByte[1] << 8);
		iOutput += ((uint) hexByte[2] << 16);
		iOutput += ((uint) hexByte[3] << 24);
		return iOutput;
	}

	/// <summary>
	/// Packs the four bytes little-endian: a is the lowest byte and d the highest. For example,
	/// 1,0,0,0 gives 1.
	/// </summary>
	uint ConvertBytesToUInt(byte a, byte b, byte c, byte d)
	{
		uint iOutput;
		iOutput = a;
		iOutput += (uint) b << 8;
		iOutput += (uint) c << 16;
		iOutput += (uint) d << 24;

		return iOutput;
	}
	
	uint[] FormatKey(string Key)
	{
		if(Key.Length == 0)
			throw new ArgumentException("Key must be between 1 and 16 characters in length");
		
		// Removes the dashes from the dashed hex hash text so that only hex digits remain. It then
		// pads or cuts the result to exactly 32 characters, which gives four 8-character chunks.
		Key = Key.Replace("-",string.Empty);
        Key = Key.PadRight(32, ' ').Substring(0, 32);
		uint[] OutputKey = new uint[4];
		int uintCount = 0;
	
		for(int cnt = 0; cnt < Key.Length; cnt = cnt + 8)
		{
			// Each 8-hex-digit chunk becomes one key word, read little-endian from its four bytes.
			OutputKey[uintCount++] = ConvertHexStringToUInt(Key.Substring(cnt, 8));
		}
			
		return OutputKey;
	}	
	#endregion
}
