namespace SevenZip.Compression.RangeCoder
{
	/// <summary>
	/// Binary tree of bit models: node 1 is the root and node n has children 2n and 2n+1, so
	/// Models[0] is never used.
	/// </summary>
	internal struct BitTreeDecoder
	{
		private BitDecoder[] Models;

		private int NumBitLevels;

		public BitTreeDecoder(int numBitLevels)
		{
			NumBitLevels = numBitLevels;
			Models = new BitDecoder[1 << numBitLevels];
		}

		public void Init()
		{
			for (uint num = 1u; num < 1 << NumBitLevels; num++)
			{
				Models[num].Init();
			}
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint num = 1u;
			for (int numBitLevels = NumBitLevels; numBitLevels > 0; numBitLevels--)
			{
				num = (num << 1) + Models[num].Decode(rangeDecoder);
			}
			// num starts at 1 and gains one bit per level, so it ends in [2^N, 2^(N+1)).
			// Subtracting 2^N leaves the N-bit symbol; with N=3 and num=13, the result is 5.
			return num - (uint)(1 << NumBitLevels);
		}

		public uint ReverseDecode(Decoder rangeDecoder)
		{
			uint num = 1u;
			uint num2 = 0u;
			for (int i = 0; i < NumBitLevels; i++)
			{
				uint num3 = Models[num].Decode(rangeDecoder);
				num <<= 1;
				num += num3;
				// Reverse order: the first decoded bit becomes the least significant bit of the
				// result.
				num2 |= num3 << i;
			}
			return num2;
		}

		public static uint ReverseDecode(BitDecoder[] Models, uint startIndex, Decoder rangeDecoder, int NumBitLevels)
		{
			uint num = 1u;
			uint num2 = 0u;
			for (int i = 0; i < NumBitLevels; i++)
			{
				uint num3 = Models[startIndex + num].Decode(rangeDecoder);
				num <<= 1;
				num += num3;
				num2 |= num3 << i;
			}
			return num2;
		}
	}
}
