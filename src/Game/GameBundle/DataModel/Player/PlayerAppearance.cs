/*
 * Keeps eight appearance slots for one player, indexed by PlayerAppearanceType cast to int, and
 * uses the Spine skeleton to show, hide and recolor each part's attachments. A part change goes
 * through mView.SetAppearance, whose callback hides old attachments the new appearance lacks,
 * shows the new ones, and only then writes id, color and data into the slot. GetPacket and
 * SetView(PacketPlayerAppearance) turn the same eight slots into a network packet and back. The
 * body region queues skin textures through the view and unhides them once every queued one has
 * reported back. Destory sets the player, view and spine references to null.
 */
using System.Linq;
using Game.GameBundle.Network;
using Libraries;
using Service;
using Spine.Unity;
using UnityEngine;

namespace Game.GameBundle.DataModel.Player {
    public class PlayerAppearance {
        private Player mPlayer;
        private PlayerView mView;
        private PlayerSpine mSpine;

        /// <summary>
        /// Eight slots; an int type passed to any overload is used directly as the array index, so
        /// it must lie in 0..7.
        /// </summary>
        private PlayerAppearanceSlot[] mSlots = new PlayerAppearanceSlot[8];

        /// <summary>
        /// mSpine is read from the player once, here, so a Spine the player gets later is not seen
        /// by this object.
        /// </summary>
        public PlayerAppearance(Player player, PlayerView view) {
            mPlayer = player;
            mView = view;
            mSpine = mPlayer.Spine;

            // Every slot is created up front, so later lookups by index never return null.
            for (int i = 0, imax = mSlots.Length; i < imax; ++i) {
                mSlots[i] = new PlayerAppearanceSlot();
            }
        }

        /// <summary>
        /// Reads each slot's id and its color (packed with ColorConvert.ToInt). A slot still
        /// waiting on a load reports its previous values, because slots change only inside the
        /// SetView callback.
        /// </summary>
        public PacketPlayerAppearance GetPacket() {
            PacketPlayerAppearance packet = new PacketPlayerAppearance() {
                Head = mSlots[(int) PlayerAppearanceType.HEAD].Id,
                HeadColor = ColorConvert.ToInt(mSlots[(int) PlayerAppearanceType.HEAD].Color),

                FrontHair = mSlots[(int) PlayerAppearanceType.FRONT_HAIR].Id,
                FrontHairColor = ColorConvert.ToInt(mSlots[(int) PlayerAppearanceType.FRONT_HAIR].Color),

                BackHair = mSlots[(int) PlayerAppearanceType.BACK_HAIR].Id,
                BackHairColor = ColorConvert.ToInt(mSlots[(int) PlayerAppearanceType.BACK_HAIR].Color),

                Bread = mSlots[(int) PlayerAppearanceType.BEARD].Id,
                BreadColor = ColorConvert.ToInt(mSlots[(int) PlayerAppearanceType.BEARD].Color),

                Eyebrow = mSlots[(int) PlayerAppearanceType.EYEBROW].Id,
                EyebrowColor = ColorConvert.ToInt(mSlots[(int) PlayerAppearanceType.EYEBROW].Color),

                Eyes = mSlots[(int) PlayerAppearanceType.EYES].Id,
                EyesColor = ColorConvert.ToInt(mSlots[(int) PlayerAppearanceType.EYES].Color),

                Mouth = mSlots[(int) PlayerAppearanceType.MOUTH].Id,
                MouthColor = ColorConvert.ToInt(mSlots[(int) PlayerAppearanceType.MOUTH].Color),

                Makeup = mSlots[(int) PlayerAppearanceType.MAKEUP].Id,
                MakeupColor = ColorConvert.ToInt(mSlots[(int) PlayerAppearanceType.MAKEUP].Color)
            };

            return packet;
        }

        #region appearance method
        
        /// <summary>
        /// Applies all eight parts in a fixed order; any part whose id already matches its slot is
        /// skipped by the core overload.
        /// </summary>
        public void SetView(PacketPlayerAppearance packet) {
            SetView(PlayerAppearanceType.HEAD, packet.Head, packet.HeadColor);
            SetView(PlayerAppearanceType.FRONT_HAIR, packet.FrontHair, packet.FrontHairColor);
            SetView(PlayerAppearanceType.BACK_HAIR, packet.BackHair, packet.BackHairColor);
            SetView(PlayerAppearanceType.BEARD, packet.Bread, packet.BreadColor);
            SetView(PlayerAppearanceType.EYEBROW, packet.Eyebrow, packet.EyebrowColor);
            SetView(PlayerAppearanceType.EYES, packet.Eyes, packet.EyesColor);
            SetView(PlayerAppearanceType.MOUTH, packet.Mouth, packet.MouthColor);
            SetView(PlayerAppearanceType.MAKEUP, packet.Makeup, packet.MakeupColor);
        }

        /// <summary>
        /// The overloads below differ only in how the color arrives: int and uint go through
        /// ColorConvert, and the two-argument forms use Color.clear. All of them end in
        /// SetView(int, int, Color).
        /// </summary>
        public void SetView(PlayerAppearanceType type, int id, int color) {
            SetView((int) type, id, ColorConvert.FromInt(color));
        }

        public void SetView(int type, int id, int color) {
            SetView(type, id, ColorConvert.FromInt(color));
        }

        public void SetView(PlayerAppearanceType type, int id, uint color) {
            SetView((int) type, id, ColorConvert.FromUint(color));
        }

        public void SetView(int type, int id, uint color) {
            SetView(type, id, ColorConvert.FromUint(color));
        }

        public void SetView(PlayerAppearanceType type, int id) {
            SetView((int) type, id, Color.clear);
        }

        public void SetView(int type, int id) {
            SetView(type, id, Color.clear);
        }

        public void SetView(PlayerAppearanceType type, int id, Color color) {
            SetView((int) type, id, color);
        }

        /// <summary>
        /// If the slot already has this id, nothing happens, so a change of color alone has to go
        /// through SetColor. Otherwise the view loads the part and passes its data, possibly null,
        /// to the callback.
        /// </summary>
        public void SetView(int type, int id, Color color) {
            var slot = mSlots[type];
            if (slot.Id == id) return;

            mView.SetAppearance(type, id, color, mSlots[type],
                app => {
                    // Once the spine is null, for example after Destory, the callback returns
                    // early and the slot keeps its old id, color and data.
                    if (mSpine == null) return;

                    // Example: the old appearance has attachments A and B and the new one has B
                    // and C. Only A is hidden here, and the loop below then shows B and C, so B is
                    // never hidden in between.
                    if (slot.Appearance != null) {
                        if (app != null) {
                            var hideAttachment =
                                from x in slot.Appearance.Attachment.Attachments
                                where !app.Attachment.Attachments.ContainsKey(x.Key)
                                select x.Key;

                            foreach (var x in hideAttachment) {
                                mSpine.SetAttachmentHide(x, x, true);
                            }
                        }
                        else {
                            // A null app clears the part, so every attachment of the old
                            // appearance is hidden.
                            foreach (var attachment in slot.Appearance.Attachment.Attachments) {
                                mSpine.SetAttachmentHide(attachment.Key, attachment.Key, true);
                            }
                        }
                    }

                    if (app != null) {
                        foreach (var attachment in app.Attachment.Attachments) {
                            mSpine.SetAttachmentHide(attachment.Key, attachment.Key, false);
                        }
                    }

                    // The slot is written only here, after the load, so GetSlot and GetPacket
                    // report the old values until the callback runs.
                    slot.Id = id;
                    slot.Color = color;
                    slot.Appearance = app;
                });
        }

        public void SetColor(PlayerAppearanceType type, int color) {
            SetColor((int) type, ColorConvert.FromInt(color));
        }

        public void SetColor(int type, int color) {
            SetColor(type, ColorConvert.FromInt(color));
        }

        public void SetColor(PlayerAppearanceType type, uint color) {
            SetColor((int) type, ColorConvert.FromUint(color));
        }

        public void SetColor(int type, uint color) {
            SetColor(type, ColorConvert.FromUint(color));
        }

        public void SetColor(PlayerAppearanceType type, Color color) {
            SetColor((int) type, color);
        }

        /// <summary>
        /// Tints the current appearance's attachments through the spine, pairing each attachment
        /// key with the mask named key plus "_mask". If the slot has no appearance, nothing
        /// changes, not even slot.Color.
        /// </summary>
        public void SetColor(int type, Color color) {
            var slot = mSlots[type];

            // Eyes recolor only the "f_eyes" attachment with the "f_eyes_mask" mask.
            if (type == (int)PlayerAppearanceType.EYES && slot.Appearance != null) {
                var texture = slot.Appearance.Attachment.Attachments["f_eyes"];
                mSpine.SetAttachmentImage("f_eyes", "f_eyes", texture, color, slot.Appearance.Attachment.MaskAttachments["f_eyes_mask"]);
                slot.Color = color;
                return;
            }

            if (slot.Appearance != null) {
                foreach (var attachment in slot.Appearance.Attachment.Attachments) {
                    mSpine.SetAttachmentImage(attachment.Key, attachment.Key, attachment.Value, color,
                        slot.Appearance.Attachment.MaskAttachments[attachment.Key + "_mask"]);
                }

                slot.Color = color;
            }
        }

        /// <summary>
        /// Returns the stored slot object itself, so any change a caller makes to it alters this
        /// object's state.
        /// </summary>
        public PlayerAppearanceSlot GetSlot(PlayerAppearanceType type) {
            return mSlots[(int) type];
        }

        public PlayerAppearanceSlot GetSlot(int type) {
            return mSlots[type];
        }

        public void SetHide(PlayerAppearanceType type, bool state) {
            SetHide((int) type, state);
        }

        /// <summary>
        /// Hides or shows the current attachments without touching the slot, so Reset and later
        /// SetView calls still know which part is set. A slot with no appearance is ignored.
        /// </summary>
        public void SetHide(int type, bool state) {
            var slot = mSlots[type];

            if (slot.Appearance == null) return;

            foreach (var attachment in slot.Appearance.Attachment.Attachments) {
                mSpine.SetAttachmentHide(attachment.Key, attachment.Key, state);
            }
        }

        public void Reset() {
            for (int i = 0, imax = mSlots.Length; i < imax; ++i) {
                Reset(i);
            }
        }

        public void Reset(PlayerAppearanceType type) {
            Reset((int) type);
        }

        /// <summary>
        /// Hides the part's attachments and sets the slot to id 0, black and no data. Because of
        /// this, a later SetView with id 0 returns early.
        /// </summary>
        public void Reset(int type) {
            var slot = mSlots[type];

            if (slot.Appearance != null) {
                foreach (var attachment in slot.Appearance.Attachment.Attachments) {
                    mSpine.SetAttachmentHide(attachment.Key, attachment.Key, true);
                }
            }

            slot.Id = 0;
            slot.Color = Color.black;
            slot.Appearance = null;
        }
        #endregion

        #region body
        public void SetBodySkin(string name) {
            SetBodySkin(name, Color.clear);
        }

        public void SetBodySkin(string name, int color) {
            SetBodySkin(name, ColorConvert.FromInt(color));
        }

        public void SetBodySkin(string name, uint color) {
            SetBodySkin(name, ColorConvert.FromUint(color));
        }

        /// <summary>
        /// Gets the body skin entries for this name and the player's gender. It queues one
        /// attachment update per non-null entry, tinting only entries marked IsColor, and the last
        /// callback unhides every key in skins, including null-valued ones. Example: three entries
        /// with one null give max 2, and the second callback shows all three keys. With max 0, no
        /// callback runs.
        /// </summary>
        public void SetBodySkin(string name, Color color) {
            var skins = AppearanceResource.Instance.GetBodySkin(name, (int)this.mPlayer.Gender);

            // Only non-null skins queue a load, so only they are counted.
            int loaded = 0;
            int max = skins.Count(skin => skin.Value != null);
            foreach (var skin in skins) {
                if (skin.Value != null) {
                    PlayerUpdateAttachment update = new PlayerUpdateAttachment();
                    update.Name = skin.Key;
                    update.Image = skin.Value.Texture;
                    if (skin.Value.IsColor)
                        update.Color = color;
                    update.Mask = null;
                    // Every callback shares the captured loaded counter, so only the callback that
                    // brings it up to max does the unhiding.
                    update.Callback = (slotName) => {
                        if ((++loaded) == max) {
                            foreach (var x in skins) {
                                if(this.mSpine!=null)
                                    this.mSpine.SetAttachmentHide(x.Key, x.Key, false);
                            }
                        }
                    };
                    mView.AddUpdateAttachment(update);
                }
            }
            //无衣服绑没有阴影
            mSpine.Animation.skeleton.SetAttachment("f_shadow", "f_shadow");
            mSpine.Animation.skeleton.SetAttachment("b_shadow", "b_shadow");
        }
        #endregion

        /// <summary>
        /// Only drops the references; attachments stay as they are and the slots are not reset.
        /// </summary>
        public void Destory() {
            mPlayer = null;
            mView = null;
            mSpine = null;
        }
    }
}
