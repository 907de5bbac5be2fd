/*
 * Tracks a fish's behaviour cycle from its FishData pattern. NextMode moves Mode along Pattern,
 * wrapping through the Index setter, until stamina reaches 0; after that Mode stays at A. Stamina
 * accepts only one write between NextMode calls.
 */
namespace Game.GameBundle.DataModel.Fish
{
    public class FishData
    {
        public int Id;
        public FishMode[] Pattern;
        public int Stamina;
        public string Key;
    }

    public class Fish
    {
        public FishData Data;
        public FishMode Mode;
        public float NextModeTime;
        public float Period;

        private int mIndex;
        private bool mIsUse;
        private int mStamina;

        public int Index
        {
            get
            {
                return mIndex;
            }
            set
            {
                // Values at or past the pattern length wrap to 0, so length 3 and value 3 give 0.
                // Negative values are kept as they are.
                var index = value;
                if (index >= Data.Pattern.Length)
                {
                    index = 0;
                }

                mIndex = index;
            }
        }

        public int Stamina
        {
            get
            {
                return mStamina;
            }
            set
            {
                // Only the first write after NextMode takes effect, and later writes are ignored
                // until NextMode clears mIsUse. Negative values are clamped to 0.
                if (!mIsUse)
                {
                    mStamina = value;
                    if (mStamina < 0) mStamina = 0;
                    mIsUse = true;
                }
            }
        }

        public void NextMode()
        {
            // Set Mode A after this mode is done.
            if (mStamina <= 0)
            {
                Mode = FishMode.A;
            }

            // Switch new pattern
            else
            {
                // The post-increment reads the current slot and then the setter wraps the index:
                // with 3 modes and Index 2, Pattern[2] is used and Index becomes 0. An empty
                // Pattern throws here.
                Mode = Data.Pattern[Index++];
            }

            // Ready to use.
            mIsUse = false;
        }
    }
}
