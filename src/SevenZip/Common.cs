/*
 * Declares the shared coder contracts: property ids passed beside an object array of values, a
 * progress callback that takes input and output byte counts, stream-to-stream coding, and writing
 * or reading property bytes.
 */
using System;
using System.IO;
namespace SevenZip
{
	public enum CoderPropID
	{
		/// <summary>
		/// DefaultProp is pinned to 0, so EndMarker comes out at 14, and inserting a member shifts
		/// every later value.
		/// </summary>
		DefaultProp = 0,
		DictionarySize,
		UsedMemorySize,
		Order,
		BlockSize,
		PosStateBits, 
		LitContextBits,
		LitPosBits,
		NumFastBytes,
		MatchFinder,
		MatchFinderCycles,
		NumPasses,
		Algorithm,
		NumThreads,
		EndMarker
	};
	public interface ICodeProgress
	{
		void SetProgress(Int64 inSize, Int64 outSize);
	};
	
	public interface ICoder
	{
		void Code(Stream inStream, Stream outStream, 
			Int64 inSize, Int64 outSize, ICodeProgress progress);
	};
	
	public interface ISetCoderProperties
	{
		void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
	};
	
	public interface IWriteCoderProperties
	{
		void WriteCoderProperties(Stream outStream);
	}
	
	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}
}
