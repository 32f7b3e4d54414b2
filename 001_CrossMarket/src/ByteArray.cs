/*
 * Collects bytes written one at a time into an in-memory stream and hands them all back as a newly
 * allocated array.
 */
using System.IO;

public class ByteArray
{
	private MemoryStream stream;
	private BinaryWriter writer;
	
	public ByteArray()
	{
		stream = new MemoryStream();
		writer = new BinaryWriter(stream);
	}

	public void writeByte(byte value)
	{
		writer.Write(value);
	}
	
	public byte[] GetAllBytes()
	{
		byte[] bytes = new byte[stream.Length];
		
		// Rewinding is needed because every write leaves the position at the end, where a read
		// would copy nothing.
		stream.Position = 0;
		
		stream.Read(bytes, 0, bytes.Length);
		
		return bytes;
	}
	
};
