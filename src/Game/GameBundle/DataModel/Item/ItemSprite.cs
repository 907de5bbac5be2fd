/*
 * Shows an item drop's icon. The constructor adds a mesh filter and a renderer to the drop's
 * object. SetAppearance loads the item asynchronously and then builds an icon-textured material
 * and a 50 by 50 Image on that object.
 */
using Libraries.Starling;
using Service;
using UnityEngine;

namespace Game.GameBundle.DataModel.Item
{
    class ItemSprite
    {
        private ItemDrop mItemDrop;
        private MeshFilter mMeshFilter;
        private MeshRenderer mRender;

        public ItemSprite(ItemDrop itemDrop)
        {
            mItemDrop = itemDrop;
            mMeshFilter = itemDrop.Object.AddComponent<MeshFilter>();
            mRender = itemDrop.Object.AddComponent<MeshRenderer>();
        }

        public void SetAppearance(int itemId, System.Action loadSuccess = null)
        {
            Service.ItemResource.Instance.LoadItemAsync(itemId, delegate (Service.ItemData item)
            {
                Sprite vSprite = item.Icon;
                // The load finishes later, so the drop or its GameObject may already be gone, and
                // Unity's overloaded null check treats a destroyed object as null.
                if (mItemDrop == null)
                    return;
                if (mItemDrop.Object == null)
                    return;
                Material material = Service.MaterialResource.Instance.CreateMaterial(mItemDrop.Object.name);
                material.SetTexture("_MainTex", vSprite.texture);
                Image pStarlingUint = new Image(mItemDrop.Object, vSprite, material, 50, 50);
                // loadSuccess runs only once the Image is built, never when a guard above returned
                // early.
                if (loadSuccess != null)
                    loadSuccess();
            });
        }
    }
}
