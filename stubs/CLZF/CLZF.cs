// Stand-in for the CLZF library: LZF compression and decompression of byte arrays (the usual LZF stream format).
using System;
using System.Collections.Generic;

public static class CLZF
{
	private const int HashLog = 14;
	private const int MaxOffset = 1 << 13;
	private const int MaxLiteral = 1 << 5;
	private const int MaxBackRef = (1 << 8) + (1 << 3);

	public static byte[] Compress(byte[] input)
	{
		var output = new List<byte>();
		var table = new int[1 << HashLog];
		int n = input.Length;
		int ip = 0;
		int lit = 0;
		int ctrlPos = output.Count;
		output.Add(0);

		while (ip < n)
		{
			if (ip < n - 2)
			{
				uint v = (uint)((input[ip] << 16) | (input[ip + 1] << 8) | input[ip + 2]);
				int h = (int)((v * 2654435761u) >> (32 - HashLog));
				int reff = table[h] - 1;
				table[h] = ip + 1;
				int off = ip - reff - 1;
				if (reff >= 0 && off < MaxOffset
					&& input[reff] == input[ip] && input[reff + 1] == input[ip + 1] && input[reff + 2] == input[ip + 2])
				{
					int len = 3;
					int maxLen = Math.Min(MaxBackRef, n - ip);
					while (len < maxLen && input[reff + len] == input[ip + len])
					{
						len++;
					}

					if (lit > 0)
					{
						output[ctrlPos] = (byte)(lit - 1);
					}
					else
					{
						output.RemoveAt(ctrlPos);
					}

					int l = len - 2;
					if (l < 7)
					{
						output.Add((byte)((off >> 8) + (l << 5)));
					}
					else
					{
						output.Add((byte)((off >> 8) + (7 << 5)));
						output.Add((byte)(l - 7));
					}
					output.Add((byte)(off & 0xff));
					ip += len;

					lit = 0;
					ctrlPos = output.Count;
					output.Add(0);
					continue;
				}
			}

			output.Add(input[ip++]);
			lit++;
			if (lit == MaxLiteral)
			{
				output[ctrlPos] = (byte)(lit - 1);
				lit = 0;
				ctrlPos = output.Count;
				output.Add(0);
			}
		}

		if (lit > 0)
		{
			output[ctrlPos] = (byte)(lit - 1);
		}
		else
		{
			output.RemoveAt(ctrlPos);
		}
		return output.ToArray();
	}

	public static byte[] Decompress(byte[] input)
	{
		var output = new List<byte>(input.Length * 2);
		int ip = 0;
		while (ip < input.Length)
		{
			int ctrl = input[ip++];
			if (ctrl < MaxLiteral)
			{
				for (int i = 0; i <= ctrl; i++)
				{
					output.Add(input[ip++]);
				}
			}
			else
			{
				int len = ctrl >> 5;
				if (len == 7)
				{
					len += input[ip++];
				}
				int reff = output.Count - ((ctrl & 0x1f) << 8) - 1 - input[ip++];
				len += 2;
				for (int i = 0; i < len; i++)
				{
					output.Add(output[reff + i]);
				}
			}
		}
		return output.ToArray();
	}
}
