/*
 * Places a static map decoration as a unit and takes its image, pivot, height and side widths from
 * MapResource by decoration id. An optional attachment image can be drawn on top of it. To add
 * one, set mAttachmentID, mAttachmentData and AttachmentMaterial, then call CreateAttachment;
 * RemoveAttachment and Destroy remove it. DecorateOrderData holds the tile and range fields for
 * OrderData, which the constructor leaves null.
 */
using System;

using BaseGame;

using Libraries;
using Libraries.Starling;

using Service;

using Game.GameBundle;
using Game.GameBundle.Map;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.Unit;


using UnityEngine;
using Spine.Unity;

namespace Game.GameBundle.DataModel.Decorate
{
	[MapWorldUnitRegister (UnitType.DECORATE)]
	[MapWorldUnitSortOrder (false)]
	public class Decorate : BaseUnit
	{
		private int mDecId;
		private int mStackOrder;
		private int mScaleX;
		private Image mImage;

		private DecorateData mData;
		private Tile mTileHeader;

		/// <summary>
		/// Static counter for decoration unit ids. It starts at 1 and CreateID increments it.
		/// </summary>
		private static int DECORATE_ID = 1;

		//attachment
		public int mAttachmentID = -1;
		private GameObject mAttachment;
		public MeshRenderer attachRender;
		public DecorateData mAttachmentData;
		public Material AttachmentMaterial;
		private Image mAttachmentImage;
		#region CONSTRUCTOR
		/// <summary>
		/// A scaleX of 1 keeps the data's left and right widths, and any other value swaps them:
		/// WidthLeft 2 and WidthRight 5 become left 5 and right 2.
		/// </summary>
		public Decorate (int id, int scaleX) : base ("DECORATE", UnitType.DECORATE, CreateID ())
		{
			mData = MapResource.Instance.GetDecorateData (id);
			mImage = new Image (mObject, MapResource.Instance.GetDecorateTextureAtlas (id.ToString ()), null, mData.PivotX, mData.PivotY);
			mDecId = id;
			mScaleX = scaleX;
			mStackOrder = 0;

			Height = mData.Height;
			if (scaleX == 1) {
				mWidthRight = mData.WidthRight;
				mWidthLeft = mData.WidthLeft;
			} else {
				mWidthLeft = mData.WidthRight;
				mWidthRight = mData.WidthLeft;
			}

			OrderData = null;
			mObjectRenderer = mObject.GetComponent <Renderer> ();
		}
		#endregion
		/// <summary>
		/// Returns early when no id is set or an attachment already exists, so repeated calls
		/// create only one child. The child is placed at the decoration's origin and sorted one
		/// step above it in the same layer so it draws on top. mAttachmentData and
		/// AttachmentMaterial must be set before this call.
		/// </summary>
		public void CreateAttachment ()
		{
			if (mAttachmentID == -1) {
				return;
			}
			if (mAttachment != null) {
				return;
			}
			mAttachment = new GameObject ("attachment " + this.mAttachmentID);
			Debug.Log ("mapppppppppppppppp");
			Debug.Log (mAttachmentID);
			Debug.Log (AttachmentMaterial);
			mAttachmentImage = new Image (mAttachment, MapResource.Instance.CreateTextureAtlasFromAssetBundle ("map/decorates/" + mAttachmentID, AttachmentMaterial), null, mAttachmentData.PivotX, mAttachmentData.PivotY);
			mAttachment.transform.SetParent (mObject.transform);
			mAttachment.transform.localPosition = UnityEngine.Vector3.zero;
			attachRender = mAttachment.GetComponent<UnityEngine.MeshRenderer> ();
			attachRender.sortingLayerName = SortingLayerName;
			attachRender.sortingOrder = SortingOrder + 1;
		}

		/// <summary>
		/// Destroys the child object and drops the renderer and image references, but mAttachment
		/// itself keeps its reference.
		/// </summary>
		public void RemoveAttachment ()
		{
			if (mAttachmentID == -1) {
				return;
			}
			if (mAttachment == null) {
				return;
			}
			UnityEngine.Object.Destroy (mAttachment);
			attachRender = null;
			mAttachmentImage = null;
		}

		#region METHOD
		public static int CreateID ()
		{
			return DECORATE_ID++;
		}
		#endregion
		public DecorateOrderData OrderData{ get; set; }

		#region ACCESSOR
		public DecorateData Data {
			get {
				return mData;
			}
		}

		public Image Image {
			get {
				return mImage;
			}
		}

		public int DecId {
			get {
				return mDecId;
			}
		}

		public Tile TileHeader {
			get {
				return mTileHeader;
			}
		}

		public int StackOrder {
			get {
				return mStackOrder;
			}
			set {
				mStackOrder = value;
			}
		}

		public int ScaleX {
			get {
				return mScaleX;
			}
		}
		#endregion

		/// <summary>
		/// Destroys the attachment object first and then runs the base teardown.
		/// </summary>
		public override void Destroy ()
		{
			UnityEngine.Object.Destroy (mAttachment);
	 
			mObject.AddComponent < SkeletonAnimation> ().DataModel = null;
			base.Destroy ();
		}
	}

	public class DecorateOrderData
	{
		#region ACCESSOR
		public Tile TileHeader { get; set; }

		public Tile TileOrder { get; set; }

		public int StartX { get; set; }

		public int StartY { get; set; }

		public int EndX { get; set; }

		public int EndY { get; set; }

		public bool Finish { get; set; }

		public int Count { get; set; }
		#endregion
	}
}
