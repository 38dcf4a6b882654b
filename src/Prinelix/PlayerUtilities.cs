/*
 * Static helpers that look up players, peers and cameras by id or by distance, report which
 * players and peers are local or present, switch player objects on and off, and read match
 * settings. Id lookups pass the id and a private IdMatches predicate to a non-allocating
 * first-match search. Settings come from the server peer in multiplayer and from local custom
 * options otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Renmelia;
using Prinelix.Utilities;
using UnityEngine;

namespace Prinelix
{
    public static class PlayerUtilities
    {
        /// <summary>
        /// Useful because we don't know if the player has been GC'd or if the ID is -1
        /// </summary>
        public static int GetPlayerId_Safe(IPlayer player)
        {
            if (player.IsNullOrDestroyed())
                return -1;

            return player.Id;
        }

        public static Renmelia.Peer GetPeerFromId(int id) => PlayerRegistry.AllPeers.FirstOrDefault_NonAlloc(IdMatches, id);

        public static IPlayer GetPlayerFromId(int id) => PlayerRegistry.AllPlayers.FirstOrDefault_NonAlloc(IdMatches, id);

        /// <summary>
        /// The match is cast with as, so a camera with this id that is not a PlayerCamera yields
        /// null.
        /// </summary>
        public static PlayerCamera GetPlayerCameraFromId(int id) => Cameras.AllCameras.FirstOrDefault_NonAlloc(IdMatches, id) as PlayerCamera;



        public static IPlayer FindClosestPlayer(Vector3 position, float maxDistance = Mathf.Infinity)  => FindClosestPlayer(position, out float _, maxDistance);

        public static IPlayer FindClosestPlayer(Vector3 position, bool includeDeadPlayers) => FindClosestPlayer(position, out float _, Mathf.Infinity, includeDeadPlayers);

        /// <summary>
        /// Walks the registered players, skipping null entries and, unless includeDeadPlayers is
        /// set, knocked-out ones, and compares squared distances so no square root is taken per
        /// player.
        /// </summary>
        public static IPlayer FindClosestPlayer(Vector3 position, out float distance, float maxDistance = Mathf.Infinity, bool includeDeadPlayers = false)
        {
            IPlayer closestPlayer = null;
            float maxDistance_sqr = maxDistance * maxDistance;
            for (int i = 0; i < PlayerRegistry.AllPlayers.Count; i++)
            {
                var player = PlayerRegistry.AllPlayers[i];
                if (player == null) continue;

                if (!includeDeadPlayers && player.Statistics.KnockedOut) continue;

                float distance_sqr = (player.transform.position - position).sqrMagnitude;

                // Lowering the limit on each hit makes it the running best: with maxDistance 10
                // the limit starts at 100, a player 6 away lowers it to 36, one 3 away to 9, and
                // the 3-away player wins; a player exactly at the limit is not taken.
                if (distance_sqr < maxDistance_sqr)
                {
                    closestPlayer = player;
                    maxDistance_sqr = distance_sqr;
                }
            }

            // If no player qualified, the result is null and distance comes out as maxDistance
            // itself, Infinity by default.
            distance = Mathf.Sqrt(maxDistance_sqr);

            return closestPlayer;
        }

        public static IEnumerator<IPlayer> AllPlayers()
        {
            foreach (var player in PlayerRegistry.AllPlayers)
                yield return player;
        }

        public static IEnumerator<IPlayer> LocalPlayers()
        {
            foreach (var player in PlayerRegistry.AllPlayers)
            {
                if (player.IsOwner)
                    yield return player;
            }
        }

        /// <summary>
        /// Writes matches from index 0 and returns how many were written; slots past that count
        /// keep their old contents. The enumerator is advanced and not reset, so each call needs a
        /// fresh one.
        /// </summary>
        public static int FindPlayers_NonAlloc(IPlayer[] buffer, Vector3 position, float maxDistance = Mathf.Infinity, IEnumerator<IPlayer> players = null)
        {
            if (buffer == null || buffer.Length == 0) return 0;

            if (players.IsNullOrDestroyed())
                players = AllPlayers();

            float maxDistance_sqr = maxDistance * maxDistance;

            int count = 0;
            while (players.MoveNext())
            {
                // Once the buffer is full, further matches are dropped, so the count never exceeds
                // buffer.Length.
                if (count >= buffer.Length) break;

                var player = players.Current;
                if (player == null) continue;

                float distance_sqr = (player.transform.position - position).sqrMagnitude;

                if (distance_sqr < maxDistance_sqr) buffer[count++] = player;
            }

            return count;
        }

        public static bool IsLocalPlayer(this IPlayer player)
        {
            // In local co-op every non-null player counts as local; otherwise only the registry's
            // LocalPlayer does.
            if (Game.Mode.IsLocalCoop())
                return player != null;

            return PlayerRegistry.LocalPlayer == player;
        }

        public static bool IsLocalPeer(this Renmelia.Peer peer) => PlayerRegistry.LocalPeer == peer;

        /// <summary>
        /// The peer with Id 0 is treated as the server.
        /// </summary>
        public static bool IsServerPeer(this Renmelia.Peer peer) => peer.Id == 0;

        private static bool IdMatches(Renmelia.Peer peer, int id) => peer.Id == id;
        /// <summary>
        /// Goes through GetPlayerId_Safe, so null or destroyed players compare as -1.
        /// </summary>
        private static bool IdMatches(IPlayer player, int id) => GetPlayerId_Safe(player) == id;
        private static bool IdMatches(IGameCamera camera, int id) => camera.Id == id;



        /// <summary>
        /// Sets the active state of each player's object and, when present, its camera and UI
        /// objects together.
        /// </summary>
        public static void SetPlayerBundlesActive(bool active)
        {
            foreach (var player in PlayerRegistry.AllPlayers)
            {
                player.transform.gameObject.SetActive(active);
                if (player.PlayerCamera != null)
                    player.PlayerCamera.transform.gameObject.SetActive(active);

                if (player.PlayerUI != null)
                    player.PlayerUI.transform.gameObject.SetActive(active);
            }
        }


        public static bool AllPlayersPresent()
        {
            int validPeers = PlayerRegistry.GetValidPeersCount();

            // True only when players, cameras and valid peers are equal in number; for example 2
            // peers, 2 players and 1 camera gives false.
            return PlayerRegistry.AllPlayers.Count == Cameras.AllCameras.Count
                && PlayerRegistry.AllPlayers.Count == validPeers;
        }
        public static bool AnyPlayersPresent() => PlayerRegistry.AllPlayers.Count > 0;

        public static bool AllPeersPresent() => PlayerRegistry.GetValidPeersCount() == Game.Mode.GetPlayersCount();
        public static bool AnyPeersPresent() => PlayerRegistry.GetValidPeersCount() > 0;



        /// <summary>
        /// Outside multiplayer the local custom options decide; the two methods below follow the
        /// same rule.
        /// </summary>
        public static EGameDifficultyMode GetServerGameDifficulty()
        {
            if (!Game.Mode.IsMultiplayer())
                return global::Options.CustomSettings.Difficulty;

            return PlayerRegistry.ServerPeer.GameDifficulty;
        }

        public static EGameWildlifeMode GetServerWildlifeMode()
        {
            if (!Game.Mode.IsMultiplayer())
                return global::Options.CustomSettings.Wildlife;

            return PlayerRegistry.ServerPeer.Wildlife;
        }

        public static EGameStartingCrate GetServerStartingCrate()
        {
            if (!Game.Mode.IsMultiplayer())
                return global::Options.CustomSettings.StartingCrate;

            return PlayerRegistry.ServerPeer.StartingCrate;
        }
    }
}
