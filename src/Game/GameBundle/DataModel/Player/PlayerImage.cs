/*
 * Wraps a player image GameObject and its texture. UpdateView shows each child only while the
 * skeleton slot of the same name has an attachment. mOwnerTexture decides whether Destory also
 * destroys the texture. Clone copies the GameObject but shares the texture and passes false, so
 * destroying a clone leaves the texture in place.
 */
using UnityEngine;

namespace Game.GameBundle.DataModel.Player {
    public class PlayerImage {
        private GameObject mImage;
        private Texture2D mTexture;

        private bool mOwnerTexture;

        public PlayerImage(GameObject image, Texture2D texture, bool ownerTexture) {
            mImage = image;
            mTexture = texture;
            mOwnerTexture = ownerTexture;
        }

        public GameObject Object {
            get { return mImage; }
        }

        public void SetParent(GameObject parent) {
            mImage.transform.SetParent(parent.transform);
            mImage.transform.localPosition = Vector3.zero;
        }

        public void SetScale(float x, float y) {
            var changer = mImage.transform.localScale;
            changer.x = x;
            changer.y = y;
            // The z scale is set to 0 whatever it was before.
            changer.z = 0;
            mImage.transform.localScale = changer;
        }

        public void UpdateView(Player ply) {
            var animation = ply.Spine.Animation;

            foreach (Transform x in mImage.transform) {
                // Children are matched to skeleton slots by their object name.
                x.gameObject.SetActive(animation.skeleton.FindSlot(x.name).Attachment != null);
            }

        }

        public void Destory() {
            if (mOwnerTexture) UnityEngine.Object.DestroyImmediate(mTexture);
            UnityEngine.Object.DestroyImmediate(mImage);
        }

        public PlayerImage Clone() {
            var image = new PlayerImage(UnityEngine.Object.Instantiate(mImage), mTexture, false);

            return image;
        }
    }
}
