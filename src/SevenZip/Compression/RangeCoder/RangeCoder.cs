using System.IO;

namespace SevenZip.Compression.RangeCoder
{
	/// <summary>
	/// Range decoder that the bit models read from: Range and Code are the decoder's state, a
	/// byte of Stream is shifted in whenever Range drops below kTopValue.
	/// </summary>
	internal class Decoder
	{
		public const uint kTopValue = 1u << 24;

		public uint Range;

		public uint Code;

		public Stream Stream;
	}

	/// <summary>
	/// Adaptive probability of one bit (out of 2^kNumBitModelTotalBits) that a zero comes next.
	/// </summary>
	internal struct BitDecoder
	{
		public const int kNumBitModelTotalBits = 11;

		public const uint kBitModelTotal = 1u << kNumBitModelTotalBits;

		private const int kNumMoveBits = 5;

		private uint Prob;

		public void Init()
		{
			Prob = kBitModelTotal >> 1;
		}

		public uint Decode(Decoder rangeDecoder)
		{
			uint bound = (rangeDecoder.Range >> kNumBitModelTotalBits) * Prob;
			uint bit;
			if (rangeDecoder.Code < bound)
			{
				rangeDecoder.Range = bound;
				Prob += (kBitModelTotal - Prob) >> kNumMoveBits;
				bit = 0u;
			}
			else
			{
				rangeDecoder.Range -= bound;
				rangeDecoder.Code -= bound;
				Prob -= Prob >> kNumMoveBits;
				bit = 1u;
			}
			if (rangeDecoder.Range < Decoder.kTopValue)
			{
				rangeDecoder.Code = (rangeDecoder.Code << 8) | (byte)rangeDecoder.Stream.ReadByte();
				rangeDecoder.Range <<= 8;
			}
			return bit;
		}
	}
}
