/*
 * Holds one quest's data for the quest bar: identity, text, success and state, time, party flag,
 * level, gold, the quest's behaviors and a reward map. Its public members are plain settable
 * properties with no logic.
 */
using Game.GameBundle.DataModel.Quest;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.OtherBundle.DataModel.QuestBar {
	public class QuestBar  {
		private BaseGame.DataBindingProperty<string> mStoryDescription = new BaseGame.DataBindingProperty<string>();
		
		#region Quest Internal Properties

		public QuestType    Type { get; set; }
		public string       Id { get; set; }
		public string       Name { get; set; }
		public string       Description { get; set; }
		public bool  		Success { get; set; }
		public int        	Time { get; set; }
		public bool  		IsParty { get; set; }
		public short		Level { get; set; }
		public int 		    Gold { get; set; }
		public QuestState   State { get; set; }
		public QuestBehavior[] Behaviors {get; set;}
		public QuestBehaviorType BehaviorsType { get; set; }
		#endregion

		#region Quest Reward Properties
		/// <summary>
		/// Keyed and valued by int; it stays null until assigned.
		/// </summary>
		public Dictionary<int, int> Rewards { get; set; }
		#endregion
		
	}
}
