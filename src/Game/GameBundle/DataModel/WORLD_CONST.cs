namespace Game.GameBundle.DataModel
{
    /// <summary>
    /// Sound ids of the sound_db, passed to SoundResource.OnSoundActive: SCnnnn is sound nnnn.
    /// </summary>
    public static class WORLD_CONST
    {
        public const int SC1001 = 1001;
        public const int SC1004 = 1004;
        public const int SC1005 = 1005;
        public const int SC1010 = 1010;
    }
}
