// Stand-in for the Google Play Games real-time multiplayer service (a server: not rebuilt). The
// room is local: the example or a test gives its participants, what the player sends is handed to
// them, and they deliver their own messages, readiness, progress and leaving to the listener.
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
        public LocalRoom RealTime { get; } = new LocalRoom();
    }

    public class LocalRoom
    {
        RealTimeMultiplayerListener listener;
        readonly List<Participant> partecipanti = new List<Participant>();
        readonly Dictionary<string, Action<string, byte[]>> riceventi = new Dictionary<string, Action<string, byte[]>>();
        Participant self;

        // The menu's call: the player enters a room with this listener.
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener)
        {
            this.listener = listener;
            partecipanti.Clear(); riceventi.Clear();
            self = new Participant("p0", "Giocatore", null);
            partecipanti.Add(self);
        }

        public void SendMessageToAll(bool reliable, byte[] data)
        {
            foreach (var r in riceventi.Values.ToList()) r(self.ParticipantId, data);
        }

        public List<Participant> GetConnectedParticipants() => partecipanti.ToList();
        public Participant GetSelf() => self;
        public Participant GetParticipant(string participantId) => partecipanti.FirstOrDefault(p => p.ParticipantId == participantId);

        public void LeaveRoom()
        {
            partecipanti.Clear(); riceventi.Clear();
            listener?.OnLeftRoom();
            listener = null;
        }

        // The other participants, as the example or a test plays them.
        public void Join(Participant p, Action<string, byte[]> ricevi) { partecipanti.Add(p); riceventi[p.ParticipantId] = ricevi; }
        public void ReportProgress(float percent) => listener?.OnRoomSetupProgress(percent);
        public void Deliver(string senderId, byte[] data, bool reliable) => listener?.OnRealTimeMessageReceived(reliable, senderId, data);

        public void Leave(string participantId)
        {
            var p = GetParticipant(participantId);
            listener?.OnParticipantLeft(p);
            partecipanti.Remove(p); riceventi.Remove(participantId);
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Player
    {
        public string DisplayName { get; }
        public Player(string displayName) { DisplayName = displayName; }
    }

    public class Participant
    {
        public string ParticipantId { get; }
        public string DisplayName { get; }
        public Player Player { get; }
        public Participant(string participantId, string displayName, Player player) { ParticipantId = participantId; DisplayName = displayName; Player = player; }
    }

    public interface RealTimeMultiplayerListener
    {
        void OnRoomSetupProgress(float percent);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }
}
