// Stand-in backend: NPC dialogue and the NPCs' quests of one connection (offer, accept, progress, follow, delete, complete).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.Network;

namespace GameServer
{
    /// <summary>
    /// A quest an NPC offers: the map JSON's "quests" [{id,npc,type,level,name,description,goals,gold,crystal,exp}], which only
    /// the server reads; its "questbar" (same form) are the quests on the NPC's quest board (SessionQuestBar).
    /// </summary>
    public class WorldQuest
    {
        public string Id, Name, Description;
        public int Npc, Type, Level, Gold, Crystal, Exp;
        /// <summary>On the NPC's quest board rather than offered in its dialogue.</summary>
        public bool Board;
        /// <summary>The goals: {type (QuestBehaviorType: 0 NPC, 2 ITEM, 4 MONSTER), id (item or monster kind), max, text}.</summary>
        public List<QuestGoal> Goals = new List<QuestGoal>();

        public static void Load(World world, JsonElement map, string key)
        {
            JsonElement list;
            if (!map.TryGetProperty(key, out list)) return;
            foreach (JsonElement q in list.EnumerateArray())
            {
                WorldQuest quest = new WorldQuest
                {
                    Id = q.GetProperty("id").GetString(), Npc = q.GetProperty("npc").GetInt32(), Type = q.GetProperty("type").GetInt32(),
                    Level = q.GetProperty("level").GetInt32(), Name = q.GetProperty("name").GetString(), Description = q.GetProperty("description").GetString(),
                    Gold = q.GetProperty("gold").GetInt32(), Crystal = q.GetProperty("crystal").GetInt32(), Exp = q.GetProperty("exp").GetInt32(),
                    Board = key == "questbar",
                };
                foreach (JsonElement g in q.GetProperty("goals").EnumerateArray())
                {
                    JsonElement v;
                    quest.Goals.Add(new QuestGoal
                    {
                        Type = g.GetProperty("type").GetInt32(), Text = g.GetProperty("text").GetString(),
                        Id = g.TryGetProperty("id", out v) ? v.GetInt32() : 0, Max = g.TryGetProperty("max", out v) ? v.GetInt32() : 1,
                    });
                }
                world.Quests.Add(quest);
            }
        }
    }

    public class QuestGoal
    {
        public int Type, Id, Max;
        public string Text;
    }

    /// <summary>A character's quests: the ones taken (quest id → progress per goal) and the ones done.</summary>
    public class QuestLog
    {
        static readonly ConditionalWeakTable<Character, QuestLog> sLogs = new ConditionalWeakTable<Character, QuestLog>();

        public Dictionary<string, int[]> Taken = new Dictionary<string, int[]>();
        public HashSet<string> Done = new HashSet<string>();
        /// <summary>The quest offered and not answered yet, or null.</summary>
        public string Offered;
        /// <summary>The quest whose reward waits for the player's answer, or null.</summary>
        public string Completing;

        public static QuestLog Of(Character c) { return sLogs.GetValue(c, k => new QuestLog()); }
    }

    public partial class Session
    {
        const int GoalNpc = (int)QuestBehaviorType.NPC, GoalItem = (int)QuestBehaviorType.ITEM, GoalMonster = (int)QuestBehaviorType.MONSTER;

        /// <summary>The NPC the player talks to (its unit id), or 0.</summary>
        int mTalkingTo;

        QuestLog Quests { get { return QuestLog.Of(mCharacter); } }

        WorldQuest QuestById(string id)
        {
            return mServer.World.Maps.Values.SelectMany(w => w.Quests).FirstOrDefault(q => q.Id == id);
        }

        /// <summary>The NPC dialogue and quest commands; false when the command is not one of them.</summary>
        bool OnQuestCommand(int command, byte[] body)
        {
            if (command == Commands.Game("UNIT_INTERACTIVE")) return OnTalk(BitConverter.ToInt32(body, 0));
            if (command == Commands.Game("NPC_MENU")) OnNpcMenu(body[0]);
            else if (command == Commands.Game("NPC_BUTTON_NEXT")) Send(WriteNpcMessage(new PacketWriter(), "Come back when you are ready, " + mCharacter.Name + ".").Command(ServerPacket.NPC_BUTTON_CLOSE));
            else if (command == Commands.Game("NPC_BUTTON_CLOSE") || command == Commands.Game("NPC_BUTTON_EXIT")) EndTalk();
            else if (command == Commands.Game("QUEST_ADD")) OnQuestAnswer(body[0] != 0);
            else if (command == Commands.Game("QUEST_DELETE")) OnQuestDelete(Encoding.UTF8.GetString(body, 2, BitConverter.ToInt16(body, 0)));
            else if (command == Commands.Game("QUEST_FOLLOW")) OnQuestFollow(Encoding.UTF8.GetString(body, 2, BitConverter.ToInt16(body, 0)));
            else if (command == Commands.Game("QUEST_COMPLETE")) OnQuestCompleteAnswer(body[0] != 0);
            else return false;
            return true;
        }

        /// <summary>The quests the NPC offers on this map that the character has neither taken nor done.</summary>
        List<WorldQuest> Offers(WorldUnit npc)
        {
            QuestLog log = Quests;
            lock (log) return Here.Quests.Where(q => q.Npc == npc.Id && !q.Board && !log.Taken.ContainsKey(q.Id) && !log.Done.Contains(q.Id)).ToList();
        }

        /// <summary>
        /// The interact button on an NPC of the map (UNIT_INTERACTIVE: Int32 id): its dialogue (NPC_MESSAGE "[name]", NPC_IMAGE
        /// its view id with the first pose and eyes, a line, NPC_MENU). A taken quest of that NPC whose other goals are met has
        /// its talk goal done and waits to be completed (QUEST_COMPLETE: the quest shows its reward); otherwise the NPC offers its
        /// quests as menu choices.
        /// </summary>
        bool OnTalk(int id)
        {
            WorldUnit npc = Here.Npcs.FirstOrDefault(n => n.Id == id);
            if (npc == null || !InWorld) return false;
            mTalkingTo = id;
            QuestLog log = Quests;
            PacketWriter p = new PacketWriter();
            WriteNpcMessage(p, "[" + npc.Name + "]").Command(ServerPacket.NPC_IMAGE).Int32(npc.NpcId).Int16(1).Int16(1);
            WorldQuest ready;
            lock (log) ready = Here.Quests.FirstOrDefault(q => q.Npc == id && !q.Board && log.Taken.ContainsKey(q.Id) && OtherGoalsMet(q, log.Taken[q.Id]));
            if (ready != null)
            {
                int[] progress;
                lock (log)
                {
                    progress = log.Taken[ready.Id];
                    log.Completing = ready.Id;
                }
                for (int goal = 0; goal < ready.Goals.Count; goal++)
                    if (ready.Goals[goal].Type == GoalNpc && progress[goal] == 0)
                    {
                        progress[goal] = 1;
                        WriteQuestFlag(p, ready.Id, goal, true);
                    }
                WriteNpcMessage(p, "Well done, " + mCharacter.Name + "! Here is your reward.");
                p.Command(ServerPacket.NPC_UI_EXIT);
                p.Command(ServerPacket.QUEST_COMPLETE).BeginLength().Bytes(Encoding.UTF8.GetBytes(ready.Id)).EndLength();
                Send(p);
                return true;
            }
            List<WorldQuest> offers = Offers(npc);
            WriteNpcMessage(p, offers.Count > 0 ? "Hello, " + mCharacter.Name + ". Could you help me?" : "Hello, " + mCharacter.Name + ".");
            List<string> menu = offers.Select(q => "{" + QuestMark(q.Type) + "}" + q.Name).ToList();
            if (offers.Count > 0) menu.Add("Tell me more");
            menu.AddRange(npc.Services.Select(service => "[" + service + "]"));
            menu.Add(offers.Count > 0 || npc.Services.Count == 0 ? "Goodbye" : "[exit]");
            WriteNpcMenu(p, menu);
            Send(p);
            return true;
        }

        /// <summary>
        /// An NPC's record on the minimap or the world map (MINIMAP_SPAWN, MAPICON_SPAWN: len, Int32 id, Int32 type, Int16 x, y,
        /// byte icon, byte quest state): a quest of the NPC whose reward waits (SUCCEED), one it offers (AVAILABLE), one taken
        /// (UNFINISHED), else NONE.
        /// </summary>
        void WriteNpcIcon(PacketWriter p, ServerPacket command, World world, WorldUnit npc)
        {
            QuestLog log = Quests;
            QuestState state;
            lock (log)
            {
                List<WorldQuest> quests = world.Quests.Where(q => q.Npc == npc.Id && !q.Board && !log.Done.Contains(q.Id)).ToList();
                state = quests.Any(q => log.Taken.ContainsKey(q.Id) && OtherGoalsMet(q, log.Taken[q.Id])) ? QuestState.SUCCEED
                    : quests.Any(q => !log.Taken.ContainsKey(q.Id)) ? QuestState.AVAILABLE : quests.Count > 0 ? QuestState.UNFINISHED : QuestState.NONE;
            }
            p.Command(command).BeginLength().Int32(npc.Id).Int32((int)Game.GameBundle.DataModel.Unit.UnitType.NPC).Int16(npc.X).Int16(npc.Y)
                .Byte(npc.Icon).Byte((int)state).EndLength();
        }

        static char QuestMark(int type)
        {
            return type == (int)QuestType.SCENARIO ? 'm' : type == (int)QuestType.DAILY ? 'd' : type == (int)QuestType.EVENT ? 'e' : 's';
        }

        static PacketWriter WriteNpcMessage(PacketWriter p, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            return p.Command(ServerPacket.NPC_MESSAGE).Int16(bytes.Length).Bytes(bytes);
        }

        /// <summary>NPC_MENU: len, byte n, n × (byte length, UTF-8).</summary>
        static void WriteNpcMenu(PacketWriter p, List<string> entries)
        {
            p.Command(ServerPacket.NPC_MENU).BeginLength().Byte(entries.Count);
            foreach (string entry in entries)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(entry);
                p.Byte(bytes.Length).Bytes(bytes);
            }
            p.EndLength();
        }

        /// <summary>
        /// A menu choice (byte index): a quest is offered (QUEST_ADD with the offer flag); "Tell me more" (after the offers)
        /// tells the first offer's story and waits for Next (NPC_BUTTON_NEXT), whose answer is a last line and the close button;
        /// a service of the NPC ("services" of the map's npcs: "shop", "questbar") opens; the last choice ends the talk.
        /// </summary>
        void OnNpcMenu(int index)
        {
            WorldUnit npc = Here.Npcs.FirstOrDefault(n => n.Id == mTalkingTo);
            List<WorldQuest> offers = npc == null ? new List<WorldQuest>() : Offers(npc);
            if (index >= offers.Count)
            {
                int at = index - offers.Count - (offers.Count > 0 ? 1 : 0);
                string service = npc != null && at >= 0 && at < npc.Services.Count ? npc.Services[at] : null;
                if (at < 0) Send(WriteNpcMessage(new PacketWriter(), offers[0].Description).Command(ServerPacket.NPC_BUTTON_NEXT));
                else if (service == "shop") OpenShop(npc);
                else if (service == "questbar") OpenQuestBar(npc);
                else EndTalk();
                return;
            }
            QuestLog log = Quests;
            lock (log) log.Offered = offers[index].Id;
            PacketWriter p = new PacketWriter();
            WriteQuest(p, offers[index], new int[offers[index].Goals.Count], true);
            Send(p);
        }

        /// <summary>The NPC's shop (SessionShop).</summary>
        partial void OpenShop(WorldUnit npc);

        /// <summary>The NPC's quest board (SessionQuestBar).</summary>
        partial void OpenQuestBar(WorldUnit npc);

        void EndTalk()
        {
            mTalkingTo = 0;
            Send(new PacketWriter().Command(ServerPacket.NPC_UI_EXIT));
        }

        /// <summary>
        /// QUEST_ADD: len, bool success, byte type, bool party, Int16 level, Int32 time, s16 id, name, description, byte n,
        /// n goals (byte type, bool done, s16 text, ITEM/MONSTER: Int32 id, max, amount), Int32 gold, crystal, exp, byte 0
        /// items, bool offer. With a QuestState, a row of the quest board (QUESTBAR_INFO_PRE_LOAD): the state as a byte after
        /// the time, and no offer flag.
        /// </summary>
        void WriteQuest(PacketWriter p, WorldQuest q, int[] progress, bool offer, int state = -1)
        {
            p.Command(state < 0 ? ServerPacket.QUEST_ADD : ServerPacket.QUESTBAR_INFO_PRE_LOAD).BeginLength().Bool(GoalsMet(q, progress))
                .Byte(q.Type).Bool(false).Int16(q.Level).Int32((int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() & int.MaxValue));
            if (state >= 0) p.Byte(state);
            p.String16(q.Id).String16(q.Name).String16(q.Description).Byte(q.Goals.Count);
            for (int goal = 0; goal < q.Goals.Count; goal++)
            {
                QuestGoal g = q.Goals[goal];
                p.Byte(g.Type).Bool(progress[goal] >= g.Max).String16(g.Text);
                if (g.Type != GoalNpc) p.Int32(g.Id).Int32(g.Max).Int32(progress[goal]);
            }
            p.Int32(q.Gold).Int32(q.Crystal).Int32(q.Exp).Byte(0);
            if (state < 0) p.Bool(offer);
            p.EndLength();
        }

        static bool GoalsMet(WorldQuest q, int[] progress)
        {
            for (int goal = 0; goal < q.Goals.Count; goal++) if (progress[goal] < q.Goals[goal].Max) return false;
            return true;
        }

        static bool OtherGoalsMet(WorldQuest q, int[] progress)
        {
            for (int goal = 0; goal < q.Goals.Count; goal++) if (q.Goals[goal].Type != GoalNpc && progress[goal] < q.Goals[goal].Max) return false;
            return true;
        }

        /// <summary>The player's answer to the offer: accepted, the quest is taken.</summary>
        void OnQuestAnswer(bool accept)
        {
            QuestLog log = Quests;
            WorldQuest q;
            lock (log)
            {
                q = log.Offered == null ? null : QuestById(log.Offered);
                log.Offered = null;
            }
            if (q != null && accept) Take(q);
        }

        /// <summary>The quest taken unless it is already (QUEST_ADD, the bag's items already counted).</summary>
        void Take(WorldQuest q)
        {
            QuestLog log = Quests;
            int[] progress;
            lock (log)
            {
                if (log.Taken.ContainsKey(q.Id)) return;
                progress = new int[q.Goals.Count];
                for (int goal = 0; goal < q.Goals.Count; goal++)
                    if (q.Goals[goal].Type == GoalItem) progress[goal] = Math.Min(q.Goals[goal].Max, Held(q.Goals[goal].Id));
                log.Taken[q.Id] = progress;
            }
            PacketWriter p = new PacketWriter();
            WriteQuest(p, q, progress, false);
            Send(p);
        }

        /// <summary>QUEST_BEHAVIOR_UPDATE_FLAG: len, s16 id, byte goal, bool done.</summary>
        static void WriteQuestFlag(PacketWriter p, string id, int goal, bool done)
        {
            p.Command(ServerPacket.QUEST_BEHAVIOR_UPDATE_FLAG).BeginLength().String16(id).Byte(goal).Bool(done).EndLength();
        }

        /// <summary>
        /// A goal's count changes for each taken quest with a goal of that type and id (a monster killed, the bag's count of an
        /// item): QUEST_BEHAVIOR_UPDATE_VALUE (len, s16 id, byte goal, Int32 amount), and the goal's flag once it is reached.
        /// </summary>
        void QuestProgress(PacketWriter p, int type, int id, Func<int, int> count)
        {
            QuestLog log = Quests;
            lock (log)
                foreach (KeyValuePair<string, int[]> taken in log.Taken)
                {
                    WorldQuest q = QuestById(taken.Key);
                    for (int goal = 0; q != null && goal < q.Goals.Count; goal++)
                    {
                        QuestGoal g = q.Goals[goal];
                        if (g.Type != type || g.Id != id || taken.Value[goal] >= g.Max) continue;
                        taken.Value[goal] = Math.Min(g.Max, count(taken.Value[goal]));
                        p.Command(ServerPacket.QUEST_BEHAVIOR_UPDATE_VALUE).BeginLength().String16(q.Id).Byte(goal).Int32(taken.Value[goal]).EndLength();
                        if (taken.Value[goal] >= g.Max) WriteQuestFlag(p, q.Id, goal, true);
                    }
                }
        }

        /// <summary>A monster of that kind killed by the player.</summary>
        void QuestKill(PacketWriter p, int mobId) { QuestProgress(p, GoalMonster, mobId, n => n + 1); }

        /// <summary>An item of that id came into the bag.</summary>
        void QuestCollect(PacketWriter p, int itemId) { QuestProgress(p, GoalItem, itemId, n => Held(itemId)); }

        /// <summary>The quest given up: QUEST_DELETE (len, raw id); it can be taken again.</summary>
        void OnQuestDelete(string id)
        {
            QuestLog log = Quests;
            lock (log) if (!log.Taken.Remove(id)) return;
            Send(new PacketWriter().Command(ServerPacket.QUEST_DELETE).BeginLength().Bytes(Encoding.UTF8.GetBytes(id)).EndLength());
        }

        /// <summary>The map of the quest's NPC (QUEST_FOLLOW: len, raw map name): the map panel opens its minimap.</summary>
        void OnQuestFollow(string id)
        {
            QuestLog log = Quests;
            lock (log) if (!log.Taken.ContainsKey(id)) return;
            World world = mServer.World.Maps.Values.FirstOrDefault(w => w.Quests.Any(q => q.Id == id));
            if (world == null) return;
            Send(new PacketWriter().Command(ServerPacket.QUEST_FOLLOW).BeginLength().Bytes(Encoding.UTF8.GetBytes(world.Map)).EndLength());
        }

        /// <summary>The answer to the reward: accepted, the quest is completed; refused, it stays taken.</summary>
        void OnQuestCompleteAnswer(bool accept)
        {
            QuestLog log = Quests;
            WorldQuest q;
            lock (log) q = log.Completing == null ? null : QuestById(log.Completing);
            PacketWriter p = new PacketWriter();
            if (q == null || !accept || !Complete(q, p)) return;
            lock (log) log.Completing = null;
            Send(p);
        }

        /// <summary>
        /// A taken quest whose goals are met, its items in the bag, is done: the items its goals ask for are taken (INVENTORY_UPDATE
        /// or INVENTORY_DELETE), its gold, crystal and experience are paid (PLAYER_STATUS_INT) and it leaves the list (QUEST_DELETE),
        /// written to p; false (nothing written) otherwise.
        /// </summary>
        bool Complete(WorldQuest q, PacketWriter p)
        {
            QuestLog log = Quests;
            lock (log)
            {
                if (!log.Taken.ContainsKey(q.Id) || !GoalsMet(q, log.Taken[q.Id]) || q.Goals.Any(g => g.Type == GoalItem && Held(g.Id) < g.Max)) return false;
                log.Taken.Remove(q.Id);
                log.Done.Add(q.Id);
            }
            foreach (QuestGoal g in q.Goals) if (g.Type == GoalItem) TakeItem(p, g.Id, g.Max);
            Character c = mCharacter;
            lock (mServer.Store)
            {
                c.Gold += q.Gold;
                c.Exp += q.Exp;
                mAccount.Crystal += q.Crystal;
            }
            WriteGold(p, c).Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.EXP).Int32(c.Exp)
                .Command(ServerPacket.PLAYER_STATUS_INT).Int16((int)StatusID.CRYSTAL).Int32(mAccount.Crystal)
                .Command(ServerPacket.QUEST_DELETE).BeginLength().Bytes(Encoding.UTF8.GetBytes(q.Id)).EndLength();
            return true;
        }

        /// <summary>The character's taken quests, on entering the world.</summary>
        void WriteQuests(PacketWriter p)
        {
            QuestLog log = Quests;
            lock (log)
                foreach (KeyValuePair<string, int[]> taken in log.Taken)
                {
                    WorldQuest q = QuestById(taken.Key);
                    if (q != null) WriteQuest(p, q, taken.Value, false);
                }
        }
    }
}
