/*
 * Gathers the extension helpers the multiplayer layer relies on. They cover game mode and state
 * tests, and mapping well-known scene containers to compact ids and back. They produce
 * gzip-compressed byte forms of JSON data, world bundles and terrain maps, and read, write and
 * merge JObject trees by path. They also build session codes that carry a region, keep a lookup
 * table that snaps 16-bit values to ones that survive a float round trip, and read and write
 * UdpPacket vectors, ids, saveable prefabs, rigidbodies and colliders. Each packet writer has a
 * matching reader that must consume the same fields in the same order, so a change to one side
 * needs the same change on the other. The compress-stable table stays all zeros until
 * InitializeCompressStableValues runs.
 */
using System.Text;

using UnityEngine;

using UdpKit;

using Photon.Bolt.Utils;

using Prinelix;
using Prinelix.Serialization.Json;
using Prinelix.Terrain;
using Bundle = Prinelix.Terrain.World.Bundle;
using Prinelix.Utilities;

namespace Renmelia
{
	public static class MPExtensions
	{
		public static void SetTransformCloseTo(this IPlayer player, IPlayer other)
		{
			// Places the player 0.7 units along the other's right axis and copies its facing, so
			// the two stand side by side rather than on the same spot.
			player.transform.position = other.transform.position + (other.transform.right * 0.7f);
			player.transform.rotation = other.transform.rotation;
		}

		public static MultiplayerTokens.Session GetToken(this UdpSession session)
		{
			// Returns null instead of throwing in several cases: a non-Photon session, a missing
			// token or one of another type, a token built for a different multiplayer version or
			// platform, or any exception while the token is read.
			if(session.Source != UdpSessionSource.Photon)
				return null;

			try
			{
				// Check packaged token.
				var packaged = BoltUtils.GetProtocolToken(session) as MultiplayerTokens.Session;

				// Check if from the wrong version.
				if(null == packaged || packaged.Version != BuildInformation.MultiplayerVersion || packaged.Platform != MultiplayerTokens.Session.GetPlatform())
					return null;

				return packaged;
			}
			catch(System.Exception)
			{
				return null;
			}
		}

		public static string ToStringSafe(this object o)
		{
			// Gives the text "null" for a null reference or a destroyed Unity object, so building
			// log text never throws on them.
			return (!o.IsNullOrDestroyed()) ? o.ToString() : "null";
		}

		public static string GetDisplayNameSafe(this IDisplayableStorable b)
		{
			return (!b.IsNullOrDestroyed()) ? b.GetDisplayName() : "null";
		}

		//
		// GameMode
		//
		public static bool IsMultiplayer(this GameMode mode) { return mode == GameMode.MultiplayerServer || mode == GameMode.MultiplayerClient; }
		public static bool IsClient(this GameMode mode) { return mode == GameMode.MultiplayerClient; }
		/// <summary>
		/// True for every mode except MultiplayerClient, so single player and all local coop modes
		/// count as master as well.
		/// </summary>
		public static bool IsMaster(this GameMode mode) { return IsClient(mode) == false; }
		public static bool IsServer(this GameMode mode) { return mode == GameMode.MultiplayerServer; }
		/// <summary>
		/// Any mode other than SinglePlayer counts, both local and online.
		/// </summary>
		public static bool IsCoop(this GameMode mode) { return mode != GameMode.SinglePlayer; }
		public static bool IsLocalCoop(this GameMode mode) { return mode == GameMode.LocalCoop2P || mode == GameMode.LocalCoop3P || mode == GameMode.LocalCoop4P; }
		public static bool IsSinglePlayer(this GameMode mode) { return mode == GameMode.SinglePlayer; }
		public static int GetPlayersCount(this GameMode mode)
		{
			// Online server and client count as two players in total, local coop modes by their
			// number, and any other mode as one.
			switch(mode)
			{
				case GameMode.LocalCoop2P:
				case GameMode.MultiplayerServer:
				case GameMode.MultiplayerClient:
					return 2;
				case GameMode.LocalCoop3P:
					return 3;
				case GameMode.LocalCoop4P:
					return 4;
				default:
					return 1;
			}
		}
		public static int GetLocalPlayersCount(this GameMode mode)
		{
			// Unlike GetPlayersCount, the online modes fall to the default here, giving one local
			// player per machine.
			switch(mode)
			{
				case GameMode.LocalCoop2P:
					return 2;
				case GameMode.LocalCoop3P:
					return 3;
				case GameMode.LocalCoop4P:
					return 4;
				default:
					return 1;
			}
		}

		//
		// GameState
		//
		public static bool IsGame(this GameState state) { return state == GameState.Game || state == GameState.GamePaused; }
		/// <summary>
		/// Both checks include their paused variants, so a paused game still counts as game and not
		/// as menu.
		/// </summary>
		public static bool IsMenu(this GameState state) { return state == GameState.Menu || state == GameState.MenuPaused; }

		//
		// TransformId
		//
		public static TransformId GetTransfromId(this Transform transform)
		{
			// Turns a container transform into a compact id. The received-entities root, the save
			// container and the inspection manager get fixed ids, the save container of zone i
			// gets Zones + i, and anything else is Unknown. GetTransfrom performs the reverse
			// mapping.
			if(transform.IsNullOrDestroyed())
				return TransformId.Null;
			else if(transform == MultiplayerMng.ReceivedEntities)
				return TransformId.ReceivedEntities;
			else if(transform == Prinelix.Singleton<StrandedWorld>.Instance?.SaveDynamicContainer)
				return TransformId.SaveContainer;
			else if(transform == Prinelix.Singleton<PiscusInspectionManager>.Instance?.transform)
				return TransformId.PiscusManager;

			// Zones are checked last, and only when the world and its zone array exist; the byte
			// counter is added to Zones, so zone 3 maps to TransformId.Zones + 3.
			if (!Prinelix.Singleton<StrandedWorld>.Instance.IsNullOrDestroyed() && !Prinelix.Singleton<StrandedWorld>.Instance.Zones.IsNullOrDestroyed())
			{
				for (byte i = 0; i < Prinelix.Singleton<StrandedWorld>.Instance.Zones.Length; i++)
				{
					if (transform == Prinelix.Singleton<StrandedWorld>.Instance.Zones[i].SaveContainer)
					{
						return (TransformId)(TransformId.Zones + i);
					}
				}
			}

			return TransformId.Unknown;
		}

		public static Transform GetTransfrom(this TransformId containerId)
		{
			switch (containerId)
			{
				case TransformId.Unknown: return null;
				case TransformId.Null: return null;
				case TransformId.ReceivedEntities: return MultiplayerMng.ReceivedEntities;
				case TransformId.SaveContainer: return Prinelix.Singleton<StrandedWorld>.Instance.SaveDynamicContainer;
				case TransformId.PiscusManager: return Prinelix.Singleton<PiscusInspectionManager>.Instance.transform;
				// Every id not matched above is read as a zone offset, so Zones + 3 gives the save
				// container of zone index 3.
				default: return Prinelix.Singleton<StrandedWorld>.Instance.Zones[containerId - TransformId.Zones].SaveContainer;
			}
		}

		public static bool IsValid(this TransformId transformId)
		{
			// Null counts as valid here; only Unknown is rejected.
			return transformId != TransformId.Unknown;
		}

		public static bool IsUnknown(this TransformId transformId)
		{
			return transformId == TransformId.Unknown;
		}

		//
		// Transform Path
		//
		public static string GetPath(this Transform transform)
		{
			// A null or destroyed transform gives an empty string.
			if(transform.IsNullOrDestroyed())
				return string.Empty;

			// Add path for unparented transforms.
			StringBuilder builder = new StringBuilder();
			builder.Append(transform.gameObject.name);
			// Walks up to the root, prepending each parent's name and a slash, so leaf C under B
			// under A yields "A/B/C".
			for(var parent = transform.parent; !parent.IsNullOrDestroyed(); parent = parent.parent)
			{
				builder.Insert(0, "/");
				builder.Insert(0, parent.gameObject.name);
			}
			return builder.ToString();
		}

		//
		// Matrix4x4 extractors methods
		//
		public static Quaternion ExtractRotation(this Matrix4x4 matrix)
		{
			// Column 2 of the matrix holds the forward axis and column 1 the up axis; LookRotation
			// rebuilds the rotation from these two directions.
			Vector3 forward;
			forward.x = matrix.m02;
			forward.y = matrix.m12;
			forward.z = matrix.m22;

			Vector3 upwards;
			upwards.x = matrix.m01;
			upwards.y = matrix.m11;
			upwards.z = matrix.m21;

			return Quaternion.LookRotation(forward, upwards);
		}

		public static Vector3 ExtractPosition(this Matrix4x4 matrix)
		{
			Vector3 position;
			// Translation sits in column 3.
			position.x = matrix.m03;
			position.y = matrix.m13;
			position.z = matrix.m23;
			return position;
		}

		public static Vector3 ExtractScale(this Matrix4x4 matrix)
		{
			Vector3 scale;
			// Each axis scale is the length of its matrix column; m30 to m32 are zero in an affine
			// transform and add nothing.
			scale.x = new Vector4(matrix.m00, matrix.m10, matrix.m20, matrix.m30).magnitude;
			scale.y = new Vector4(matrix.m01, matrix.m11, matrix.m21, matrix.m31).magnitude;
			scale.z = new Vector4(matrix.m02, matrix.m12, matrix.m22, matrix.m32).magnitude;
			return scale;
		}

		public static void FromMatrix(this Transform transform, Matrix4x4 matrix)
		{
			// Scale is written to localScale, while rotation and position are written in world
			// space; under a scaled parent the resulting world scale differs from the matrix
			// scale.
			transform.localScale = matrix.ExtractScale();
			transform.rotation = matrix.ExtractRotation();
			transform.position = matrix.ExtractPosition();
		}

		//
		// Random methods
		//
		public static int Range(this System.Random random, int min, int max)
		{
			double n = random.NextDouble();
			// Maps NextDouble's [0, 1) onto [min, max) by truncation. With min 2, max 5 and n 0.9
			// the result is 2 + (int)2.7 = 4, and max itself is never returned when max > min.
			return min + ((int)(n * (max - min)));
		}

		//
		// Rect methods
		//
		public static Rect Inflate(this Rect rect, Vector2 value)
		{
			// Grows the rect by value on every side, so (10, 10, 4, 4) inflated by (1, 2) becomes
			// (9, 8, 6, 8); negative values shrink it.
			return new Rect(rect.x - value.x, rect.y - value.y, rect.width + 2.0f * value.x, rect.height + 2.0f * value.y);
		}

		//
		// Json serialization methods
		//

		public static byte[] ToArray(this JObject data, byte[] header = null)
		{
			using(var memoryStream = new System.IO.MemoryStream())
			{
				// The gzip stream leaves memoryStream open, so the compressed bytes can still be
				// read once the gzip stream is disposed.
				using(var gZipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true))
				{
					// The optional header is written inside the compressed stream, ahead of the
					// JSON text, so readers must take it off after decompressing.
					if(!header.IsNullOrEmpty())
						gZipStream.Write(header, 0, header.Length);

					using(var streamWriter = new System.IO.StreamWriter(gZipStream))
					{
						streamWriter.Write(data.ToString());
					}

					// This runs only after the StreamWriter is disposed. Disposing it also
					// disposes the gzip stream, which flushes the last compressed block into
					// memoryStream, so reading earlier would give incomplete data.
					return memoryStream.ToArray();
				}
			}
		}

		public static JObject ToJObject(this byte[] data, byte[] header = null)
		{
			using(var memoryStream = new System.IO.MemoryStream(data))
			{
				using(var gZipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Decompress, true))
				{
					// On reading, header is a buffer that receives the first header.Length
					// decompressed bytes, and the caller can inspect it afterwards; the rest is
					// parsed as JSON.
					if(!header.IsNullOrEmpty())
						gZipStream.Read(header, 0, header.Length);

					using(var streamReader = new System.IO.StreamReader(gZipStream))
					{
						return new JObject(streamReader.ReadToEnd());
					}
				}
			}
		}

		//
		// Serialize Vector2
		//
		public static void Write(this System.IO.BinaryWriter bw, Vector2 p)
		{
			bw.Write(p.x);
			bw.Write(p.y);
		}

		public static Vector2 ReadVector2(this System.IO.BinaryReader br)
		{
			// C# evaluates arguments left to right, so x is read before y, matching the order
			// Write uses.
			return new Vector2(br.ReadSingle(), br.ReadSingle());
		}

		public static byte[] ToArray(this Bundle world, byte[] header = null)
		{
			using(var memoryStream = new System.IO.MemoryStream())
			{
				// Bundle.Save handles the serialization and the header; this method only gathers
				// its output into an array, and ToWorld reverses it through Bundle.Load.
				world.Save(memoryStream, header);
				return memoryStream.ToArray();
			}
		}

		public static Bundle ToWorld(this byte[] data, bool createTextures, byte[] header = null)
		{
			var ret = new Bundle();

			using(var memoryStream = new System.IO.MemoryStream(data))
			{
				ret.Load(memoryStream, createTextures, header);
			}

			return ret;
		}

		//
		// Map Serialize/Deserialize
		//
		public static byte[] ToArray(this Map[] maps, byte[] header = null)
		{
			using(var memoryStream = new System.IO.MemoryStream())
			{
				using(var gZipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true))
				{
					if(!header.IsNullOrEmpty())
						gZipStream.Write(header, 0, header.Length);

					using(var binaryWriter = new System.IO.BinaryWriter(gZipStream))
					{
						// Exactly seven maps are written, so the array must hold at least seven;
						// ToMaps reads the same count back.
						for(int i = 0; i < 7; ++i)
						{
							var data = maps[i];

							using(var hStream = new System.IO.MemoryStream())
							{
								using(var attributeStream = new System.IO.MemoryStream())
								{
									using(var blendStream = new System.IO.MemoryStream())
									{
										// Each map is saved into three separate streams so their
										// lengths are known before anything is written.
										Maps.Save(data, hStream, attributeStream, blendStream);

										var hArray = hStream.ToArray();
										var attributeArray = attributeStream.ToArray();
										var blendArray = blendStream.ToArray();

										// Per-map layout is three Int32 lengths (h, attribute,
										// blend) followed by the three byte blocks in the same
										// order; ToMaps depends on this exact order.
										binaryWriter.Write(hArray.Length);
										binaryWriter.Write(attributeArray.Length);
										binaryWriter.Write(blendArray.Length);

										binaryWriter.Write(hArray);
										binaryWriter.Write(attributeArray);
										binaryWriter.Write(blendArray);
									}
								}
							}
						}
					}
				}

				// Called after the BinaryWriter is disposed, which closes the gzip stream and
				// flushes the last compressed data into memoryStream.
				return memoryStream.ToArray();
			}
		}

		public static Map[] ToMaps(this byte[] data, bool createTextures, byte[] header = null)
		{
			var ret = new Map[7];

			using(var memoryStream = new System.IO.MemoryStream(data))
			{
				using(var gZipStream = new System.IO.Compression.GZipStream(memoryStream, System.IO.Compression.CompressionMode.Decompress, true))
				{
					if(!header.IsNullOrEmpty())
						gZipStream.Read(header, 0, header.Length);

					using(var binaryReader = new System.IO.BinaryReader(gZipStream))
					{
						for(int i = 0; i < 7; ++i)
						{
							var map = new Map();

							// The three sizes come first, as ToArray(Map[]) writes them, and then
							// each block is read to exactly its size.
							int hSize = binaryReader.ReadInt32();
							int attributeSize = binaryReader.ReadInt32();
							int blendSize = binaryReader.ReadInt32();

							byte[] hArray = ReadBlock(binaryReader, hSize);
							byte[] attributeArray = ReadBlock(binaryReader, attributeSize);
							byte[] blendArray = ReadBlock(binaryReader, blendSize);

							using(var hStream = new System.IO.MemoryStream(hArray, 0, hSize))
							{
								using(var attributeStream = new System.IO.MemoryStream(attributeArray, 0, attributeSize))
								{
									using(var blendStream = new System.IO.MemoryStream(blendArray, 0, blendSize))
									{
										Maps.Load(map, hStream, attributeStream, blendStream, false, createTextures);
									}
								}
							}

							ret[i] = map;
						}
					}
				}
			}

			return ret;
		}

		private static byte[] ReadBlock(System.IO.BinaryReader reader, int size)
		{
			// A negative length is rejected with InvalidDataException instead of yielding an empty
			// block.
			if(size < 0)
				throw new System.IO.InvalidDataException();

			using(var block = new System.IO.MemoryStream())
			{
				var buffer = new byte[81920];
				// BinaryReader.Read may return fewer bytes than asked, so reads repeat in chunks
				// of at most 81920 bytes until size is met, and a zero read means the stream ended
				// early. For 200000 bytes with full reads, the chunks are 81920, 81920 and 36160.
				while(size > 0)
				{
					int read = reader.Read(buffer, 0, UnityEngine.Mathf.Min(buffer.Length, size));
					if(read <= 0)
						throw new System.IO.EndOfStreamException();

					block.Write(buffer, 0, read);
					size -= read;
				}

				return block.ToArray();
			}
		}

		private static bool IsIndexInRange(System.Collections.ICollection items, int index)
		{
			// A null collection or an index outside 0 to Count - 1 gives false, which guards the
			// indexes taken from packets.
			return null != items && index >= 0 && index < items.Count;
		}

		//
		// String helpers
		//
		public static void CopyToClipboard(this string value)
		{
			GUIUtility.systemCopyBuffer = value;
		}

		public static int RegionIndexToCloudRegionEnumIndex(this int regionIndex)
		{
			// Shifts an index down past two slots. Indexes up to 3 stay as they are, 5 becomes 4,
			// and 14 becomes 13 and then 12.
			int cloudRegionEnumIndex = regionIndex;

			// Remove None = 0
			if(cloudRegionEnumIndex > 3)
				--cloudRegionEnumIndex;

			// Remove Unknown = 12
			if(cloudRegionEnumIndex > 12)
				--cloudRegionEnumIndex;

			return cloudRegionEnumIndex;
		}

		/// <summary>
		/// Converts from enum ordering to region index ordering.
		/// The way regions are listed in the RegionsFile differs from the way in the Photon.Realtime.Region enum.
		/// Here we adjust from Photnn Enum ordering to our ordering.
		/// </summary>
		/// <returns>Index in RegionsFile "Regions" array.</returns>
		public static int CloudRegionEnumIndexToRegionIndex(this int regionIndex)
		{
			// Shifts the other way: 4 becomes 5, and 12 becomes 13 and then 14.
			int realRegionIndex = regionIndex;

			// Restore None = 0
			if(realRegionIndex > 3)
				++realRegionIndex;

			// Restore Unknown = 12
			if(realRegionIndex > 12)
				++realRegionIndex;

			return realRegionIndex;
		}

		/// <summary>
		/// Alphabet for session codes, made of ten digits and 26 letters and built on first use by
		/// CreateSessionCodeBase.
		/// </summary>
		public static char[] _sessionCodeBase = null;

		private static void CreateSessionCodeBase()
		{
			if(_sessionCodeBase.IsNullOrDestroyed())
			{
				_sessionCodeBase = "0123456789qwertyuiopasdfghjklzxcvbnm".ToCharArray();
			}
		}

		public static string ToCode(this string value, int realRegionIndex)
		{
			if(string.IsNullOrEmpty(value))
				return "null";

			CreateSessionCodeBase();

			// Writes the absolute hash of value in base 36, most significant digit first, so a
			// hash of 37 gives digits 1 and 1, that is "11".
			int x = UnityEngine.Mathf.Abs(value.GetHashCode());
			string result = string.Empty;
			int numCharacters = _sessionCodeBase.Length;
			do
			{
				result = _sessionCodeBase[x % numCharacters].ToString() + result;
				x /= numCharacters;
			}
			while(x > 0);

			// The region index is prepended as one more digit from the same alphabet, so region 2
			// with "11" gives "211"; the index must be below 36, and GetRegionIndex reads it back
			// from the first character.
			return _sessionCodeBase[realRegionIndex].ToString() + result;
		}

		public static int GetRegionIndex(this string code)
		{
			if(string.IsNullOrEmpty(code))
				return -1;

			CreateSessionCodeBase();

			// The first character is lowercased before lookup, so codes typed in upper case still
			// resolve; a character outside the alphabet gives -1.
			char firstChar = code.ToLower().ToCharArray().FirstOrDefault_NonAlloc();
			return System.Array.FindIndex(_sessionCodeBase, (c) => { return c == firstChar; });
		}

		public static int GetNodeIndex(this string node)
		{
			if(string.IsNullOrEmpty(node))
				return -1;

			// Only nodes of the form "#n" are array indexes, so "#3" gives 3. A plain key such as
			// "name", or "#" and "#x", gives -1, and callers then treat the node as a key name.
			if('#' != node[0])
				return -1;

			int index;
			if(int.TryParse(node.Substring(1), System.Globalization.NumberStyles.Number, Prinelix.Serialization.Json.ExtensionMethods.EnglishCulture, out index) == false)
				return -1;

			return index;
		}

		public static JObject GetZoneData(this JObject zonesData, string id)
		{
			if(string.IsNullOrEmpty(id) || zonesData == null || zonesData.Children == null)
				return null;

			// Picks the child whose "Id" field holds a string equal to id; children without an Id
			// field do not match.
			return zonesData.Children.FirstOrDefault_NonAlloc(
				(data, i) =>
				{
					return string.Equals(data.GetField("Id")?.GetValue<string>(), id);
				}, 0);
		}

		public static JObject GetNode(this JObject data, string node)
		{

			if(data.IsNullOrDestroyed())
				return null;

			switch(data.Type)
			{
				// Array nodes are addressed as "#n", and out-of-range or non-index nodes give
				// null. Object nodes are looked up by key, and every other token type gives null.
				case JObject.EToken.ARRAY:
					{
						var index = GetNodeIndex(node);
						if(data.Children.IsNullOrDestroyed() || index < 0 || index >= data.Children.Count)
							return null;
						else
							return data.Children[index];
					}
				case JObject.EToken.OBJECT:
					return data[node];
				default:
					return null;
			}
		}

		public static JObject Get(this JObject data, string[] nodes, int numNodes = -1)
		{
			if(data.IsNullOrDestroyed())
				return null;

			// A value of -1 means walk every node; Clear passes Length - 1 to stop at the parent
			// of the last node.
			if(-1 == numNodes)
				numNodes = nodes.Length;

			for(int i = 0; i < numNodes; ++i)
			{
				data = data.GetNode(nodes[i]);
				if(data.IsNullOrDestroyed())
					return null;
			}

			return data;
		}

		public static JObject Get(this JObject data, string path)
		{
			if(data.IsNullOrDestroyed())
				return null;

			// Empty entries are kept, so "a//b" walks an empty-named key between a and b.
			string[] nodes = path.Split('/', System.StringSplitOptions.None);
			return data.Get(nodes);
		}

		public static JObject Set(this JObject data, string path, JObject field)
		{
			// A null or destroyed field leaves data untouched, which is also the outcome in
			// CopyFrom when a source path is missing.
			if(data.IsNullOrDestroyed() || field.IsNullOrDestroyed())
				return data;

			string[] nodes = path.Split('/', System.StringSplitOptions.None);

			var current = data;
			// Every node but the last is created on demand. A missing key gets a new empty
			// JObject, and an index pads the array with new JObjects until that slot exists.
			for(int i = 0; i < nodes.Length - 1; ++i)
			{
				string node = nodes[i];
				int index = GetNodeIndex(node);
				if(index != -1)
				{
					// An index node on something that is neither NULL nor ARRAY aborts the whole
					// call, while any parents created on earlier steps stay in place.
					if(current.Type != JObject.EToken.NULL && current.Type != JObject.EToken.ARRAY)
						return data;

					int length = current.Children?.Count ?? 0;
					// Padding count example: with 1 child and index 3, 3 + 1 - 1 = 3 new elements
					// are added so that Children[3] exists.
					for(int n = index + 1 - length; n > 0; --n)
					{
						current.Add(new JObject());
					}

					current = current.Children[index];
				}
				else
				{
					var subobject = current[node];
					if(subobject.IsNullOrDestroyed())
					{
						current.AddField(node, subobject = new JObject());
					}

					current = subobject;
				}
			}

			// The last node is handled like the others, but field itself is stored there instead
			// of a new empty object; for an index node the array is padded first so the slot
			// exists.
			string path_node = nodes[nodes.Length - 1];
			int path_index = GetNodeIndex(path_node);
			if(path_index != -1)
			{
				if(current.Type != JObject.EToken.NULL && current.Type != JObject.EToken.ARRAY)
					return data;

				int length = current.Children?.Count ?? 0;
				for(int n = path_index + 1 - length; n > 0; --n)
				{
					current.Add(new JObject());
				}

				current.Children[path_index] = field;
			}
			else
			{
				current.SetField(path_node, field);
			}

			return data;
		}

		public static JObject Clear(this JObject data, string path)
		{
			if(data.IsNullOrDestroyed())
				return data;

			string[] nodes = path.Split('/', System.StringSplitOptions.None);
			// Only the parent of the last node is looked up, and a missing parent leaves data
			// unchanged.
			var parent = data.Get(nodes, nodes.Length - 1);
			if(parent.IsNullOrDestroyed())
				return data;

			string path_node = nodes[nodes.Length - 1];
			int path_index = GetNodeIndex(path_node);
			if(path_index != -1)
			{
				if(path_index >= (parent.Children?.Count ?? 0))
					return data;

				// Array elements are replaced by an empty JObject rather than removed, so later
				// elements keep their indexes.
				parent.Children[path_index] = new JObject();
			}
			else
			{
				path_index = parent.Keys?.IndexOf(path_node) ?? -1;
				if(-1 == path_index)
					return data;

				// Keys and Children are parallel lists, so the same position is removed from both.
				parent.Keys.RemoveAt(path_index);
				parent.Children.RemoveAt(path_index);
			}

			return data;
		}

		public static JObject Clear(this JObject data, string[] paths)
		{
			// Each path is cleared on its own and in order. After "#1" is cleared, "#2" still
			// names the same element because array entries are blanked, not removed.
			for(int i = 0; i < paths.Length; ++i)
				data.Clear(paths[i]);

			return data;
		}

		public static JObject CopyFrom(this JObject dst, JObject src, string[] srcPaths, string[] dstPaths)
		{
			if(null == src || null == dst)
				return dst;

			// Paths are paired by position up to the shorter array, and extra entries in the
			// longer one are ignored.
			int min = UnityEngine.Mathf.Min(srcPaths.Length, dstPaths.Length);
			for(int i = 0; i < min; ++i)
				dst.Set(dstPaths[i], src.Get(srcPaths[i]));

			return dst;
		}

		public static JObject ApplyPatch(this JObject data, JObject patch)
		{
			// A patch only changes data of the same type or data whose type is NULL; otherwise
			// data is returned as it was.
			if(data.IsNullOrDestroyed() || patch.IsNullOrDestroyed())
				return data;
			else if(data.Type != patch.Type && data.Type != JObject.EToken.NULL)
				return data;

			switch(patch.Type)
			{
				case JObject.EToken.ARRAY:
					{
						if(patch.Children.IsNullOrDestroyed())
							return data;

						int patch_length = patch.Children.Count;
						int data_length = data.Children?.Count ?? 0;
						// The data array is first padded with new JObjects up to the patch length,
						// so data of 2 and a patch of 5 adds 3.
						for(int i = patch_length - data_length; i > 0; --i)
						{
							data.Add(new JObject());
						}

						for(int i = 0; i < patch_length; ++i)
						{
							// A NULL patch element keeps the existing value. A NULL data element
							// is replaced by the patch element object itself, and any other
							// element is merged recursively.
							if(patch.Children[i].Type != JObject.EToken.NULL)
							{
								if(data.Children[i].Type == JObject.EToken.NULL)
									data.Children[i] = patch.Children[i];
								else
									data.Children[i].ApplyPatch(patch.Children[i]);
							}
						}
					}
					break;
				case JObject.EToken.OBJECT:
					{
						if(patch.Keys.IsNullOrDestroyed() || patch.Children.IsNullOrDestroyed())
							return data;

						int length = patch.Children.Count;
						for(int i = 0; i < length; ++i)
						{
							// A missing key gets the patch child object itself and an existing one
							// is merged recursively, so keys absent from the patch are kept.
							var subobject = data[patch.Keys[i]];
							if(subobject.IsNullOrDestroyed())
							{
								data.AddField(patch.Keys[i], patch.Children[i]);
							}
							else
							{
								subobject.ApplyPatch(patch.Children[i]);
							}
						}
					}
					break;
				case JObject.EToken.NULL:
					return data;
				default:
					// Scalar types copy the patch value over the data value.
					data.Data = patch.Data;
					break;
			}

			return data;
		}

		public static JObject MakeNewRefenceIds(this JObject data)
		{
			if(null == data)
				return data;
			else if(data.Type == JObject.EToken.STRING)
			{
				// Walks the whole tree and gives every string that MiniGuid.IsMiniGuid accepts a
				// newly generated id. Each occurrence is replaced separately, so two strings that
				// held the same id end up with different ids.
				if(MiniGuid.IsMiniGuid(data.GetValue<string>()))
					data.Data = MiniGuid.New().ToString();

				return data;
			}
			else if(null == data.Children)
				return data;

			int count = data.Children.Count;
			for(int i = 0; i < count; ++i)
				data.Children[i].MakeNewRefenceIds();

			return data;
		}

		public static string[] RemoveEmpty(this string[] tokens)
		{
			// Counts first to size the result exactly, then copies the non-empty tokens in their
			// original order.
			int count = 0;
			foreach(var token in tokens)
				if(token.Length != 0)
					++count;

			var ret = new string[count];
			count = 0;
			foreach(var token in tokens)
				if(token.Length != 0)
					ret[count++] = token;

			return ret;
		}

		/// <summary>
		/// Copies a PhotonPlatformConfig instance including it's references.
		/// 
		/// This is the same as a DeepCopy
		/// </summary>
		/// <param name="config">PhotonPlatformConfig to copy.</param>
		/// <returns>A deep copy of the PhotonPlatformConfig.</returns>
		public static UdpKit.Platform.PhotonPlatformConfig Copy(this UdpKit.Platform.PhotonPlatformConfig config)
		{
			// Only these nine properties are carried over to the new instance.
			return new UdpKit.Platform.PhotonPlatformConfig
			{
				Region = config.Region,
				UsePunchThrough = config.UsePunchThrough,
				AppId = config.AppId,
				AuthenticationValues = config.AuthenticationValues,
				ConnectionProtocol = config.ConnectionProtocol,
				SerializationProtocol = config.SerializationProtocol,
				ForceExternalEndPoint = config.ForceExternalEndPoint,
				RoomCreateTimeout = config.RoomCreateTimeout,
				RoomJoinTimeout = config.RoomJoinTimeout,
			};
		}

		/// <summary>
		/// Lookup from any 16-bit value to its nearest compress-stable value, filled by
		/// InitializeCompressStableValues; until then every entry is 0.
		/// </summary>
		static ushort[] _toCompressStable = new ushort[0xFFFF + 1];

		public static ushort Compress(this float value)
		{
			// Clamps to [0, 1] and scales to 0 to 65535 with truncation, so 0.5 gives 32767.
			if(value > 1.0)
				value = 1.0f;
			if(value < 0.0)
				value = 0.0f;

			return (ushort)(value * 0xFFFF);
		}

		public static float Decompress(this ushort value)
		{
			return value / (float)0xFFFF;
		}

		public static bool IsCompressStable(this ushort value)
		{
			// Stable means the value survives a decompress-compress round trip unchanged, since
			// truncation in Compress can turn a value into the one below it.
			return value == Compress(Decompress(value));
		}

		private static ushort GetCompressStable(this ushort value)
		{
			if(IsCompressStable(value))
				return value;

			int v = value;
			// Searches outward at distance 1, 2 and so on, testing the lower neighbour before the
			// upper one and staying inside 0 to 65535.
			for(int i = 1; ; ++i)
			{
				if(v - i >= 0 && ((ushort)(v - i)).IsCompressStable())
					return (ushort)(v - i);
				if(v + i <= 0xFFFF && ((ushort)(v + i)).IsCompressStable())
					return (ushort)(v + i);
			}
		}

		public static ushort ToCompressStable(this ushort value)
		{
			return _toCompressStable[value];
		}

		public static void InitializeCompressStableValues()
		{
			// Runs GetCompressStable once for each of the 65536 values, and must be called before
			// ToCompressStable is used.
			for(int i = 0; i <= 0xFFFF; ++i)
				_toCompressStable[i] = ((ushort)i).GetCompressStable();
		}

		public static bool IsCompressStableValuesInitialized()
		{
			// After initialization the entry for 0x8000 holds a stable value close to 32768 rather
			// than 0, so a nonzero entry there shows the table was built.
			return 0 != _toCompressStable[0x8000];
		}

		public static T GetInParent<T>(this Transform transform) where T : ISaveablePrefab
		{
			if(transform.IsNullOrDestroyed())
				return default(T);

			T c = transform.GetComponent<T>();
			// Checks this transform first and then each parent in turn; a component only counts
			// when it exists and reports IsValidPrefab. Going past the root ends at the null check
			// above and gives default.
			if(!c.IsNullOrDestroyed() && c.IsValidPrefab)
				return c;

			return transform.parent.GetInParent<T>();
		}

		public static bool IsReplicable(this UnityEngine.Rigidbody component)
		{
			// A null rigidbody counts as replicable; otherwise it is replicable only when it or an
			// ancestor carries a valid saveable prefab.
			if(null == component)
				return true;

			return !component.transform.GetInParent<ISaveablePrefab>().IsNullOrDestroyed();
		}

		public static bool IsReplicable(this UnityEngine.Collider component)
		{
			if(null == component)
				return true;

			// Terrain colliders need no prefab; they count as replicable when they sit under a
			// Zone, which WriteCollider encodes by zone id.
			if(component is TerrainCollider)
				return component != null && component.transform.GetComponentInParent<Zone>() != null;

			return !component.transform.GetInParent<ISaveablePrefab>().IsNullOrDestroyed();
		}

		public static T GetFirstComponentInParent<T>(this Transform transform) where T : UnityEngine.Component
		{
			if(null == transform)
				return default(T);

			T c = transform.GetComponent<T>();
			if(null != c)
				return c;

			// Moves to the parent before using Unity's GetComponentInParent, and returns null if
			// there is no parent.
			return null != transform.parent ? transform.parent.GetComponentInParent<T>() : null;
		}

		public static Vector3 ReadVector3(this UdpPacket packet)
		{
			return new Vector3(packet.ReadFloat(), packet.ReadFloat(), packet.ReadFloat());
		}

		public static Quaternion ReadQuaternion(this UdpPacket packet)
		{
			return new Quaternion(packet.ReadFloat(), packet.ReadFloat(), packet.ReadFloat(), packet.ReadFloat());
		}

		public static MiniGuid ReadMiniGuid(this UdpPacket packet)
		{
			return new MiniGuid(packet.ReadByte(), packet.ReadByte(), packet.ReadByte(), packet.ReadByte(), packet.ReadByte(), packet.ReadByte(), packet.ReadByte(), packet.ReadByte());
		}

		public static T ReadSaveablePrefab<T>(this UdpPacket packet) where T : ISaveablePrefab
		{
			// The flag picks the lookup: true reads a packed network id and false reads a MiniGuid
			// reference id, matching WriteSaveablePrefab.
			if(packet.ReadBool())
			{
				return MultiplayerMng.FindObject<T>(packet.ReadULong());
			}
			else
			{
				return MultiplayerMng.FindObject<T>(packet.ReadMiniGuid(), false);
			}
		}

		public static Rigidbody ReadRigidbody(this UdpPacket packet)
		{
			var saveablePrefab = packet.ReadSaveablePrefab<ISaveablePrefab>();
			// The index is sent plus one so that 0 can mean no rigidbody. The byte is read before
			// any early return, which keeps the packet aligned with what WriteRigidbody wrote.
			int index = packet.ReadByte() - 1;

			if(-1 == index)
				return null;

			if(null == saveablePrefab)
				return null;

			if(!IsIndexInRange(saveablePrefab.AllRigidbodies, index))
				return null;

			return saveablePrefab.AllRigidbodies[index];
		}

		public static Collider ReadCollider(this UdpPacket packet)
		{
			// True marks a terrain collider sent as zone id plus one, with 0 meaning no collider;
			// false is followed by a saveable prefab and a collider index plus one.
			if(packet.ReadBool())
			{
				int id = packet.ReadByte() - 1;
				if(-1 == id)
					return null;

				var world = Prinelix.Singleton<StrandedWorld>.Instance;
				if(null == world || null == world.Zones || id < 0 || id >= world.Zones.Length)
					return null;

				return world.Zones[id].GetComponentInChildren<TerrainCollider>();
			}
			else
			{
				var saveablePrefab = packet.ReadSaveablePrefab<ISaveablePrefab>();
				int colliderId = packet.ReadByte() - 1;

				if(-1 == colliderId)
					return null;

				if(null == saveablePrefab)
					return null;

				if(!IsIndexInRange(saveablePrefab.AllColliders, colliderId))
					return null;

				return saveablePrefab.AllColliders[colliderId];
			}
		}

		public static void WriteVector3(this UdpPacket packet, Vector3 value)
		{
			// Floats go out in x, y, z order, which ReadVector3 reads back in the same order
			// because C# evaluates arguments left to right.
			packet.WriteFloat(value.x);
			packet.WriteFloat(value.y);
			packet.WriteFloat(value.z);
		}

		public static void WriteQuaternion(this UdpPacket packet, Quaternion value)
		{
			packet.WriteFloat(value.x);
			packet.WriteFloat(value.y);
			packet.WriteFloat(value.z);
			packet.WriteFloat(value.w);
		}

		public static void WriteMiniGuid(this UdpPacket packet, MiniGuid value)
		{
			// The eight bytes go out in field order _d0 to _d7, and ReadMiniGuid reads eight bytes
			// back in the same sequence.
			packet.WriteByte(value._d0);
			packet.WriteByte(value._d1);
			packet.WriteByte(value._d2);
			packet.WriteByte(value._d3);
			packet.WriteByte(value._d4);
			packet.WriteByte(value._d5);
			packet.WriteByte(value._d6);
			packet.WriteByte(value._d7);
		}

		public static void WriteSaveablePrefab(this UdpPacket packet, ISaveablePrefab value)
		{
			// A null value still writes a flag and a default MiniGuid, so the reader always
			// consumes the same fields and then looks up that default id.
			if(null == value)
			{
				packet.WriteBool(false);
				packet.WriteMiniGuid(default(MiniGuid));
			}
			else if(value.IsMultiplayerEntity)
			{
				packet.WriteBool(true);
				packet.WriteULong(value.Entity.NetworkId.PackedValue);
			}
			else
			{
				packet.WriteBool(false);
				packet.WriteMiniGuid(value.ReferenceId);
			}
		}

		public static void WriteRigidbody(this UdpPacket packet, Rigidbody rigidbody)
		{
			//
			// Find Saveable Prefab
			//
			var saveablePrefab = rigidbody?.transform.GetInParent<ISaveablePrefab>();

			// With no saveable prefab above the rigidbody, the null form is written, and the index
			// byte 0 tells ReadRigidbody to return null.
			if(null == rigidbody || null == saveablePrefab)
			{
				packet.WriteSaveablePrefab(null);
				packet.WriteByte(0);
			}
			else
			{
				packet.WriteSaveablePrefab(saveablePrefab);
				// Id plus one keeps 0 free for no rigidbody, and the id must stay below 255 to fit
				// in the byte.
				packet.WriteByte((byte)(saveablePrefab.GetRigidbodyId(rigidbody) + 1));
			}
		}

		public static void WriteCollider(this UdpPacket packet, Collider collider)
		{
			// Null colliders and colliders without a prefab are both sent in the terrain form with
			// byte 0, which ReadCollider turns into null.
			if(null == collider)
			{
				packet.WriteBool(true);
				packet.WriteByte(0);
			}
			else if(collider is TerrainCollider)
			{
				packet.WriteBool(true);
				// Zone id plus one, so zone 0 is sent as 1 and ReadCollider subtracts one again.
				packet.WriteByte((byte)(Prinelix.Singleton<StrandedWorld>.Instance.GetZoneId(collider.transform.GetComponentInParent<Zone>()) + 1));
			}
			else
			{
				var saveablePrefab = collider.transform.GetInParent<ISaveablePrefab>();
				if(saveablePrefab == null)
				{
					packet.WriteBool(true);
					packet.WriteByte(0);
				}
				else
				{
					packet.WriteBool(false);
					packet.WriteSaveablePrefab(saveablePrefab);
					packet.WriteByte((byte)(saveablePrefab.GetColliderId(collider) + 1));
				}
			}
		}
	}
}
