/*
 * Describes one quest step, with a type, a description, and bindable success and detail values.
 */
using System;
using BaseGame;

namespace Game.GameBundle.DataModel.Quest
{
	public class QuestBehavior
	{
		#region DataBindProperty.		
		protected string mDescription;
		protected DataBindingProperty<bool> mSuccess = new DataBindingProperty<bool>();
		protected DataBindingProperty<string> mDetail = new DataBindingProperty<string>();
		#endregion

		public QuestBehaviorType Type { get; set; }
		/// <summary>
		/// Assigning Description calls UpdateDetail, so a subclass can rebuild Detail from it.
		/// </summary>
		public string Description { get { return mDescription; } set { mDescription = value; UpdateDetail(); } }

		[DataBinding("mSuccess")]
		public bool Success { get { return mSuccess.Value; } set { mSuccess.Value = value; } }

		[DataBinding("mDetail")]
		public string Detail { get { return mDetail.Value; } set { mDetail.Value = value; } }

		/// <summary>
		/// Empty in the base class, so here Detail changes only when it is set directly.
		/// </summary>
		protected virtual void UpdateDetail()
		{
		}
	}
}
