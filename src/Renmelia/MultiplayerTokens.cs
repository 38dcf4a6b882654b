/*
 * Network tokens that Bolt carries with connection, session and entity events. Each one writes its
 * fields to a UdpPacket and reads them back in one fixed order. Register must run before Bolt can
 * build any of these types from incoming data. MessageEnvelope puts a one-byte type id in front of
 * any IMultiplayerMessage, so the receiver can create the right message type before reading its
 * body. Session carries the lobby listing and the host's stats, and its flags decide whether a
 * session is listed and whether it can be joined.
 */
using System;
using UdpKit;
using Photon.Bolt;
using Prinelix;
using Prinelix.Terrain;
using Prinelix.Language;

namespace Renmelia
{
	public static class MultiplayerTokens
	{
		public class ID : IProtocolToken
		{
			/// <summary>
			/// Sent as a single byte, so only values 0 to 255 arrive unchanged; for example, 300
			/// arrives as 44.
			/// </summary>
			public int Id;

			public void Read(UdpPacket packet)
			{
				Id = packet.ReadByte();
			}

			public void Write(UdpPacket packet)
			{
				packet.WriteByte((byte)Id);
			}

			public override string ToString()
			{
				return string.Format("Id {0}", Id);
			}
		}

		public class SaveablePrefab : IProtocolToken
		{
			public MiniGuid Id;

			public SaveablePrefab()
			{
			}

			public SaveablePrefab(MiniGuid id)
			{
				Id = id;
			}

			public void Read(UdpPacket packet)
			{
				Id = packet.ReadMiniGuid();
			}

			public void Write(UdpPacket packet)
			{
				packet.WriteMiniGuid(Id);
			}
		}

		public class MessageEnvelope : IProtocolToken
		{
			/// <summary>
			/// 256 is the number of distinct type ids that a one-byte header can carry.
			/// </summary>
			public static readonly int MAX_MESSAGES_TYPES = 256;

			private IMultiplayerMessage _message;

			public T Get<T>() where T : IMultiplayerMessage
			{
				// This is a direct cast, so asking for a type other than the one that was read
				// throws an exception instead of returning null.
				return (T)_message;
			}

			public MessageEnvelope()
			{
			}

			public MessageEnvelope(IMultiplayerMessage message)
			{
				_message = message;
			}

			public void Read(UdpPacket packet)
			{
				try
				{
					// The first byte picks the message type, and that message reads the rest of
					// the packet. Exceptions are logged and swallowed. If creation failed,
					// _message is left null; if the message's own Read failed, it is left partly
					// read.
					_message = (IMultiplayerMessage)MultiplayerMessageManager.New((int)packet.ReadByte());
					_message.Read(packet);
				}
				catch (Exception e)
				{
					MultiplayerMng.LogError("Unable to read message envelope " + e.Message + "\n" + e.StackTrace, null);
				}
			}

			public void Write(UdpPacket packet)
			{
				try
				{
					// Mirrors Read: the type id byte comes first, then the body. Write failures
					// are logged, not thrown.
					packet.WriteByte((byte)MultiplayerMessageManager.Id(_message.GetType()));
					_message.Write(packet);
				}
				catch (Exception e)
				{
					MultiplayerMng.LogError("Unable to write message envelope for message type " + _message.GetType().ToStringSafe() + " " + e.Message + "\n" + e.StackTrace, null);
				}
			}
		}

		public class Session : IProtocolToken
		{
			public enum SessionPlatform
			{
				PS4,
				XB1,
				PC_CONSOLE,
				PC
			}

			private static readonly string SESSION_BUSY = "SESSION_BUSY";
			/// <summary>
			/// Two bits hold values 0 to 3, which is enough for the four SessionPlatform members. A
			/// fifth member would need more bits in both Read and Write.
			/// </summary>
			private static readonly int SessionPlatform_Bits = 2;

			public string SessionId;
			public int RegionIndex;
			public string Name;
			/// <summary>
			/// These initializers give a newly built token the local platform and build version;
			/// Read overwrites both.
			/// </summary>
			public SessionPlatform Platform = GetPlatform();
			public ushort Version = BuildInformation.MultiplayerVersion;
			public bool IsPrivate;
			public bool IsBusy;
			public bool IsOccupied;

			//	Player stats
			public float TimePlayed;
			public int DaysSurvived;
			public int IslandsHopped;
			public int IslandsExplored;
			public int FishFished;
			public int EnemiesKilled;
			public int ItemsCrafted;
			public float QuickestScape;
			public int AnimalsTrapped;

			public bool HasUgc;

			public static SessionPlatform GetPlatform()
			{
				return SessionPlatform.PC;
			}

			public bool IsJoinable()
			{
				// A session can be joined only when it is neither busy nor occupied.
				return !IsBusy && !IsOccupied;
			}

			public bool IsShowable()
			{
				// Private sessions are left out of listings, but IsJoinable still accepts them
				// when they are not busy or occupied.
				return !IsPrivate && !IsOccupied;
			}

			public string GetCosmeticName()
			{
				if (IsBusy)
				{
					// A busy session shows a localized tag in brackets before its name, with no
					// space between them.
					return "[" + Localization.GetLanguageHandler().Localize("PLAY_ONLINE_MENU_LOBBY_ROOM_BUSY") + "]" + Name;
				}

				return Name;
			}

			void IProtocolToken.Read(UdpPacket packet)
			{
				// Read must take fields in exactly the order Write produces them, so reordering or
				// adding a field means changing both methods together.
				SessionId = packet.ReadString();
				RegionIndex = packet.ReadInt();
				Name = packet.ReadString();
				Platform = (SessionPlatform)packet.ReadByte(SessionPlatform_Bits);
				Version = packet.ReadUShort();
				IsPrivate = packet.ReadBool();
				IsBusy = packet.ReadBool();
				IsOccupied = packet.ReadBool();

				//	Player stats
				TimePlayed = packet.ReadFloat();
				DaysSurvived = packet.ReadInt();
				IslandsHopped = packet.ReadInt();
				IslandsExplored = packet.ReadInt();
				FishFished = packet.ReadInt();
				EnemiesKilled = packet.ReadInt();
				ItemsCrafted = packet.ReadInt();
				QuickestScape = packet.ReadFloat();
				AnimalsTrapped = packet.ReadInt();

				HasUgc = packet.ReadBool();
			}

			void IProtocolToken.Write(UdpPacket packet)
			{
				packet.WriteString(SessionId);
				packet.WriteInt(RegionIndex);
				packet.WriteString(Name);
				packet.WriteByte((byte)Platform, SessionPlatform_Bits);
				packet.WriteUShort(Version);
				packet.WriteBool(IsPrivate);
				packet.WriteBool(IsBusy);
				packet.WriteBool(IsOccupied);

				//	Player stats
				packet.WriteFloat(TimePlayed);
				packet.WriteInt(DaysSurvived);
				packet.WriteInt(IslandsHopped);
				packet.WriteInt(IslandsExplored);
				packet.WriteInt(FishFished);
				packet.WriteInt(EnemiesKilled);
				packet.WriteInt(ItemsCrafted);
				packet.WriteFloat(QuickestScape);
				packet.WriteInt(AnimalsTrapped);

				packet.WriteBool(HasUgc);
			}
		}

		public class Join : IProtocolToken
		{
			public string Id;
			public string Name;

			public Join()
			{
			}

			public void Read(UdpPacket packet)
			{
				Id = packet.ReadString();
				Name = packet.ReadString();
			}

			public void Write(UdpPacket packet)
			{
				packet.WriteString(Id);
				packet.WriteString(Name);
			}

			public override string ToString()
			{
				return "Id " + Id;
			}
		}

		public class Accept : IProtocolToken
		{
			public GameState ServerGameState;

			public void Read(UdpPacket packet)
			{
				// GameState travels as one byte, so its values must fit in 0 to 255.
				ServerGameState = (GameState)packet.ReadByte();
			}

			public void Write(UdpPacket packet)
			{
				packet.WriteByte((byte)ServerGameState);
			}
		}

		public static string GetDesc(IProtocolToken token)
		{
			// A null token gives an empty string instead of throwing, so the result can go
			// straight into log text.
			if (token != null)
			{
				return token.ToString();
			}

			return "";
		}

		public static void Register()
		{
			// Registers the six token classes above with Bolt; any new token type sent over the
			// network needs a line here as well.
			BoltNetwork.RegisterTokenClass<ID>();
			BoltNetwork.RegisterTokenClass<SaveablePrefab>();
			BoltNetwork.RegisterTokenClass<MessageEnvelope>();
			BoltNetwork.RegisterTokenClass<Session>();
			BoltNetwork.RegisterTokenClass<Join>();
			BoltNetwork.RegisterTokenClass<Accept>();
		}
	}
}
