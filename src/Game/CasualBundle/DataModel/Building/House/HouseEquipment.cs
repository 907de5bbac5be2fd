using System.Collections.Generic;
using BaseGame;
using UnityEngine;

namespace Game.CasualBundle.DataModel.Building.House
{
    /// <summary>
    /// Part slots in the order their textures are fetched and their index in each TextureObject
    /// array.
    /// </summary>
    public class HouseEquipment
    {
        /// <summary>
        /// Array position here sets the slot index passed to GetHouseItemTexture and the textures
        /// entry it replaces, except ROOF, which replaces the plan's last (roof) texture.
        /// </summary>
        static public HouseEquipmentType[] EquipMask =
        {
            HouseEquipmentType.FLOOR,
            HouseEquipmentType.WALL,
            HouseEquipmentType.ROOF
        };

        static public Dictionary<HouseEquipmentType, string> Text = new Dictionary<HouseEquipmentType, string>()
        {
            {
                HouseEquipmentType.FLOOR, "[พื้น]"
            },
            {
                HouseEquipmentType.WALL, "[กำแพง]"
            },
            {
                HouseEquipmentType.ROOF, "[หลังคา]"
            }
        };
    }
}
