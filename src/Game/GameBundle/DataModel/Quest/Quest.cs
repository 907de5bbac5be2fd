/*
 * Data holder for one quest: type, id, name, description, outcome, time, party flag, level, gold,
 * state, an array of QuestBehavior steps with their behavior type, and a reward dictionary with
 * integer keys and values. These are auto-properties with no checks, so Behaviors and Rewards stay
 * null until assigned, and the story description sits in a DataBindingProperty field.
 */
using System;
using System.Collections.Generic;
using BaseGame;

namespace Game.GameBundle.DataModel.Quest
{
	/// <summary>クエストクラス.</summary>
	public class Quest
	{
		#region Property.
		private BaseGame.DataBindingProperty<string> mStoryDescription = new BaseGame.DataBindingProperty<string>();
		#endregion

		/// <summary>クエストのタイプ.</summary>
		public QuestType Type { get; set; }
		/// <summary>クエストのID.</summary>
		public string Id { get; set; }
		/// <summary>クエスト名.</summary>
		public string Name { get; set; }
		/// <summary>クエストの説明.</summary>
		public string Description { get; set; }
		/// <summary>クエストの成功・失敗.</summary>
		public bool Success { get; set; }
		/// <summary>クエストの進行時間.</summary>
		public int Time { get; set; }
		/// <summary>パーティ募集中か否か.</summary>
		public bool IsParty { get; set; }
		/// <summary>クエストのレベル.</summary>
		public short Level { get; set; }
		/// <summary>クエストの報酬金額.</summary>
		public int Gold { get; set; }
		/// <summary>クエストの進行状態.</summary>
		public QuestState State { get; set; }
		/// <summary>行動リスト.</summary>
		public QuestBehavior[] Behaviors { get; set; }
		/// <summary>行動リストのタイプ.</summary>
		public QuestBehaviorType BehaviorsType { get; set; }
		/// <summary>クエスト報酬.</summary>
		public Dictionary<int, int> Rewards { get; set; }

	}
}
