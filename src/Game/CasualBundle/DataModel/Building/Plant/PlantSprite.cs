/*
 * Loads a plant's plan textures for an item id and construction state, lays part images over them,
 * flattens the result and builds the mesh through CasualSprite.CreateImage. Data and control go
 * from Update2Plant through GetPlantPlanAsync into ReplaceTextures, whose three slot callbacks all
 * write into the same textures array by index. A shared counter makes the build wait until the
 * third response, and then finished receives the mesh index lists.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

using Game.GameBundle.Map;
using Game.GameBundle.DataModel.Unit;

using Service;

using Game.CasualBundle.Helper;

namespace Game.CasualBundle.DataModel.Building.Plant
{
    /// <summary>
    /// Loads a plant's plan textures through the same replace-then-build path as a house.
    /// </summary>
    public class PlantSprite
    {
        private Plant mPlant;

        public PlantSprite(Plant plant)
        {
            mPlant = plant;
            mPlant.mStartPoint = UnitPoint.Center;
            mPlant.Object.AddComponent<MeshFilter>();
            mPlant.Object.AddComponent<MeshRenderer>();
        }

        /// <summary>
        /// The state goes to the request as an int; a null textures result ends the chain, so
        /// finished never runs.
        /// </summary>
        public void Update2Plant(int PlanID, BuildingState state, System.Action<List<int[]>> finished = null)
        {
            Debug.Log("Update2Plant");
            Service.BuildingResource.Instance.GetPlantPlanAsync(PlanID, (int)state, (textures) =>
                {
                    if (textures == null)
                    {
                        return;
                    }
                    Debug.Log("Update2Plant textures != null");
                    ReplaceTextures(textures, () =>
                        {
                            Debug.Log("ReplaceTextures 2");

                            TextureData[] allTextures = ToTextureArray(textures);
                            List<int[]> allMeshIndex = CasualSprite.CreateImage(mPlant, allTextures);

                            if (finished != null)
                            {
                                finished.Invoke(allMeshIndex);
                            }
                        });
                });
        }

        /// <summary>
        /// Null entries are skipped, so the flattened order follows each plan entry and then its
        /// textures.
        /// </summary>
        private TextureData[] ToTextureArray(TextureObject[] objects)
        {
            List<TextureData> allTextures = new List<TextureData>();
            foreach (TextureObject obj in objects)
            {
                foreach (TextureData texture in obj.Textures)
                {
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
            // The counter is captured by all three callbacks, and each response adds one to it.
            int count = 0;
            Debug.Log("ReplaceTextures");
            // Always asks for item 0 in three slots, and each slot's data replaces that entry in
            // textures.
            for (int i = 0; i < 3; i++)
            {
                // Unlike the house path, slot i maps straight to entry i, so slot 2 replaces
                // textures[2] rather than the last entry.
                Service.BuildingResource.Instance.GetPlantingItemTexture(0, i, (data, index) =>
                {
                    if (data != null)
                    {
                        TextureObject to = new TextureObject();
                        to.Textures = new TextureData[data.Textures.Length];

                        // Each clone keeps the plan texture's data and takes only the part's
                        // image, so the plan entry must hold at least as many textures as data.
                        for (int j = 0; j < data.Textures.Length; j++)
                        {
                            to.Textures[j] = textures[index].Textures[j].Clone();
                            to.Textures[j].Image = data.Textures[j].Image;
                        }
                        // The whole entry is replaced, so plan textures beyond data's length in
                        // that entry are dropped.
                        textures[index] = to;
                    }
                        // The log reads the shared loop variable, so it prints its value at the
                        // time the callback runs.
                        Debug.Log("ReplaceTextures EquipMask : " + i);
                    // The callback fires only once all three requests have come back.
                    if (++count == 3)
                    {
                        // This runs even when all three responses held no data, and the plan
                        // textures are then built unchanged.
                        callback.Invoke();
                    }
                });
              
            }
        }

    }
}
