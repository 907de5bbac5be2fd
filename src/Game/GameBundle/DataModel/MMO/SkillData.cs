/*
 * Plain record of a skill's id, name, icon file name and two icon sprites.
 */
using UnityEngine;
namespace Game.GameBundle.DataModel.MMO
{
    public class SkillData
    {
        public SkillID Id;
        public string Name;
        public string IconFileName;
        public Sprite Icon;
        public Sprite IconDisable;
    }
}
