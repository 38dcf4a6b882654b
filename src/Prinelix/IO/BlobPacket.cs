/*
 * Packs named byte payloads into one binary record, compresses it with GZip, and reverses both
 * steps on load. AddPayloadEntry fills the set. Serialize writes the packet name, then the entry
 * count, then each entry as a name followed by length-prefixed bytes. Deserialize decompresses and
 * reads that same layout in the same order. WriteString and ReadString must stay paired, because
 * each string is preceded by a presence flag.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Prinelix.Utilities;


namespace Prinelix.IO
{
	[System.Serializable]
	public struct BlobPacketPayload
	{
		public string Name;
		/// <summary>
		/// May be null; it is written as length -1 and read back as null.
		/// </summary>
		public byte[] Data;

		public BlobPacketPayload(string name, byte[] data)
		{
			Name = name;
			Data = data;
		}
	}

	[System.Serializable]
	public class BlobPacket
	{
		private readonly string _name;
		public string Name => _name;
		public IEnumerable<BlobPacketPayload> PayloadEntries => _payloadEntries;

		/// <summary>
		/// Names are kept unique by the check in AddPayloadEntry, not by the set itself. The set's
		/// struct equality also compares the Data array by reference.
		/// </summary>
		private readonly HashSet<BlobPacketPayload> _payloadEntries = new HashSet<BlobPacketPayload>();

		public BlobPacket(string name) => _name = name;

		public bool AddPayloadEntry(string name, byte[] data)
		{
			// The duplicate check below compares this sanitized form, so two raw names that
			// sanitize to the same text count as duplicates and the second returns false.
			string entryName = Path.Sanitize(name);

			// Check if any other blob entry with the same name was already added
			// since we want to be sure all file names are unique.
			if (_payloadEntries.Any(file => file.Name == entryName))
			{
				return false;
			}

			return _payloadEntries.Add(new BlobPacketPayload(entryName, data));
		}

		public byte[] Serialize()
		{
			using (MemoryStream writeStream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(writeStream, Encoding.UTF8, true))
				{
					WriteString(writer, _name);
					// The count is an Int32 written before the entries, and Deserialize loops
					// exactly that many times.
					writer.Write(_payloadEntries.Count);

					foreach (BlobPacketPayload entry in _payloadEntries)
					{
						WriteString(writer, entry.Name);

						if (entry.Data == null)
						{
							// Any negative length reads back as null, so an empty array (length 0)
							// stays distinct from a null payload.
							writer.Write(-1);
						}
						else
						{
							writer.Write(entry.Data.Length);
							writer.Write(entry.Data);
						}
					}
				}

				writeStream.Flush();
				writeStream.Seek(0, SeekOrigin.Begin);

				byte[] unzippedData = writeStream.GetBuffer();
				byte[] zippedData;

				using (MemoryStream zippedStream = new MemoryStream())
				{
					using (GZipStream zipper = new GZipStream(zippedStream, CompressionMode.Compress))
					{
						zipper.Write(unzippedData, 0, unzippedData.Length);
					}

					zippedData = zippedStream.ToArray();
				}

				return zippedData;
			}
		}


		public static BlobPacket Deserialize(byte[] bytes)
		{
			BlobPacket result;
			using (MemoryStream readStreamSmall = new MemoryStream(bytes))
			{
				byte[] bytesLarger;
				using (MemoryStream bigStreamOut = new MemoryStream(readStreamSmall.ToArray()))
				{
					using (GZipStream bigStreamIn = new GZipStream(bigStreamOut, CompressionMode.Decompress))
					{
						using (MemoryStream outputStream = new MemoryStream())
						{
							bigStreamIn.CopyTo(outputStream);
							bytesLarger = outputStream.ToArray();
						}
					}
				}

				using (MemoryStream readStreamLarger = new MemoryStream(bytesLarger))
				{
					using (BinaryReader reader = new BinaryReader(readStreamLarger, Encoding.UTF8))
					{
						result = new BlobPacket(ReadString(reader));
						int count = reader.ReadInt32();

						for (int i = 0; i < count; i++)
						{
							string entryName = ReadString(reader);
							int length = reader.ReadInt32();

							// Rejects a length larger than the bytes left in the decompressed
							// stream. Negative lengths pass this check and become null below.
							if (length > readStreamLarger.Length - readStreamLarger.Position)
							{
								throw new InvalidDataException("Blob packet payload is truncated.");
							}

							byte[] data = length < 0 ? null : reader.ReadBytes(length);
							result._payloadEntries.Add(new BlobPacketPayload(entryName, data));
						}
					}
				}
			}

			return result;
		}

		private static void WriteString(BinaryWriter writer, string value)
		{
			// The presence flag lets a null name survive the round trip.
			// BinaryWriter.Write(string) adds its own length prefix before the UTF-8 text.
			writer.Write(value != null);

			if (value != null)
			{
				writer.Write(value);
			}
		}

		private static string ReadString(BinaryReader reader)
		{
			return reader.ReadBoolean() ? reader.ReadString() : null;
		}
	}
}
