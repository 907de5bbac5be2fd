/*
 * Plain record of a buff's id, names, icon file name and loaded sprite.
 */
using UnityEngine;

namespace Game.GameBundle.DataModel.MMO
{
    public class BuffData
    {
        public int Id;
        public string Name;
        public string DisplayName;
        public string IconFileName;
        public Sprite Icon;
    }
}
