/*
 * Shows cut-scene images loaded from the cutscene image folder under Resources. The panel's own
 * Image holds one main picture, which ShowImage swaps, fades in and scales. Extra child images and
 * effect prefabs are kept by caller-chosen keys in the shared mImages dictionary, and iTween
 * moves, scales or fades them. Create must run first, because it sets mImage and mImages.
 * ShowImage starts a timer whose callback dispatches EVENT_FADE_COMPLETE to listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BaseGame;
using BaseUI;
using Game.GameBundle;
using Random = UnityEngine.Random;

namespace Game.GameBundle.UI.CutScene
{
    public class ScreenImagePanel : BaseUIPanel
    {
        #region FIELDS
        /// <summary>
        /// Event id that onFadeComeplete dispatches 0.1 s after each ShowImage call.
        /// </summary>
        public const int EVENT_FADE_COMPLETE = 2; 
        private Image mImage;
        private GameObject mImageMove;
		private GameObject objEffect;
        /// <summary>
        /// Holds both effect instances and child images. Add throws on a duplicate key, and the
        /// indexer throws on a missing one.
        /// </summary>
        public Dictionary<string,GameObject> mImages;
        
        #endregion
        
        #region METHODS
        public ScreenImagePanel()
        {
        }
    
        public override void Create()
        {
            mImage = mObject.GetComponent<Image>();
            mImages = new Dictionary<string, GameObject>();
        }
    	/// <summary>
    	/// The prefab is placed at world position (x, y, 0) with no parent, and it is already
    	/// instantiated before Add can throw on a duplicate key.
    	/// </summary>
    	public void ShowEffect(string effName,string objParentKey,float x,float y,string key)
    	{
    		objEffect = Resources.Load<GameObject>("bundles/cutscene_bundle/image/" + effName);
    		GameObject obj = (GameObject)GameObject.Instantiate(objEffect, new Vector3(x,y,0), Quaternion.identity);
    		mImages.Add(key,obj);
    	}
    	/// <summary>
    	/// This only frees the key. The instantiated object stays in the scene.
    	/// </summary>
    	public void FadeEffect(string key)
    	{
    		mImages.Remove(key);		
    	}
    	
        /// <summary>
        /// 顯示圖片
        /// </summary>
        /// <param name="imageName"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="imageType">true是顯示圖片，false是停用圖片元件</param>
        public void ShowImage(string imageName,float x,float y,bool imageType)
        {
            // If the panel is already shown, the previous sprite is unloaded before it is
            // replaced. Otherwise the panel is made visible first.
            if (IsShow())
            {
                Resources.UnloadAsset(mImage.sprite);
                mImage.sprite = null;
            }
            else
            {
                Show();
            }
            Vector2 s = mImage.rectTransform.anchoredPosition;
            s.x = x;
            s.y = y;
            mImage.rectTransform.anchoredPosition = s;
            mImage.sprite = Resources.Load<Sprite>("bundles/cutscene_bundle/image/" + imageName);
            mImage.SetNativeSize();
            // A failed load leaves sprite null, so the scale is kept. Otherwise the scale is about
            // 854 divided by the width, which gives a width of about 854 units; a 1708-pixel
            // sprite gets a scale of 0.5.
            if (mImage.sprite)
            {
                mImage.rectTransform.localScale = Vector2.one * (480f / (0.5620609f * mImage.sprite.rect.width)); //圖檔需要等比例縮放，480/854 = 0.5620609f
            }
            // Alpha must first jump to 0 so that the 2.5 s fade starts from fully transparent.
            mImage.CrossFadeAlpha(0, 0, false);
            mImage.CrossFadeAlpha(1, 2.5f, false);
            // The timer fires after 0.1 s, long before the fade ends.
            AddTimer(0.1f, onFadeComeplete);
            this.mObject.transform.SetAsLastSibling();
            // With imageType false, the sprite is still loaded and placed but is not drawn.
            if(!imageType)
            	mImage.enabled = false;      
        }
		
		/// <summary>
		/// typeName "create" builds a new child under key my from imageName and the start values.
		/// Any other typeName animates the existing entry my toward the target over time.
		/// </summary>
		public void CreateImageAndMove(string imageName,string my,string typeName,float time,float startX,float startY,float tragetX,float tragetY,bool setNative)
		{
			 
			if(typeName == "create")
			{
				//創造新名字的ImageMove
				Sprite mySprite = Resources.Load<Sprite>("bundles/cutscene_bundle/image/" + imageName);
				// The new object is parented to the main image and then reset to unit scale.
				mImageMove = new GameObject();
				Image mImageNew = mImageMove.AddComponent<Image>();
				mImageMove.transform.parent = mImage.transform;
				mImageMove.transform.localScale = Vector3.one;
				mImageMove.transform.name = my;
				if(!setNative)
				{
					mImageNew.rectTransform.anchorMin = Vector2.one * 0.5f; //錨點設成中心
					mImageNew.rectTransform.anchorMax = Vector2.one * 0.5f;
					mImageNew.rectTransform.pivot = Vector2.one * 0.5f;
					float aspect = Camera.main.aspect;
					float standAspect = 854f / 480f; //以854比480為基準			
					aspect = aspect / standAspect;
					// The width is divided by the camera aspect relative to 854:480. At 4:3 the
					// factor is about 0.749, so a 100-pixel width becomes about 133.
					mImageNew.rectTransform.sizeDelta = new Vector2(mySprite.rect.width / aspect, mySprite.rect.height / aspect);
					mImageNew.rectTransform.localScale = Vector2.one * (480f / (0.5620609f * mySprite.rect.width)); //圖檔需要等比例縮放，480/854 = 0.5620609f			
				}
									
				// Shows the panel if it is hidden, so the new child is visible.
				if (IsShow())
	            {
	                Resources.UnloadAsset(mImage.sprite);
	                mImageNew.sprite = null;
	            }
	            else
	            {
	                Show();
	            }
				
				mImageNew.sprite =mySprite;
				if(setNative)
				{
					mImageNew.SetNativeSize();
				}
				// For the name "Zoom", startX and startY are applied as a scale, not a position.
				if(my != "Zoom")
				{
					Vector2 s = mImageMove.transform.localPosition;
					s.x = startX;
					s.y = startY;
					mImageMove.transform.localPosition = s;
				}else{
					mImageMove.transform.localScale = new Vector2(startX,startY);
				}
				
				mImages.Add(my,mImageMove);
				
			}else{
				
            	// A missing key throws here, before any tween starts. An unlisted typeName does
            	// nothing.
            	Image mImageEdit = mImages[my].GetComponent<Image>();	
				switch (typeName)
				{
					case "none":
						iTween.MoveTo(mImages[my], iTween.Hash("position", new Vector3(tragetX, tragetY, 0), "time", time, "easetype", iTween.EaseType.linear,"islocal",true));
						break;
					case "loop":
						iTween.MoveTo(mImages[my], iTween.Hash("position", new Vector3(tragetX, tragetY, 0), "time", time,"looptype",iTween.LoopType.loop, "easetype", iTween.EaseType.linear,"islocal",true));			
						break; 
					// Fades alpha from 0 to 1 over 3 s while moving.
					case "fade_out":
						mImageEdit.canvasRenderer.SetAlpha(0);
						mImageEdit.CrossFadeAlpha(1, 3, false);
						iTween.MoveTo(mImages[my], iTween.Hash("position", new Vector3(tragetX, tragetY, 0), "time", time, "easetype", iTween.EaseType.linear,"islocal",true));
						break;
					// Fades alpha from 1 to 0 over 3 s without moving.
					case "fade_in":
						mImageEdit.canvasRenderer.SetAlpha(1);
						mImageEdit.CrossFadeAlpha(0, 3, false);	
						break;
					// The target values act as x and y scale, with z set to 0.
					case "zoom_out_move":
						mImageEdit.canvasRenderer.SetAlpha(0);
						mImageEdit.CrossFadeAlpha(1, 3, false);
						iTween.ScaleTo(mImages[my], iTween.Hash("scale", new Vector3(tragetX,tragetY,0), "time", time, "easetype", iTween.EaseType.linear,"islocal",true));					
						break;
					case "not":
						break;
				}

			}		
		}
		
		/// <summary>
		/// Changes draw order among the siblings. A missing id throws.
		/// </summary>
		public void FirstSibling(string id)
		{
			mImages[id].transform.SetAsFirstSibling();
		}
		
		public void LastSibling(string id)
		{
			mImages[id].transform.SetAsLastSibling();
		}
		
		/// <summary>
		/// Unloads the sprite asset, destroys the object at the end of the frame and drops the key.
		/// </summary>
		public void RemoveImageMove(string key)
		{
			Resources.UnloadAsset(mImages[key].GetComponent<Image>().sprite);
			GameObject.Destroy(mImages[key]);
			mImages.Remove(key);
		}
		public void RemoveAllImageMove()
		{
			if(mImages.Count > 0)
			{
				// The loop only destroys objects, so the dictionary is not modified while its keys
				// are enumerated; Clear runs afterwards.
				foreach(string k in mImages.Keys)
				{
					GameObject.Destroy(mImages[k]);
				}
				mImages.Clear();
			}
		}
		
        public override void Hide()
        {
            base.Hide();
            
            // The main sprite is released after the panel is hidden.
            Resources.UnloadAsset(mImage.sprite);
            mImage.sprite = null;
        }
        
        
        #endregion

        #region CALLBACKS
        private void onFadeComeplete(Timer timer, params object[] arguments)
        {
            Dispatch(EVENT_FADE_COMPLETE, timer);
        }
        #endregion
        
        public override void Destroy() {
            if (mImage.sprite != null) {
                Resources.UnloadAsset(mImage.sprite);
                mImage.sprite = null;
            }
            
            base.Destroy();
        } 
    }
}
