/*
 * Plain record that gives a weapon a name and a WeaponType.
 */
using System;

namespace Game.GameBundle.DataModel.MMO
{
    public class WeaponData
    {
        public String Name { get; set; }
        public WeaponType Type { get; set; }
    }
}
