/*
 * Plain holder for a farm monster's happiness, hunger and six stats, each starting at zero.
 */
using UnityEngine;

namespace Game.CasualBundle.DataModel.LiveStock.Monster
{
    public class MonsterFarmData
    {
        public int Happiness = 0;
        public int Hunger = 0;
        public int STR = 0;
        public int DEX = 0;
        public int AGI = 0;
        public int VIT = 0;
        public int INT = 0;
        public int WIS = 0;
    }
}
