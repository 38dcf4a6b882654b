// Stand-in for UdpKit's Photon platform (UdpKit.Platform, UdpKit.Platform.Photon): the configuration the game fills in; it connects to nothing.
using System;

namespace UdpKit.Platform
{
    public class PhotonPlatformConfig
    {
        public string AppId;
        public global::UdpKit.Platform.Photon.PhotonRegion Region;
        public bool UsePunchThrough;
        public global::Photon.Realtime.AuthenticationValues AuthenticationValues;
        public global::ExitGames.Client.Photon.ConnectionProtocol ConnectionProtocol;
        public global::ExitGames.Client.Photon.SerializationProtocol SerializationProtocol;
        public bool ForceExternalEndPoint;
        public float RoomCreateTimeout;
        public float RoomJoinTimeout;
    }

    /// <summary>The Photon cloud transport: this process is the only peer, so it holds its configuration and nothing more.</summary>
    public class PhotonPlatform : UdpPlatform
    {
        public PhotonPlatformConfig Config { get; }

        public PhotonPlatform(PhotonPlatformConfig config)
        {
            Config = config;
        }
    }
}

namespace UdpKit.Platform.Photon
{
    public class PhotonRegion
    {
        /// <summary>The Photon cloud regions in the order of Photon's region enum.</summary>
        public enum Regions
        {
            BEST_REGION,
            ASIA,
            AU,
            CAE,
            NONE,
            EU,
            IN,
            JP,
            RU,
            RUE,
            ZA,
            SA,
            KR,
            UNKNOWN,
            US,
            USW
        }

        public Regions Region { get; }
        public string Code { get; }

        private PhotonRegion(Regions region)
        {
            Region = region;
            Code = region == Regions.BEST_REGION ? "best" : region.ToString().ToLowerInvariant();
        }

        public static PhotonRegion GetRegion(Regions region)
        {
            return new PhotonRegion(region);
        }

        public override string ToString() => Code;
    }
}

namespace Photon.Realtime
{
    public class AuthenticationValues
    {
    }
}

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
        Udp = 0,
        Tcp = 1,
        WebSocket = 4,
        WebSocketSecure = 5
    }

    public enum SerializationProtocol
    {
        GpBinaryV16,
        GpBinaryV18
    }
}
