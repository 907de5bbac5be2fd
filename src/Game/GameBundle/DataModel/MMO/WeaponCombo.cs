/*
 * Plain delay, duration, tick, distance and scope values for a weapon combo.
 */
namespace Game.GameBundle.DataModel.MMO
{
    public class WeaponCombo
    {
        public int AttackDelay;
        public int Duration;
        public int Tick;
        public int Distance;
        public float Scope;
    }
}
