/*
 * Builds a house mesh in two asynchronous stages. It fetches the plan's textures and swaps in the
 * textures of each equipped floor, wall and roof item. It then flattens them and hands them to
 * CasualSprite.CreateImage. The resulting list of index arrays goes to the caller's callback,
 * which House uses to find the vertices of each part.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using Game.GameBundle.Map;
using Game.GameBundle.DataModel.Unit;

using Service;

using Game.CasualBundle.Helper;

namespace Game.CasualBundle.DataModel.Building.House
{
    public class HouseSprite
    {
        private House mHouse;

        /// <summary>
        /// Must run before House reads its renderer, since it adds the mesh components.
        /// </summary>
        public HouseSprite(House house)
        {
            mHouse = house;
            mHouse.mStartPoint = UnitPoint.Center;
            mHouse.Object.AddComponent<MeshFilter>();
            mHouse.Object.AddComponent<MeshRenderer>();
        }

        public void Update2House(int PlanID, BuildingState state, System.Action<List<int[]>> finished = null)
        {
            Service.BuildingResource.Instance.GetHousePlanAsync(PlanID, (int)state, (textures) =>
                {
                    // A missing plan ends the load silently, and finished is never called.
                    if (textures == null)
                    {
                        return;
                    }
                    ReplaceTextures(textures, () =>
                        {
                            TextureData[] allTextures = ToTextureArray(textures);
                            List<int[]> allMeshIndex = CasualSprite.CreateImage(mHouse, allTextures);

                            if (finished != null)
                            {
                                finished.Invoke(allMeshIndex);
                            }
                        });
                });
        }

        private TextureData[] ToTextureArray(TextureObject[] objects)
        {
            List<TextureData> allTextures = new List<TextureData>();
            foreach (TextureObject obj in objects)
            {
                foreach (TextureData texture in obj.Textures)
                {
                    // Null texture entries are dropped, so the flat array can be shorter than the
                    // total slot count.
                    if (texture != null)
                    {
                        allTextures.Add(texture);
                    }
                }
            }
            return allTextures.ToArray();
        }

        private void ReplaceTextures(TextureObject[] textures, System.Action callback)
        {
            // Counts finished item requests; all three callbacks share it.
            int count = 0;

            for (int i = 0; i < HouseEquipment.EquipMask.Length; i++)
            {
                // The three requests may finish in any order; index says which entry to replace.
                // The roof is the plan's last texture (House hides allParts[3] as the roof).
                int target = HouseEquipment.EquipMask[i] == HouseEquipmentType.ROOF ? textures.Length - 1 : i;
                Service.BuildingResource.Instance.GetHouseItemTexture(mHouse.GetPartId(HouseEquipment.EquipMask[i]), target, (data, index) =>
                    {
                        
                        // A slot without item data keeps the plan texture but still counts toward
                        // completion.
                        if (data != null)
                        {
                            TextureObject to = new TextureObject();
                            to.Textures = new TextureData[data.Textures.Length];

                            // Each plan texture is cloned and only its Image is replaced, so the
                            // plan entry at index must hold at least as many textures as the item.
                            for (int j = 0; j < data.Textures.Length; j++)
                            {
                                to.Textures[j] = textures[index].Textures[j].Clone();
                                to.Textures[j].Image = data.Textures[j].Image;
                            }
                            textures[index] = to;
                        }

                        // The callback fires once, after all three requests have answered, in
                        // whatever order they arrive.
                        if (++count == HouseEquipment.EquipMask.Length)
                        {
                            callback.Invoke();
                        }
                    });
            }
        }
    }
}
