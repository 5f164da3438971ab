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
			for (uint i = 1u; i < 1 << NumBitLevels; i++)
			{
				Models[i].Init();
			}
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint index = 1u;
			for (int bitIndex = NumBitLevels; bitIndex > 0; bitIndex--)
			{
				index = (index << 1) + Models[index].Decode(rangeDecoder);
			}
			// index starts at 1 and gains one bit per level, so it ends in [2^N, 2^(N+1)).
			// Subtracting 2^N leaves the N-bit symbol; with N=3 and index=13, the result is 5.
			return index - (uint)(1 << NumBitLevels);
		}

		public uint ReverseDecode(Decoder rangeDecoder)
		{
			uint index = 1u;
			uint symbol = 0u;
			for (int i = 0; i < NumBitLevels; i++)
			{
				uint bit = Models[index].Decode(rangeDecoder);
				index <<= 1;
				index += bit;
				// Reverse order: the first decoded bit becomes the least significant bit of the
				// result.
				symbol |= bit << i;
			}
			return symbol;
		}

		public static uint ReverseDecode(BitDecoder[] models, uint startIndex, Decoder rangeDecoder, int numBitLevels)
		{
			uint index = 1u;
			uint symbol = 0u;
			for (int i = 0; i < numBitLevels; i++)
			{
				uint bit = models[startIndex + index].Decode(rangeDecoder);
				index <<= 1;
				index += bit;
				symbol |= bit << i;
			}
			return symbol;
		}
	}
}
