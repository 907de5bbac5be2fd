/*
 * Holds the player's own name, job, level, and current and maximum HP and MP in
 * DataBindingProperty fields. Each value is exposed through a property whose getter and setter
 * read and write the field's Value. Every property carries a DataBinding attribute naming its
 * backing field, which ties the public property to the bindable field.
 */
using BaseGame;
using Game.GameBundle.DataModel.MMO;

namespace Game.GameBundle.DataModel.Player
{
	// プレイヤー自身のステータス情報.
	public class PlayerStatus
	{
		#region DataBindingProperty.
		/// <summary>
		/// Every field is created along with the object, so each property returns its default value
		/// until it is set.
		/// </summary>
		private DataBindingProperty<string> mName = new DataBindingProperty<string>();
		private DataBindingProperty<JobID> mJob = new DataBindingProperty<JobID>();
		private DataBindingProperty<int> mLevel = new DataBindingProperty<int>();
		private DataBindingProperty<int> mHP = new DataBindingProperty<int>();
		private DataBindingProperty<int> mMaxHP = new DataBindingProperty<int>();
		private DataBindingProperty<int> mMP = new DataBindingProperty<int>();
		private DataBindingProperty<int> mMaxMP = new DataBindingProperty<int>();
		#endregion

		/// <summary>自分自身の名前.</summary>
		[DataBinding("mName")]
		public string Name { get { return mName.Value; } set { this.mName.Value = value; } }
		/// <summary>自分自身の職業.</summary>
		[DataBinding("mJob")]
		public JobID Job { get { return mJob.Value; } set { mJob.Value = value; } }
		/// <summary>自分自身のレベル.</summary>
		[DataBinding("mLevel")]
		public int Level { get { return mLevel.Value; } set { mLevel.Value = value; } }
		/// <summary>自分自身のHP.</summary>
		[DataBinding("mHP")]
		public int HP { get { return mHP.Value; } set { mHP.Value = value; } }
		/// <summary>自分自身の最大HP.</summary>
		[DataBinding("mMaxHP")]
		public int MaxHP { get { return mMaxHP.Value; } set { mMaxHP.Value = value; } }
		/// <summary>自分自身のMP.</summary>
		[DataBinding("mMP")]
		public int MP { get { return mMP.Value; } set { mMP.Value = value; } }
		/// <summary>自分自身の最大MP.</summary>
		[DataBinding("mMaxMP")]
		public int MaxMP { get { return mMaxMP.Value; } set { mMaxMP.Value = value; } }
	}
}
