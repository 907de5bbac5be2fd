/*
 * Holds a character's stat sheet: identity, job, level, HP, MP and Exp with their maximums, gold,
 * six base attributes and many combat values. Each value lives in its own DataBindingProperty
 * field created together with the object. Each public property reads or writes that wrapper's
 * Value under a DataBinding attribute that names the field. Setters store values as given, with no
 * clamping and no cross-check between related stats.
 */
using BaseGame;

namespace Game.GameBundle.DataModel.MMO
{
    public class Status
    {
        /// <summary>
        /// Every wrapper is built in its initializer and never reassigned, so the properties below
        /// never dereference a null wrapper, even before any value is set.
        /// </summary>
        private DataBindingProperty<int> mAccountId = new DataBindingProperty<int>();
        private DataBindingProperty<int> mCharId = new DataBindingProperty<int>();
        private DataBindingProperty<string> mName = new DataBindingProperty<string>();
        private DataBindingProperty<JobID> mJob = new DataBindingProperty<JobID>();
        private DataBindingProperty<int> mJobPoint = new DataBindingProperty<int>();
        private DataBindingProperty<int> mLevel = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMaxHP = new DataBindingProperty<int>();
        private DataBindingProperty<int> mHP = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMaxMP = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMP = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMaxExp = new DataBindingProperty<int>();
        private DataBindingProperty<int> mExp = new DataBindingProperty<int>();
        private DataBindingProperty<int> mGold = new DataBindingProperty<int>();
        private DataBindingProperty<int> mStr = new DataBindingProperty<int>();
        private DataBindingProperty<int> mInt = new DataBindingProperty<int>();
        private DataBindingProperty<int> mAgi = new DataBindingProperty<int>();
        private DataBindingProperty<int> mDex = new DataBindingProperty<int>();
        private DataBindingProperty<int> mVit = new DataBindingProperty<int>();
        private DataBindingProperty<int> mWis = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMaxAtk = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMinAtk = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMaxMatk = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMinMatk = new DataBindingProperty<int>();
        private DataBindingProperty<int> mDef = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMdef = new DataBindingProperty<int>();
        private DataBindingProperty<int> mHitRate = new DataBindingProperty<int>();
        private DataBindingProperty<int> mDodgeRate = new DataBindingProperty<int>();
        private DataBindingProperty<int> mSkillSpeed = new DataBindingProperty<int>();
        private DataBindingProperty<int> mCriticalRate = new DataBindingProperty<int>();
        private DataBindingProperty<int> mCriticalResist = new DataBindingProperty<int>();
        private DataBindingProperty<int> mRecoveryHP = new DataBindingProperty<int>();
        private DataBindingProperty<int> mRecoveryMP = new DataBindingProperty<int>();
        private DataBindingProperty<int> mHealthRestoration = new DataBindingProperty<int>();
        private DataBindingProperty<int> mManaRestoration = new DataBindingProperty<int>();
        private DataBindingProperty<int> mBlockRate = new DataBindingProperty<int>();
        private DataBindingProperty<int> mBlockDamage = new DataBindingProperty<int>();
        private DataBindingProperty<int> mParryRate = new DataBindingProperty<int>();
        private DataBindingProperty<int> mParryDamage = new DataBindingProperty<int>();
        private DataBindingProperty<int> mSmashResist = new DataBindingProperty<int>();
        private DataBindingProperty<int> mSlashResist = new DataBindingProperty<int>();
        private DataBindingProperty<int> mStabResist = new DataBindingProperty<int>();
        private DataBindingProperty<int> mElementResist = new DataBindingProperty<int>();
        private DataBindingProperty<int> mNaturalResist = new DataBindingProperty<int>();
        private DataBindingProperty<int> mSpellSpeed = new DataBindingProperty<int>();
        private DataBindingProperty<int> mCriticalDamage = new DataBindingProperty<int>();
        private DataBindingProperty<int> mSkillResist = new DataBindingProperty<int>();
        private DataBindingProperty<int> mMastery = new DataBindingProperty<int>();

        /// <summary>
        /// Each DataBinding string here equals its backing field's name, so renaming a field should
        /// change the string as well to keep them paired.
        /// </summary>
        [DataBinding("mAccountId")]
        public int AccountId
        {
            // Reads and writes go straight to the wrapper, so these properties keep no copy of
            // their own.
            get { return mAccountId.Value; }
            set { mAccountId.Value = value; }
        }

        [DataBinding("mCharId")]
        public int CharId
        {
            get { return mCharId.Value; }
            set { mCharId.Value = value; }
        }

        /// <summary>
        /// Name is the only string value, and its starting content depends on the default of
        /// DataBindingProperty&lt;string&gt;, which this class does not set.
        /// </summary>
        [DataBinding("mName")]
        public string Name
        {
            get { return mName.Value; }
            set { mName.Value = value; }
        }

        /// <summary>
        /// Job holds a JobID rather than an int, the same type that JobData and ItemInventory.job
        /// use.
        /// </summary>
        [DataBinding("mJob")]
        public JobID Job
        {
            get { return mJob.Value; }
            set { mJob.Value = value; }
        }

        [DataBinding("mJobPoint")]
        public int JobPoint
        {
            get { return mJobPoint.Value; }
            set { mJobPoint.Value = value; }
        }

        /// <summary>
        /// Level is stored as given, and nothing here derives MaxExp or any stat from it.
        /// </summary>
        [DataBinding("mLevel")]
        public int Level
        {
            get { return mLevel.Value; }
            set { mLevel.Value = value; }
        }

        /// <summary>
        /// MaxHP and HP are set independently. For example, setting MaxHP to 100 and then HP to 150
        /// leaves HP at 150, and lowering MaxHP later does not pull HP down.
        /// </summary>
        [DataBinding("mMaxHP")]
        public int MaxHP
        {
            get { return mMaxHP.Value; }
            set { mMaxHP.Value = value; }
        }

        [DataBinding("mHP")]
        public int HP
        {
            get { return mHP.Value; }
            set { mHP.Value = value; }
        }

        /// <summary>
        /// MaxMP and MP follow the same rule as the HP pair, and no check ties MP to MaxMP.
        /// </summary>
        [DataBinding("mMaxMP")]
        public int MaxMP
        {
            get { return mMaxMP.Value; }
            set { mMaxMP.Value = value; }
        }

        [DataBinding("mMP")]
        public int MP
        {
            get { return mMP.Value; }
            set { mMP.Value = value; }
        }

        /// <summary>
        /// Exp is not compared with MaxExp here. For example, Exp 120 with MaxExp 100 is kept as
        /// is, and Level does not change.
        /// </summary>
        [DataBinding("mMaxExp")]
        public int MaxExp
        {
            get { return mMaxExp.Value; }
            set { mMaxExp.Value = value; }
        }

        [DataBinding("mExp")]
        public int Exp
        {
            get { return mExp.Value; }
            set { mExp.Value = value; }
        }

        /// <summary>
        /// Gold accepts any int, including negative values, because this class adds no range check.
        /// </summary>
        [DataBinding("mGold")]
        public int Gold
        {
            get { return mGold.Value; }
            set { mGold.Value = value; }
        }

        /// <summary>
        /// Str through Wis are six independent ints, and no property here recomputes any other
        /// value when one of them changes.
        /// </summary>
        [DataBinding("mStr")]
        public int Str
        {
            get { return mStr.Value; }
            set { mStr.Value = value; }
        }

        [DataBinding("mInt")]
        public int Int
        {
            get { return mInt.Value; }
            set { mInt.Value = value; }
        }

        [DataBinding("mAgi")]
        public int Agi
        {
            get { return mAgi.Value; }
            set { mAgi.Value = value; }
        }

        [DataBinding("mDex")]
        public int Dex
        {
            get { return mDex.Value; }
            set { mDex.Value = value; }
        }

        [DataBinding("mVit")]
        public int Vit
        {
            get { return mVit.Value; }
            set { mVit.Value = value; }
        }

        [DataBinding("mWis")]
        public int Wis
        {
            get { return mWis.Value; }
            set { mWis.Value = value; }
        }

        /// <summary>
        /// MaxAtk and MinAtk are set separately with no ordering check, so MinAtk 50 with MaxAtk 30
        /// is stored unchanged, and the same holds for MaxMatk and MinMatk.
        /// </summary>
        [DataBinding("mMaxAtk")]
        public int MaxAtk
        {
            get { return mMaxAtk.Value; }
            set { mMaxAtk.Value = value; }
        }

        [DataBinding("mMinAtk")]
        public int MinAtk
        {
            get { return mMinAtk.Value; }
            set { mMinAtk.Value = value; }
        }

        [DataBinding("mMaxMatk")]
        public int MaxMatk
        {
            get { return mMaxMatk.Value; }
            set { mMaxMatk.Value = value; }
        }

        [DataBinding("mMinMatk")]
        public int MinMatk
        {
            get { return mMinMatk.Value; }
            set { mMinMatk.Value = value; }
        }

        /// <summary>
        /// Def and Mdef are plain ints, like the rate, resist and speed values that follow, and
        /// whatever scale they use is not fixed by this class.
        /// </summary>
        [DataBinding("mDef")]
        public int Def
        {
            get { return mDef.Value; }
            set { mDef.Value = value; }
        }

        [DataBinding("mMdef")]
        public int Mdef
        {
            get { return mMdef.Value; }
            set { mMdef.Value = value; }
        }

        /// <summary>
        /// HitRate and DodgeRate are independent ints, and no chance is computed from them here.
        /// </summary>
        [DataBinding("mHitRate")]
        public int HitRate
        {
            get { return mHitRate.Value; }
            set { mHitRate.Value = value; }
        }

        [DataBinding("mDodgeRate")]
        public int DodgeRate
        {
            get { return mDodgeRate.Value; }
            set { mDodgeRate.Value = value; }
        }

        [DataBinding("mSkillSpeed")]
        public int SkillSpeed
        {
            get { return mSkillSpeed.Value; }
            set { mSkillSpeed.Value = value; }
        }

        /// <summary>
        /// CriticalRate, CriticalResist and the later CriticalDamage are separate values, and this
        /// class never combines them.
        /// </summary>
        [DataBinding("mCriticalRate")]
        public int CriticalRate
        {
            get { return mCriticalRate.Value; }
            set { mCriticalRate.Value = value; }
        }

        [DataBinding("mCriticalResist")]
        public int CriticalResist
        {
            get { return mCriticalResist.Value; }
            set { mCriticalResist.Value = value; }
        }

        /// <summary>
        /// RecoveryHP, RecoveryMP, HealthRestoration and ManaRestoration are four separate stored
        /// values, and nothing here relates them to HP, MP or to each other.
        /// </summary>
        [DataBinding("mRecoveryHP")]
        public int RecoveryHP
        {
            get { return mRecoveryHP.Value; }
            set { mRecoveryHP.Value = value; }
        }

        [DataBinding("mRecoveryMP")]
        public int RecoveryMP
        {
            get { return mRecoveryMP.Value; }
            set { mRecoveryMP.Value = value; }
        }

        [DataBinding("mHealthRestoration")]
        public int HealthRestoration
        {
            get { return mHealthRestoration.Value; }
            set { mHealthRestoration.Value = value; }
        }

        [DataBinding("mManaRestoration")]
        public int ManaRestoration
        {
            get { return mManaRestoration.Value; }
            set { mManaRestoration.Value = value; }
        }

        /// <summary>
        /// Block and Parry each have a rate and a damage value, and all four are stored
        /// independently.
        /// </summary>
        [DataBinding("mBlockRate")]
        public int BlockRate
        {
            get { return mBlockRate.Value; }
            set { mBlockRate.Value = value; }
        }

        [DataBinding("mBlockDamage")]
        public int BlockDamage
        {
            get { return mBlockDamage.Value; }
            set { mBlockDamage.Value = value; }
        }

        [DataBinding("mParryRate")]
        public int ParryRate
        {
            get { return mParryRate.Value; }
            set { mParryRate.Value = value; }
        }

        [DataBinding("mParryDamage")]
        public int ParryDamage
        {
            get { return mParryDamage.Value; }
            set { mParryDamage.Value = value; }
        }

        /// <summary>
        /// Each resist kind has its own int, and setting one affects neither the others nor
        /// SkillResist.
        /// </summary>
        [DataBinding("mSmashResist")]
        public int SmashResist
        {
            get { return mSmashResist.Value; }
            set { mSmashResist.Value = value; }
        }

        [DataBinding("mSlashResist")]
        public int SlashResist
        {
            get { return mSlashResist.Value; }
            set { mSlashResist.Value = value; }
        }

        [DataBinding("mStabResist")]
        public int StabResist
        {
            get { return mStabResist.Value; }
            set { mStabResist.Value = value; }
        }

        [DataBinding("mElementResist")]
        public int ElementResist
        {
            get { return mElementResist.Value; }
            set { mElementResist.Value = value; }
        }

        [DataBinding("mNaturalResist")]
        public int NaturalResist
        {
            get { return mNaturalResist.Value; }
            set { mNaturalResist.Value = value; }
        }

        /// <summary>
        /// SpellSpeed is separate from SkillSpeed above, and both are stored as given.
        /// </summary>
        [DataBinding("mSpellSpeed")]
        public int SpellSpeed
        {
            get { return mSpellSpeed.Value; }
            set { mSpellSpeed.Value = value; }
        }

        [DataBinding("mCriticalDamage")]
        public int CriticalDamage
        {
            get { return mCriticalDamage.Value; }
            set { mCriticalDamage.Value = value; }
        }

        [DataBinding("mSkillResist")]
        public int SkillResist
        {
            get { return mSkillResist.Value; }
            set { mSkillResist.Value = value; }
        }

        /// <summary>
        /// Mastery is the last bound value. A new stat would need its own wrapper field and a
        /// property whose DataBinding string matches that field.
        /// </summary>
        [DataBinding("mMastery")]
        public int Mastery
        {
            get { return mMastery.Value; }
            set { mMastery.Value = value; }
        }
    }
}
