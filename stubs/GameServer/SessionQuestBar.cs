// Stand-in backend: an NPC's quest board (its "questbar" quests) of one connection: the tabs by quest type, take, hand in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.Network;

namespace GameServer
{
    public partial class Session
    {
        /// <summary>The quest board's commands; false when the command is not one of them (giving up is QUEST_DELETE).</summary>
        bool OnQuestBarCommand(int command, byte[] body)
        {
            if (command == Commands.Game("QUESTBAR_INFO_PRE_LOAD")) SendBoard(body[0]);
            else if (command == Commands.Game("QUESTBAR_ADD")) OnQuestBarAdd(Encoding.UTF8.GetString(body, 2, BitConverter.ToInt16(body, 0)));
            else if (command == Commands.Game("QUESTBAR_COMPLETE")) OnQuestBarComplete(Encoding.UTF8.GetString(body, 2, BitConverter.ToInt16(body, 0)));
            else return false;
            return true;
        }

        /// <summary>The board of the NPC the player talks to: its quests on this map that the character has not done.</summary>
        List<WorldQuest> Board()
        {
            QuestLog log = Quests;
            lock (log) return Here.Quests.Where(q => q.Board && q.Npc == mTalkingTo && !log.Done.Contains(q.Id)).ToList();
        }

        /// <summary>"[questbar]" in the NPC's menu: QUESTBAR_OPEN, the number of the board's quests of each QuestType (5 × Int16).</summary>
        partial void OpenQuestBar(WorldUnit npc)
        {
            List<WorldQuest> board = Board();
            PacketWriter p = new PacketWriter().Command(ServerPacket.QUESTBAR_OPEN);
            for (int type = 0; type < 5; type++) p.Int16(board.Count(q => q.Type == type));
            Send(p);
        }

        /// <summary>
        /// A tab (byte QuestType): a QUESTBAR_INFO_PRE_LOAD row per quest of the board of that type, in its QuestState (taken:
        /// SUCCEED once its goals are met, else UNFINISHED; not taken: NONE above the character's level, else AVAILABLE), then
        /// QUESTBAR_INFO_END_LOAD.
        /// </summary>
        void SendBoard(int type)
        {
            QuestLog log = Quests;
            PacketWriter p = new PacketWriter();
            foreach (WorldQuest q in Board().Where(q => q.Type == type))
                lock (log)
                {
                    int[] progress;
                    QuestState state = log.Taken.TryGetValue(q.Id, out progress) ? (GoalsMet(q, progress) ? QuestState.SUCCEED : QuestState.UNFINISHED)
                        : q.Level > mCharacter.Level ? QuestState.NONE : QuestState.AVAILABLE;
                    WriteQuest(p, q, progress ?? new int[q.Goals.Count], false, (int)state);
                }
            Send(p.Command(ServerPacket.QUESTBAR_INFO_END_LOAD));
        }

        /// <summary>Accept (Int16 length, id): a quest of the board not above the character's level is taken as an offer is.</summary>
        void OnQuestBarAdd(string id)
        {
            WorldQuest q = Board().FirstOrDefault(b => b.Id == id);
            if (q != null && q.Level <= mCharacter.Level) Take(q);
        }

        /// <summary>Hand in (Int16 length, id): a quest of the board is completed, then QUESTBAR_COMPLETE (len, byte type, s16 id).</summary>
        void OnQuestBarComplete(string id)
        {
            WorldQuest q = Board().FirstOrDefault(b => b.Id == id);
            PacketWriter p = new PacketWriter();
            if (q == null || !Complete(q, p)) return;
            Send(p.Command(ServerPacket.QUESTBAR_COMPLETE).BeginLength().Byte(q.Type).String16(q.Id).EndLength());
        }
    }
}
