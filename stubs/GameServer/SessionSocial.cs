// Stand-in backend: maps (warps, minimap), quests, groups (friends, party) and announcements of one connection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.Network;

namespace GameServer
{
    public partial class Session
    {
        /// <summary>The world map the character is on (a name of World.Maps), null for the start map.</summary>
        string mMap;

        /// <summary>The world map the character is on.</summary>
        World Here
        {
            get
            {
                World world;
                return mMap != null && mServer.World.Maps.TryGetValue(mMap, out world) ? world : mServer.World;
            }
        }

        /// <summary>The map, group and quest commands; false when the command is not one of them (or others handle it too).</summary>
        bool OnSocialCommand(int command, byte[] body)
        {
            if (command == Commands.Game("SYNC_WAYPOINT")) { OnWalkTo(body); return !InWorld; }
            if (command == Commands.Game("MINIMAP_SPAWN")) OnMinimapSpawn(Encoding.UTF8.GetString(body, 4, BitConverter.ToInt16(body, 2)));
            else if (command == Commands.Game("MINIMAP_END")) { }
            else if (command == Commands.Game("GROUP_MEMBER")) OnGroupMember(BitConverter.ToInt32(body, 0), body[4]);
            else if (command == Commands.Game("GROUP_INVITE")) OnGroupInvite(body[2], Encoding.UTF8.GetString(body, 5, BitConverter.ToInt16(body, 3)));
            else if (command == Commands.Game("GROUP_ACCEPT")) OnGroupAccept(body[0], BitConverter.ToInt32(body, 1), body[5] != 0);
            else if (command == Commands.Game("GROUP_DELETE")) OnGroupDelete(body[0], BitConverter.ToInt32(body, 1));
            else if (command == Commands.Game("PARTY_UPDATE_LEADER")) OnPartyUpdateLeader(BitConverter.ToInt32(body, 0));
            else if (command == Commands.Game("LOOT_ITEM")) OnLootItem(body[0], BitConverter.ToInt32(body, 1));
            else return false;
            return true;
        }

        //////////////// maps ////////////////

        /// <summary>
        /// A walk (Int16 size, byte n, n × {byte dir, float x, float y, float time, float scale, byte action}): a
        /// walk over a warp's tile, from the last point to each waypoint, takes the player to the warp's map.
        /// </summary>
        void OnWalkTo(byte[] body)
        {
            if (!InWorld) return;
            float fromX = 32f * (mCharacter.Y - mCharacter.X), fromY = -16f * (mCharacter.X + mCharacter.Y) - 16f;
            if (mWalked) { fromX = mWalkX; fromY = mWalkY; }
            for (int i = 0, at = 3; i < body[2]; i++, at += 18)
            {
                float toX = BitConverter.ToSingle(body, at + 1), toY = BitConverter.ToSingle(body, at + 5);
                int steps = 1 + (int)(Math.Max(Math.Abs(toX - fromX), Math.Abs(toY - fromY)) / 4f);
                for (int k = 1; k <= steps; k++)
                {
                    WorldUnit warp = WarpAt(fromX + (toX - fromX) * k / steps, fromY + (toY - fromY) * k / steps);
                    if (warp != null && WarpTo(warp.NextMap)) return;
                    StepAt(fromX + (toX - fromX) * k / steps, fromY + (toY - fromY) * k / steps);
                }
                fromX = mWalkX = toX;
                fromY = mWalkY = toY;
                mWalked = true;
            }
        }

        float mWalkX, mWalkY;
        bool mWalked;

        /// <summary>The warp on the tile of a point of the map: tile (x, y) is at (32 (y - x), -16 (x + y) - 16).</summary>
        WorldUnit WarpAt(float px, float py)
        {
            float sum = -(py + 16f) / 16f, diff = px / 32f;
            int x = (int)Math.Round((sum - diff) / 2f), y = (int)Math.Round((sum + diff) / 2f);
            return Here.Warps.FirstOrDefault(w => w.X == x && w.Y == y);
        }

        /// <summary>The player leaves this map for the named world map's start tile (WARP); false when there is no such map.</summary>
        public bool WarpTo(string map)
        {
            World world;
            if (!mServer.World.Maps.TryGetValue(map, out world)) return false;
            LeaveWorld();
            lock (mServer.Store)
            {
                mMap = map;
                mWalked = false;
                mCharacter.X = world.StartX;
                mCharacter.Y = world.StartY;
            }
            Send(new PacketWriter().Command(ServerPacket.WARP).Fixed(map, 50));
            return true;
        }

        /// <summary>The icons of the named map: MINIMAP_SPAWN for each NPC (its icon, the character's quest state) and warp (next map).</summary>
        void OnMinimapSpawn(string map)
        {
            World world;
            if (!mServer.World.Maps.TryGetValue(map, out world)) return;
            PacketWriter p = new PacketWriter();
            foreach (WorldUnit npc in world.Npcs) WriteNpcIcon(p, ServerPacket.MINIMAP_SPAWN, world, npc);
            foreach (WorldUnit warp in world.Warps)
                p.Command(ServerPacket.MINIMAP_SPAWN).BeginLength().Int32(warp.Id).Int32((int)UnitType.WARP).Int16(warp.X).Int16(warp.Y)
                    .String16(warp.NextMap).EndLength();
            if (p.Length > 0) Send(p);
        }

        //////////////// groups: 0 all (the players in the world), 1 friends, 2 the party ////////////////

        const int GroupAll = 0, GroupFriend = 1, GroupParty = 2;

        /// <summary>The group invites this player has had and not answered: group type → the inviter's character id.</summary>
        readonly Dictionary<int, int> mInvites = new Dictionary<int, int>();

        Session InWorldSession(int characterId)
        {
            return mServer.InWorld(Channel, this).FirstOrDefault(s => s.Character.Id == characterId);
        }

        /// <summary>
        /// The character leaves the world (logout, back to the channels): the others on the map see it go, its friends and
        /// guild members in the world see it offline (GROUP_MEMBER_OFFLINE: byte type, Int32 id, bool offline).
        /// </summary>
        void LeaveGame()
        {
            LeaveWorld();
            if (mPhase != Phase.Game) return;
            int[] friends;
            lock (mServer.Store) friends = mCharacter.Friends.ToArray();
            foreach (int[] member in friends.Select(id => new[] { GroupFriend, id })
                .Concat(mServer.Store.Guild(mCharacter.Guild).Where(c => c != mCharacter).Select(c => new[] { GroupGuild, c.Id })))
            {
                Session session = InWorldSession(member[1]);
                if (session != null) session.Send(new PacketWriter().Command(ServerPacket.GROUP_MEMBER_OFFLINE).Byte(member[0]).Int32(mCharacter.Id).Bool(true));
            }
        }

        /// <summary>GROUP_MEMBER: len, Int32 loadId, byte type, Int32 id, s16 name, Int16 level, byte job, bool online.</summary>
        static PacketWriter WriteMember(PacketWriter p, int loadId, int type, Character c, bool online)
        {
            return p.Command(ServerPacket.GROUP_MEMBER).BeginLength().Int32(loadId).Byte(type).Int32(c.Id).String16(c.Name)
                .Int16(c.Level).Byte(c.Job).Bool(online).EndLength();
        }

        /// <summary>The members of the group, then GROUP_MEMBER_COUNT (Int32 loadId, byte type, Int16 count).</summary>
        void OnGroupMember(int loadId, int type)
        {
            PacketWriter p = new PacketWriter();
            int count = 0;
            if (type == GroupAll)
                foreach (Session other in mServer.InWorld(Channel, this)) { WriteMember(p, loadId, type, other.Character, true); count++; }
            else if (type == GroupFriend)
            {
                int[] friends;
                lock (mServer.Store) friends = mCharacter.Friends.ToArray();
                foreach (int id in friends)
                {
                    Character friend = mServer.Store.CharacterById(id);
                    if (friend == null) continue;
                    WriteMember(p, loadId, type, friend, InWorldSession(id) != null);
                    count++;
                }
            }
            else if (type == GroupGuild) count = WriteGuild(p, loadId, type);
            else if (type == GroupParty && mParty != null)
                foreach (Character member in PartyCharacters()) { WritePartyMember(p, loadId, member); count++; }
            Send(p.Command(ServerPacket.GROUP_MEMBER_COUNT).Int32(loadId).Byte(type).Int16(count));
        }

        /// <summary>The named player in the world gets GROUP_INVITE (len, byte type, Int32 id, s16 name, byte job, Int16 level).</summary>
        void OnGroupInvite(int type, string name)
        {
            Session target = mServer.InWorld(Channel, this).FirstOrDefault(s => string.Equals(s.Character.Name, name, StringComparison.OrdinalIgnoreCase));
            if (target == null || (type != GroupFriend && type != GroupParty)) return;
            lock (mServer.Store) if (type == GroupFriend && mCharacter.Friends.Contains(target.Character.Id)) return;
            if (type == GroupParty && (target.mParty != null || (mParty != null && (mParty.Leader != mCharacter.Id || mParty.Members.Count >= PartyMax)))) return;
            lock (target.mInvites) target.mInvites[type] = mCharacter.Id;
            target.Send(new PacketWriter().Command(ServerPacket.GROUP_INVITE).BeginLength().Byte(type).Int32(mCharacter.Id)
                .String16(mCharacter.Name).Byte(mCharacter.Job).Int16(mCharacter.Level).EndLength());
        }

        /// <summary>An invite answered: accepted, the two are friends and each gets the other as a member (load id 0).</summary>
        void OnGroupAccept(int type, int id, bool accept)
        {
            int from;
            lock (mInvites)
            {
                if (!mInvites.TryGetValue(type, out from) || from != id) return;
                mInvites.Remove(type);
            }
            Session inviter = InWorldSession(id);
            if (!accept || inviter == null) return;
            if (type == GroupParty) { JoinParty(inviter); return; }
            lock (mServer.Store)
            {
                mCharacter.Friends.Add(id);
                inviter.Character.Friends.Add(mCharacter.Id);
            }
            Send(WriteMember(new PacketWriter(), 0, type, inviter.Character, true));
            inviter.Send(WriteMember(new PacketWriter(), 0, type, mCharacter, true));
        }

        /// <summary>A friend removed on both sides: GROUP_DELETE (byte type, Int32 id) to each.</summary>
        void OnGroupDelete(int type, int id)
        {
            if (type == GroupParty) { OnPartyDelete(id); return; }
            if (type != GroupFriend) return;
            Character friend = mServer.Store.CharacterById(id);
            lock (mServer.Store)
            {
                if (friend == null || !mCharacter.Friends.Remove(id)) return;
                friend.Friends.Remove(mCharacter.Id);
            }
            Send(new PacketWriter().Command(ServerPacket.GROUP_DELETE).Byte(type).Int32(id));
            Session other = InWorldSession(id);
            if (other != null) other.Send(new PacketWriter().Command(ServerPacket.GROUP_DELETE).Byte(type).Int32(mCharacter.Id));
        }

        //////////////// the party ////////////////

        const int PartyMax = 4;

        /// <summary>A party: its leader's character id and the members' ids (the leader among them), shared by the members' sessions.</summary>
        sealed class Party
        {
            public int Leader;
            public readonly List<int> Members = new List<int>();
            /// <summary>The drops put to the vote: item id and the votes in order of arrival (character id, 0 need, 1 greed, 2 pass).</summary>
            public readonly List<KeyValuePair<int, List<KeyValuePair<int, int>>>> Loots = new List<KeyValuePair<int, List<KeyValuePair<int, int>>>>();
        }

        /// <summary>The party this player is in, or null.</summary>
        Party mParty;

        /// <summary>The party's characters, the leader last.</summary>
        List<Character> PartyCharacters()
        {
            Party party = mParty;
            if (party == null) return new List<Character>();
            lock (party) return party.Members.OrderBy(id => id == party.Leader).Select(id => mServer.Store.CharacterById(id)).Where(c => c != null).ToList();
        }

        /// <summary>GROUP_MEMBER of a party member: the common part, then gender, leader, HP and MP, APP, EQP.</summary>
        PacketWriter WritePartyMember(PacketWriter p, int loadId, Character c)
        {
            p.Command(ServerPacket.GROUP_MEMBER).BeginLength().Int32(loadId).Byte(GroupParty).Int32(c.Id).String16(c.Name)
                .Int16(c.Level).Byte(c.Job).Bool(InWorldSession(c.Id) != null || c == mCharacter).Byte(c.Gender).Bool(mParty.Leader == c.Id)
                .Int32(c.MaxHp).Int32(c.Hp).Int32(c.MaxMp).Int32(c.Mp).Bytes(c.Appearance);
            foreach (int value in c.Equipment) p.Int32(value);
            return p.EndLength();
        }

        /// <summary>
        /// An accepted party invite: the inviter's party (a new one, led by the inviter) takes this player in; this
        /// player gets every member (itself too), each other member gets this player (GROUP_MEMBER, load id 0).
        /// </summary>
        void JoinParty(Session inviter)
        {
            if (mParty != null) return;
            Party party = inviter.mParty ?? new Party { Leader = inviter.Character.Id };
            lock (party)
            {
                if (party.Members.Count >= PartyMax) return;
                if (party.Members.Count == 0) party.Members.Add(inviter.Character.Id);
                party.Members.Add(mCharacter.Id);
            }
            inviter.mParty = mParty = party;
            PacketWriter all = new PacketWriter();
            foreach (Character member in PartyCharacters()) WritePartyMember(all, 0, member);
            Send(all);
            foreach (Session other in PartySessions())
            {
                PacketWriter p = other.WritePartyMember(new PacketWriter(), 0, mCharacter);
                // A new party's leader gets its own record too (the leader mark, its own slot).
                if (other == inviter && party.Members.Count == 2) other.WritePartyMember(p, 0, other.Character);
                other.Send(p);
            }
        }

        /// <summary>This member's HP and MP now, to the party's other members (PARTY_STATUS_INT: Int32 id, Int16 status, Int32 value).</summary>
        void SendPartyStatus()
        {
            Character c = mCharacter;
            byte[] status = new PacketWriter().Command(ServerPacket.PARTY_STATUS_INT).Int32(c.Id).Int16((int)StatusID.HP).Int32(c.Hp)
                .Command(ServerPacket.PARTY_STATUS_INT).Int32(c.Id).Int16((int)StatusID.MP).Int32(c.Mp).ToArray();
            foreach (Session other in PartySessions()) other.Send(status);
        }

        /// <summary>The sessions in the world of the party's other members.</summary>
        List<Session> PartySessions()
        {
            Party party = mParty;
            if (party == null) return new List<Session>();
            int[] ids;
            lock (party) ids = party.Members.ToArray();
            return ids.Where(id => id != mCharacter.Id).Select(InWorldSession).Where(s => s != null).ToList();
        }

        /// <summary>
        /// GROUP_DELETE of the party: this player's own id leaves, another's is a kick by the leader. The one who
        /// goes gets GROUP_DELETE -1 (the whole party), the rest its id; a party of one is over (-1 to the last);
        /// a leader who left hands the lead to the first member left (PARTY_UPDATE_LEADER).
        /// </summary>
        void OnPartyDelete(int id)
        {
            Party party = mParty;
            if (party == null || (id != mCharacter.Id && party.Leader != mCharacter.Id)) return;
            Session gone = id == mCharacter.Id ? this : InWorldSession(id);
            bool over, newLeader = false;
            lock (party)
            {
                if (!party.Members.Remove(id)) return;
                over = party.Members.Count < 2;
                if (party.Leader == id && party.Members.Count > 0) { party.Leader = party.Members[0]; newLeader = true; }
            }
            if (gone != null)
            {
                gone.mParty = null;
                gone.Send(new PacketWriter().Command(ServerPacket.GROUP_DELETE).Byte(GroupParty).Int32(-1));
            }
            List<Session> rest;
            lock (party) rest = party.Members.Select(InWorldSession).Where(s => s != null).ToList();
            foreach (Session other in rest)
            {
                PacketWriter p = new PacketWriter().Command(ServerPacket.GROUP_DELETE).Byte(GroupParty).Int32(over ? -1 : id);
                if (newLeader && !over) p.Command(ServerPacket.PARTY_UPDATE_LEADER).Int32(party.Leader);
                if (over) other.mParty = null;
                other.Send(p);
            }
        }

        /// <summary>The leader hands the lead to a member: PARTY_UPDATE_LEADER (Int32 id) to every member.</summary>
        void OnPartyUpdateLeader(int id)
        {
            Party party = mParty;
            if (party == null) return;
            lock (party)
            {
                if (party.Leader != mCharacter.Id || !party.Members.Contains(id)) return;
                party.Leader = id;
            }
            byte[] leader = new PacketWriter().Command(ServerPacket.PARTY_UPDATE_LEADER).Int32(id).ToArray();
            Send(leader);
            foreach (Session other in PartySessions()) other.Send(leader);
        }

        const int LootTickMs = 15000;

        /// <summary>A drop of a party member goes to the party's vote: LOOT_ITEM (len, UInt16 n, Int32 tick ms, n×{Int32 item, bool need}) to each; false without a party.</summary>
        bool Loot(int itemId)
        {
            Party party = mParty;
            if (party == null) return false;
            lock (party) party.Loots.Add(new KeyValuePair<int, List<KeyValuePair<int, int>>>(itemId, new List<KeyValuePair<int, int>>()));
            byte[] loot = new PacketWriter().Command(ServerPacket.LOOT_ITEM).BeginLength().UInt16(1).Int32(LootTickMs).Int32(itemId).Bool(true).EndLength().ToArray();
            Send(loot);
            foreach (Session other in PartySessions()) other.Send(loot);
            return true;
        }

        /// <summary>
        /// A vote on the party's first open drop of the item; once every member has voted, need beats greed beats pass
        /// (ties to the first vote) and the winner's bag gets it; all passed, no one does.
        /// </summary>
        void OnLootItem(int choice, int itemId)
        {
            Party party = mParty;
            if (party == null || choice > 2) return;
            KeyValuePair<int, int> best;
            lock (party)
            {
                var loot = party.Loots.FirstOrDefault(l => l.Key == itemId && !l.Value.Any(v => v.Key == mCharacter.Id));
                if (loot.Value == null) return;
                loot.Value.Add(new KeyValuePair<int, int>(mCharacter.Id, choice));
                if (party.Members.Any(id => !loot.Value.Any(v => v.Key == id))) return;
                party.Loots.Remove(loot);
                best = loot.Value.OrderBy(v => v.Value).First();
            }
            Session winner = best.Key == mCharacter.Id ? this : InWorldSession(best.Key);
            if (best.Value == 2 || winner == null) return;
            PacketWriter p = new PacketWriter();
            winner.GiveItem(p, itemId, 1);
            winner.QuestCollect(p, itemId);
            winner.Send(p.Command(ServerPacket.ANNOUNMENT_PICK_ITEM).Int32(itemId));
        }

        //////////////// announcements ////////////////

        /// <summary>ANNOUNMENT: len, s16 title, s16 message, Int32 tick.</summary>
        public void Announce(string title, string message, int tick)
        {
            Send(new PacketWriter().Command(ServerPacket.ANNOUNMENT).BeginLength().String16(title).String16(message).Int32(tick).EndLength());
        }

        /// <summary>CHAT_ALERT: len, Int32 -1 (a system alert), s16 "System", s16 text.</summary>
        public void Alert(string text)
        {
            Send(new PacketWriter().Command(ServerPacket.CHAT_ALERT).BeginLength().Int32(-1).String16("System").String16(text).EndLength());
        }
    }
}
