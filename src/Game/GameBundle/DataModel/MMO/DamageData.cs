/*
 * Plain record that pairs a source unit (SrcType, SrcId) with another unit (Type, Id), plus a
 * damage type, an amount and an effect.
 */
using Game.GameBundle.DataModel.Unit;
using System;

namespace Game.GameBundle.DataModel.MMO
{
    public class DamageData
    {
        public UnitType SrcType;
        public int SrcId;
        public UnitType Type;
        public int Id;
        public DamageType DamageType;
        public int Damage;
        public int EffectId;
        public string EffectName;
    }
}
