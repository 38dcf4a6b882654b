/*
 * Disconnect handling for Peer. ReplicatedDisconnect tells the other side through a
 * ReplicateDisconnect message, waits briefly, then runs the local Disconnect. Disconnect records
 * the reason and either drops the network connection for peer id 1 or shuts multiplayer down for
 * any other id.
 */
using System;
using Photon.Bolt;
using UdpKit;
using Prinelix;
using Prinelix.Utilities;
using UnityEngine;

namespace Renmelia
{
    public static class Peer_Extensions
    {
        /// <summary>
        /// Null or destroyed peers are ignored. For peer 1, the server closes that entity's source
        /// connection and a client closes its server connection; exceptions from either call are
        /// discarded. Any other id shuts down MultiplayerMng instead.
        /// </summary>
        private static void Disconnect(this Peer peer, DisconnectDetail disconnectDetail)
        {
            if (peer.IsNullOrDestroyed())
            {
                return;
            }

            int id = peer.Id;
            BoltEntity entity = peer.entity;

            MultiplayerMng.LogError($"Disconnect peer {id} {disconnectDetail}");
            MultiplayerMng.DisconnectPayload.Set(disconnectDetail);

            PlayerRegistry.Unlink(peer);

            if ( id == 1 )
            {
                try
                {
                    if( BoltNetwork.IsServer )
                    {
                        entity.Source.Disconnect();
                    }

                    if( BoltNetwork.IsClient )
                    {
                        BoltNetwork.Server?.Disconnect();
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                MultiplayerMng.Shutdown();
            }
        }

        /// <summary>
        /// DisconnectDetail is not a replicated field, so it is sent by hand as one byte after the
        /// base fields, in the same order on Write and Read.
        /// </summary>
        private class ReplicateDisconnect : MultiplayerMessage
        {
            [Replicate] public byte PeerId;
            public DisconnectDetail DisconnectDetail;

            public override void OnPeer()
            {
                PlayerUtilities.GetPeerFromId(PeerId).Disconnect(DisconnectDetail);
            }

            public override void Read(UdpPacket packet)
            {
                base.Read(packet);
                DisconnectDetail = (DisconnectDetail)packet.ReadByte();
            }

            public override string ToString()
            {
                return base.ToString() + $" {DisconnectDetail}";
            }

            public override void Write(UdpPacket packet)
            {
                base.Write(packet);
                packet.WriteByte((byte)DisconnectDetail);
            }
        }

        /// <summary>
        /// forceLocalShutdown shuts down at once, with no message and no delay. On the other paths,
        /// localAction also runs once: immediately for a missing peer, or after the delayed
        /// Disconnect even if that throws.
        /// </summary>
        public static void ReplicatedDisconnect(this Peer peer, DisconnectDetail disconnectDetail, Action localAction = null, bool forceLocalShutdown = false)
        {
            MultiplayerMng.LogError($"ReplicatedDisconnect {peer?.Id ?? -1} {disconnectDetail} forceLocalShutdown {forceLocalShutdown}");

            if( forceLocalShutdown )
            {
                MultiplayerMng.DisconnectPayload.Set(disconnectDetail);

                MultiplayerMng.Shutdown();

                localAction?.Invoke();

                return;
            }

            // null 이면 아무것도 안한다
            // server 에서 날라와서 Entity가 destroyed 된 것
            if (peer.IsNullOrDestroyed())
            {
                localAction?.Invoke();
                return;
            }

            new ReplicateDisconnect { PeerId = (byte)peer.Id, DisconnectDetail = disconnectDetail }.Post();

            // 전파될 시간을 어느정도 벌어주고
            PrinelixTiming.WaitAnd(0.33f, () =>
            {
                try
                {
                    Disconnect(peer, disconnectDetail);
                }
                finally
                {
                    localAction?.Invoke();
                }
            }, TimingUpdateMode.Unscaled);
            // Disabling the peer right away stops its Update loop, so the keep-alive check cannot
            // start another disconnect during the 0.33 s wait.
            peer.enabled = false;
        }
    }
}
