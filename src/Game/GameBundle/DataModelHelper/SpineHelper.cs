/*
 * Adds a SkeletonAnimator to a unit and recolours its attachment images into the unit's texture.
 * Callers stage one request per slot with SetAttachmentImage, then Apply moves the batch into a
 * static queue keyed by helper and, if none is running, starts the shared UpdateAttachment
 * coroutine. That coroutine works through the queue one helper at a time. It spreads the pixel
 * work over frames, writes each result into its atlas region, uploads the texture and fires the
 * callbacks. It then updates slot Disable flags. mUpdateData stays null until CreateUpdateData
 * runs, so that call must come before SetAttachmentImage.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.GameBundle.DataModel.Unit;
using Spine;
using Spine.Unity;

namespace Game.GameBundle.DataModelHelper
{
    public abstract class SpineHelper
    {
        /// <summary>
        /// True while UpdateAttachment is running. Apply starts a coroutine only when this is
        /// false, and the coroutine clears it once the queue is empty.
        /// </summary>
        private static bool mGlobalUpdateState = false;
        /// <summary>
        /// Holds at most one pending batch per helper. The coroutine takes entries with First() and
        /// removes each one when it is done.
        /// </summary>
        private static Dictionary<SpineHelper, SpineUpdatetData> mGlobalUpdateList = new Dictionary<SpineHelper, SpineUpdatetData>();

        protected BaseUnit mUnit;
        protected SkeletonAnimator mSkelAnimator;
        protected UnityEngine.Material mMaterial;
        protected UnityEngine.Texture2D mTexture;

        /// <summary>
        /// Collects the requests made since the last Apply. Apply hands this object to the queue or
        /// merges it in, then replaces it with a fresh one.
        /// </summary>
        protected SpineUpdatetData mUpdateData;
        private bool Lock;

        /// <summary>
        /// Duplicates are allowed. List.Remove drops only one copy, so a name added twice stays
        /// listed until it has been removed twice.
        /// </summary>
        protected List<string> mDisableAttachments = new List<string>();

        public SpineHelper(BaseUnit unit, SkeletonDataAsset skeletonDataAsset)
        {
            mUnit = unit;
            mSkelAnimator = mUnit.Object.AddComponent<SkeletonAnimator>();
            mSkelAnimator.DataModel = mUnit;
            if (skeletonDataAsset != null)
            {
                // With a null asset the skeleton is left uninitialised until
                // Apply(SkeletonDataAsset) is called later.
                Apply(skeletonDataAsset);
            }
        }

        /// <summary>
        /// Drops every queued batch without firing its callbacks and clears the running flag, so
        /// the next Apply starts a new coroutine.
        /// </summary>
        public static void Reset()
        {
            mGlobalUpdateList.Clear();
            mGlobalUpdateState = false;
        }

        protected virtual void Apply(SkeletonDataAsset skeletonDataAsset)
        {
            if (mSkelAnimator == null)
            {
                return;
            }

            mSkelAnimator.skeletonDataAsset = skeletonDataAsset;
            // Initialize(true) rebuilds the skeleton from the asset that was just assigned.
            mSkelAnimator.Initialize(true);
        }

        /// <summary>
        /// Captures the current mTexture. If it is null, the batch is later dropped without any
        /// pixel writes or callbacks.
        /// </summary>
        protected void CreateUpdateData()
        {
            mUpdateData = new SpineUpdatetData();
            mUpdateData.Skeleton = mSkelAnimator;
            mUpdateData.Texture = mTexture;
        }

        public SkeletonAnimator Animation
        {
            get
            {
                return mSkelAnimator;
            }
        }

        public void SetSkin(string name)
        {
            mSkelAnimator.Skeleton.SetSkin(name);
        }

        /// <summary>
        /// Color.clear tells UpdateAttachment to copy the image pixels unchanged.
        /// </summary>
        public virtual void SetAttachmentImage(string slotName, string attachmentName, UnityEngine.Texture2D image
            , System.Action<string> callback = null)
        {
            SetAttachmentImage(slotName, attachmentName, image, UnityEngine.Color.clear, null, 0, 0, callback);
        }

        public virtual void SetAttachmentImage(string slotName, string attachmentName, UnityEngine.Texture2D image
            , UnityEngine.Color color, System.Action<string> callback = null)
        {
            SetAttachmentImage(slotName, attachmentName, image, color, null, 0f, 0, callback);
        }

        /// <summary>
        /// With brightness 0 and multiply 2, each pixel gains twice its grey level. For example, a
        /// grey of 0.2 adds 0.4 to every channel.
        /// </summary>
        public virtual void SetAttachmentImage(string slotName, string attachmentName, UnityEngine.Texture2D image
            , UnityEngine.Color color, UnityEngine.Texture2D mask, System.Action<string> callback = null)
        {
            SetAttachmentImage(slotName, attachmentName, image, color, mask, 0f, 2f, callback);
        }

        /// <summary>
        /// Holds one request per slot. A second call for the same slot before Apply replaces
        /// everything except the first AttachmentName.
        /// </summary>
        public void SetAttachmentImage(string slotName, string attachmentName, UnityEngine.Texture2D image
            , UnityEngine.Color color, UnityEngine.Texture2D mask, float brightness, float multiply, System.Action<string> callback = null)
        {
            if (mUpdateData.Attachments.ContainsKey(slotName))
            {
                var data = mUpdateData.Attachments[slotName];
                data.Image = image;
                data.Color = color;
                data.Mask = mask;
                data.Brightness = brightness;
                data.Multiply = multiply;
                data.Callback = callback;
            }
            else
            {
                var data = new SpineUpdateAttachmentData();
                data.SlotName = slotName;
                data.AttachmentName = attachmentName;
                data.Image = image;
                data.Color = color;
                data.Mask = mask;
                data.Brightness = brightness;
                data.Multiply = multiply;
                data.Callback = callback;

                mUpdateData.Attachments.Add(slotName, data);
            }
        }

        /// <summary>
        /// Slot Disable flags follow this list only through the before-and-after comparison in
        /// UpdateAttachment, which sees the changes made while a batch's callbacks run.
        /// </summary>
        public void AddDisable(string name)
        {
            mDisableAttachments.Add(name);
        }

        public void RemoveDisable(string name)
        {
            mDisableAttachments.Remove(name);
        }

        public void SetAttachmentHide(string slotName, string attachmentName, bool state)
        {
            var slot = mSkelAnimator.skeleton.FindSlot(slotName);

            // Showing restores the named attachment only when the slot is empty, so an attachment
            // already in place is kept.
            if (!state && slot.Attachment == null)
            {
                slot.Attachment = mSkelAnimator.skeleton.GetAttachment(slotName, attachmentName);
            }
            else if (state && slot.Attachment != null)
            {
                slot.Attachment = null;
            }

            slot.Hide = state;
        }

        public void SetAttachmentHideToggle(string slotName, string attachmentName)
        {
            var slot = mSkelAnimator.skeleton.FindSlot(slotName);
            slot.Attachment = slot.Attachment != null ? null : mSkelAnimator.skeleton.GetAttachment(slotName, attachmentName);

            // Hide always matches the toggled result: it is true when the slot ended up empty.
            slot.Hide = slot.Attachment == null;
        }

        /// <summary>
        /// This is an iterator, so nothing in its body runs until it is enumerated, for example by
        /// StartCoroutine.
        /// </summary>
        public IEnumerator Apply(System.Action callback = null, System.Action finishCallback = null)
        {
            if (mGlobalUpdateList.ContainsKey(this))
            {
                var value = mGlobalUpdateList[this];
                foreach (var attachment in mUpdateData.Attachments)
                {
                    if (value.Attachments.ContainsKey(attachment.Key))
                    {
                        var old = value.Attachments[attachment.Key];
                        var newData = attachment.Value;
                        // If the coroutine is already working on this slot, it is told to abandon
                        // that work and the new request takes the slot. Otherwise the waiting
                        // request is updated in place and keeps its old AttachmentName.
                        if (old.Process)
                        {
                            old.Interrupt = true;
                            value.Attachments.Remove(attachment.Key);
                            value.Attachments.Add(attachment.Key, attachment.Value);
                        }
                        else
                        {
                            old.Image = newData.Image;
                            old.Color = newData.Color;
                            old.Mask = newData.Mask;
                            old.Brightness = newData.Brightness;
                            old.Multiply = newData.Multiply;
                            old.Callback = newData.Callback;
                        }
                    }
                    else
                    {
                        value.Attachments.Add(attachment.Key, attachment.Value);
                    }
                }
            }
            else
            {
                // When the helper is not queued yet, the whole batch goes in, including its
                // Skeleton and Texture.
                mGlobalUpdateList.Add(this, mUpdateData);
            }

            if (callback != null)
            {
                // Callbacks are added to the queued batch and run once, after its pixels have been
                // uploaded.
                mGlobalUpdateList[this].Callback += callback;
            }

            if (finishCallback != null)
            {
                mGlobalUpdateList[this].FinishCallback += finishCallback;
            }

            // From here on, new SetAttachmentImage calls fill a fresh batch instead of changing
            // the queued one.
            CreateUpdateData();

            while (Lock)
            {
            }

            // If a coroutine is already running, it picks up this entry because it keeps looping
            // until the queue is empty.
            if (!mGlobalUpdateState)
            {
                Lock = true;
                mGlobalUpdateState = true;
                BaseGame.BaseGame.Instance.StartCoroutine(UpdateAttachment(mMaterial, mSkelAnimator));
                Lock = false;
                yield return null;
            }
        }

        static IEnumerator UpdateAttachment(UnityEngine.Material checkMat, SkeletonAnimator checkAnim)
        {
            // Takes at least one frame per attachment and per helper, so a large queue is spread
            // over many frames.
            while (mGlobalUpdateList.Count > 0)
            {
                var updateList = mGlobalUpdateList.First();
                // This is the same object the queue holds, so attachments that Apply adds while
                // work is under way are handled in this same pass.
                var list = updateList.Value;
                // Holds one callback per slot. If a slot is written again, the latest callback
                // wins.
                var callbacks = new Dictionary<string, System.Action<string>>();
                while (list.Attachments.Count > 0 && list.Texture != null)
                {
                    var update = list.Attachments.First();
                    var data = update.Value;

                    // Marking the request as in progress makes Apply interrupt it rather than edit
                    // it.
                    data.Process = true;
                    var attachment = list.Skeleton.skeleton.GetAttachment(data.SlotName, data.AttachmentName);
                    // The region is found by attachment name in the first atlas asset, and the
                    // result pixels are written there.
                    var region = list.Skeleton.skeletonDataAsset.atlasAssets[0].GetAtlas().FindRegion(data.AttachmentName);
                    var newPixels = data.Image.GetPixels();

                    if (data.Color != UnityEngine.Color.clear)
                    {
                        var resultColor = new UnityEngine.Color[newPixels.Length];
                        UnityEngine.Color[] maskColor = null;

                        // Without a mask these defaults send every pixel to the tint branch: the
                        // tint colour plus the grey offset.
                        float red = 1f, green = 0f, alpha = 1f;
                        if (data.Mask != null)
                        {
                            maskColor = data.Mask.GetPixels();
                        }

                        for (int j = 0, drawFrameCount = 0; j < newPixels.Length && list.Texture != null; j++, drawFrameCount++)
                        {
                            // For example, a pixel (0.3, 0.2, 0.1) has grey 0.2. With brightness 0
                            // and multiply 2 the offset is 0.4, so a tint red of 0.5 under a
                            // pure-red mask gives a red of 0.9.
                            var mediumColor = (newPixels[j].r + newPixels[j].g + newPixels[j].b) / 3;
                            var difColor = (mediumColor - data.Brightness) * data.Multiply;
                            if (maskColor != null)
                            {
                                red = maskColor[j].r;
                                green = maskColor[j].g;
                                alpha = maskColor[j].a;
                            }
                            // A transparent mask pixel keeps the original pixel. Every branch
                            // keeps the image's own alpha.
                            if (alpha > 0f)
                            {
                                if (green > 0f && red == 0f) // NaturalColor
                                {
                                    resultColor[j] = newPixels[j];
                                }
                                else if (red > 0f && green == 0f) // ReplicateColor
                                {
                                    resultColor[j] = new UnityEngine.Color(data.Color.r * red + difColor, data.Color.g * red + difColor, data.Color.b * red + difColor, newPixels[j].a);
                                }
                                else
                                {
                                    resultColor[j] = new UnityEngine.Color(
                                                        (data.Color.r * red) + (newPixels[j].r * green) + difColor,
                                                        (data.Color.g * red) + (newPixels[j].g * green) + difColor,
                                                        (data.Color.b * red) + (newPixels[j].b * green) + difColor,
                                                        newPixels[j].a
                                                    );
                                }
                            }
                            else
                            {
                                resultColor[j] = newPixels[j];
                            }

                            // The loop yields after about every 4096 pixels, so a 256×256 image
                            // (65,536 pixels) is spread over about 15 extra frames. After each
                            // yield it checks whether Apply has asked it to stop.
                            if (drawFrameCount == 4096)
                            {
                                drawFrameCount = 0;
                                yield return null;

                                if (data.Interrupt)
                                {
                                    break;
                                }
                            }
                        }
                        // An interrupted request still produces partial pixels here, but the write
                        // below is skipped.
                        newPixels = resultColor;
                    }

                    // texture ein letztes mal checken
                    if (!data.Interrupt && list.Texture != null)
                    {
                        // Requests that were interrupted are not removed here. The newer request
                        // stored under the same slot key is what the next round of the inner loop
                        // picks up.
                        if (callbacks.ContainsKey(update.Key))
                        {
                            callbacks.Remove(update.Key);
                        }
                        callbacks.Add(update.Key, data.Callback);
                        // Converts the atlas's top-down y into the texture's bottom-up row. For
                        // example, a page height of 1024, y of 100 and height of 50 give row 874.
                        list.Texture.SetPixels(region.x, region.page.height - region.y - region.height, region.width, region.height, newPixels);
                        list.Attachments.Remove(update.Key);
                    }
                    yield return null;
                }

                if (list.Texture != null)
                {
                    // All the SetPixels writes for this helper are uploaded in one Apply call.
                    list.Texture.Apply();

                    // The disable list is captured before and after the callbacks. Only names
                    // added or removed by those callbacks change slot Disable flags, and names
                    // present in both lists are left as they are.
                    List<string> oldDisables = updateList.Key.mDisableAttachments.Distinct().ToList();
                    // 마지막 송신
                    foreach (var call in callbacks)
                    {
                        if (call.Value != null)
                        {
                            call.Value(call.Key);
                        }
                    }
                    list.Call();

                    List<string> newDisables = updateList.Key.mDisableAttachments.Distinct().ToList();
                    Skeleton skeleton = updateList.Key.mSkelAnimator.skeleton;
                    if (oldDisables.Count > 0)
                    {
                        foreach (var removeItem in oldDisables
                            .Where(i => !newDisables.Contains(i)))
                        {
                            skeleton.FindSlot(removeItem).Disable = false;
                        }
                    }

                    if (newDisables.Count > 0)
                    {
                        foreach (var addItem in newDisables
                            .Where(i => !oldDisables.Contains(i)))
                        {
                            skeleton.FindSlot(addItem).Disable = true;
                        }
                    }
                    // Finish callbacks run after the Disable flags have been updated.
                    list.Finish();
                }

                // The entry is removed even when the texture is null, which drops its pending
                // requests without callbacks.
                mGlobalUpdateList.Remove(updateList.Key);
                yield return null;
            }
            mGlobalUpdateState = false;
        }

        /// <summary>
        /// Unity reports destroyed objects as null, so a batch still queued for this helper sees no
        /// texture and is dropped.
        /// </summary>
        public void Destory()
        {
            mSkelAnimator.DataModel = null;

            if (mTexture != null)
            {
                UnityEngine.Object.DestroyImmediate(mTexture);
            }

            if (mMaterial != null)
            {
                UnityEngine.Object.DestroyImmediate(mMaterial);
            }
        }
    }

    /// <summary>
    /// Holds one batch of recolour requests for a single helper, keyed by slot name.
    /// </summary>
    public class SpineUpdatetData
    {
        public SpineUpdatetData()
        {
            Attachments = new Dictionary<string, SpineUpdateAttachmentData>();
        }

        public SkeletonAnimator Skeleton { get; set; }

        public UnityEngine.Texture2D Texture { get; set; }

        public Dictionary<string, SpineUpdateAttachmentData> Attachments { get; set; }

        public event System.Action Callback;

        public event System.Action FinishCallback;

        /// <summary>
        /// Call and Finish each fire their event once and then clear it, so those handlers belong
        /// to a single batch.
        /// </summary>
        public void Call()
        {
            if (Callback != null)
            {
                Callback();
                Callback = null;
            }
        }

        public void Finish()
        {
            if (FinishCallback != null)
            {
                FinishCallback();
                FinishCallback = null;
            }
        }
    }

    public class SpineUpdateAttachmentData
    {
        public SpineUpdateAttachmentData()
        {
        }

        public string SlotName { get; set; }

        public string AttachmentName { get; set; }

        public UnityEngine.Texture2D Image { get; set; }

        public UnityEngine.Color Color { get; set; }

        public UnityEngine.Texture2D Mask { get; set; }

        public float Brightness { get; set; }

        public float Multiply { get; set; }

        public System.Action<string> Callback { get; set; }

        /// <summary>
        /// Set by the coroutine when it starts on this request, and read by Apply.
        /// </summary>
        public bool Process { get; set; }

        /// <summary>
        /// Set by Apply to make the coroutine abandon this request's pixels at its next yield.
        /// </summary>
        public bool Interrupt { get; set; }
    }
}
