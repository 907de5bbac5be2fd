/*
 * Tracks twelve gear slots, each holding an id, a color and the loaded equipment data. SetView
 * hands a slot to the view, and the view's callback then updates the spine: it hides old
 * attachments, moves the disable list over to the new gear and writes the slot. GetPacket reads
 * back the stored ids and colors, while Reset hides a slot's gear and lifts what that gear
 * disabled. After Destory clears the spine reference, any callback still pending returns without
 * touching the slot.
 */
using System.Linq;
using Game.GameBundle.Network;
using Libraries;
using Service;
using Spine.Unity;
using UnityEngine;

namespace Game.GameBundle.DataModel.Player {
    /// <summary>
    /// Same scheme as PlayerAppearance for the twelve gear slots, plus attachments that a piece of
    /// gear disables while it is worn.
    /// </summary>
    public class PlayerEquipment {
        private Player mPlayer;
        private PlayerView mView;
        /// <summary>
        /// Cached from the player once in the constructor. It is the only reference the callbacks
        /// check before editing the skeleton.
        /// </summary>
        private PlayerSpine mSpine;

        /// <summary>
        /// Indexed by the integer value of PlayerEquipmentType. Any type passed in, or used by the
        /// packet, must be below 12, or the array lookup throws.
        /// </summary>
        private PlayerEquipmentSlot[] mSlots = new PlayerEquipmentSlot[12];
        
        /// <summary>
        /// Lists one mask per slot in slot order, twelve entries to match mSlots.
        /// </summary>
        public static PlayerEquipmentTypeMask[] EquipMask = {
            PlayerEquipmentTypeMask.HAT,
            PlayerEquipmentTypeMask.HEAD_ACC,
            PlayerEquipmentTypeMask.GLASSES,
            PlayerEquipmentTypeMask.NECKLACE,

            PlayerEquipmentTypeMask.UPPER,
            PlayerEquipmentTypeMask.LOWER,

            PlayerEquipmentTypeMask.BACKPACK,

            PlayerEquipmentTypeMask.HAND_LEFT,
            PlayerEquipmentTypeMask.HAND_RIGHT,

            PlayerEquipmentTypeMask.GLOVE,
            PlayerEquipmentTypeMask.RING,

            PlayerEquipmentTypeMask.SHOES
        };

        /// <summary>
        /// The player's Spine must already be set here. If it is null, every later SetView callback
        /// returns early and no slot is ever filled.
        /// </summary>
        public PlayerEquipment(Player player, PlayerView view) {
            mPlayer = player;
            mView = view;
            mSpine = mPlayer.Spine;

            // Filling all twelve slots first lets GetPacket and SetView dereference any index
            // without a null check.
            for (int i = 0, imax = mSlots.Length; i < imax; ++i) {
                mSlots[i] = new PlayerEquipmentSlot();
            }
        }

        /// <summary>
        /// Reports the stored values, so gear that is still loading shows up with its previous id
        /// and color.
        /// </summary>
        public PacketPlayerEquipment GetPacket() {
            PacketPlayerEquipment packet = new PacketPlayerEquipment() {
                Hat = mSlots[(int) PlayerEquipmentType.HAT].Id,
                HatColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.HAT].Color),

                HeadAcc = mSlots[(int) PlayerEquipmentType.HEAD_ACC].Id,
                HeadAccColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.HEAD_ACC].Color),

                Glasses = mSlots[(int) PlayerEquipmentType.GLASSES].Id,
                GlassesColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.GLASSES].Color),

                Necklace = mSlots[(int) PlayerEquipmentType.NECKLACE].Id,
                NecklaceColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.NECKLACE].Color),

                Upper = mSlots[(int) PlayerEquipmentType.UPPER].Id,
                UpperColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.UPPER].Color),

                Lower = mSlots[(int) PlayerEquipmentType.LOWER].Id,
                LowerColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.LOWER].Color),

                Backpack = mSlots[(int) PlayerEquipmentType.BACKPACK].Id,
                BackpackColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.BACKPACK].Color),

                HandLeft = mSlots[(int) PlayerEquipmentType.HAND_LEFT].Id,
                HandLeftColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.HAND_LEFT].Color),

                HandRight = mSlots[(int) PlayerEquipmentType.HAND_RIGHT].Id,
                HandRightColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.HAND_RIGHT].Color),

                Glove = mSlots[(int) PlayerEquipmentType.GLOVE].Id,
                GloveColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.GLOVE].Color),

                Ring = mSlots[(int) PlayerEquipmentType.RING].Id,
                RingColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.RING].Color),

                Shoes = mSlots[(int) PlayerEquipmentType.SHOES].Id,
                ShoesColor = ColorConvert.ToInt(mSlots[(int) PlayerEquipmentType.SHOES].Color),
            };

            return packet;
        }

        #region equipment method
        /// <summary>
        /// Sends all twelve slots through the view in a fixed order. Since there is no same-id
        /// check, resending an unchanged packet requests every piece again.
        /// </summary>
        public void SetView(PacketPlayerEquipment packet) {
            SetView(PlayerEquipmentType.HAT, packet.Hat, packet.HatColor);
            SetView(PlayerEquipmentType.HEAD_ACC, packet.HeadAcc, packet.HeadAccColor);
            SetView(PlayerEquipmentType.GLASSES, packet.Glasses, packet.GlassesColor);
            SetView(PlayerEquipmentType.NECKLACE, packet.Necklace, packet.NecklaceColor);
            SetView(PlayerEquipmentType.UPPER, packet.Upper, packet.UpperColor);
            SetView(PlayerEquipmentType.LOWER, packet.Lower, packet.LowerColor);
            SetView(PlayerEquipmentType.BACKPACK, packet.Backpack, packet.BackpackColor);
            SetView(PlayerEquipmentType.HAND_LEFT, packet.HandLeft, packet.HandLeftColor);
            SetView(PlayerEquipmentType.HAND_RIGHT, packet.HandRight, packet.HandRightColor);
            SetView(PlayerEquipmentType.GLOVE, packet.Glove, packet.GloveColor);
            SetView(PlayerEquipmentType.RING, packet.Ring, packet.RingColor);
            SetView(PlayerEquipmentType.SHOES, packet.Shoes, packet.ShoesColor);
        }

        public void SetView(PlayerEquipmentType type, int id, int color) {
            SetView((int) type, id, ColorConvert.FromInt(color));
        }

        public void SetView(int type, int id, int color) {
            SetView(type, id, ColorConvert.FromInt(color));
        }

        public void SetView(PlayerEquipmentType type, int id, uint color) {
            SetView((int) type, id, ColorConvert.FromUint(color));
        }

        public void SetView(int type, int id, uint color) {
            SetView(type, id, ColorConvert.FromUint(color));
        }

        /// <summary>
        /// With no color given, Color.clear is the color stored once the load calls back.
        /// </summary>
        public void SetView(PlayerEquipmentType type, int id) {
            SetView((int) type, id, Color.clear);
        }

        public void SetView(int type, int id) {
            SetView(type, id, Color.clear);
        }

        public void SetView(PlayerEquipmentType type, int id, Color color) {
            SetView((int) type, id, color);
        }

        /// <summary>
        /// Unlike PlayerAppearance there is no same-id check, so each call goes through the view
        /// again even for gear already worn.
        /// </summary>
        public void SetView(int type, int id, Color color) {
            // The slot is picked before the view call, so a type out of range throws here and
            // nothing is requested.
            var slot = mSlots[type];

            mView.SetEquipment(type, id, color, mSlots[type],
                equip => {
                    // Callbacks may run after Destory has cleared the spine reference.
                    if (mSpine == null) return;

                    // Only gear being replaced needs cleanup. With no previous equipment, the
                    // callback goes straight to showing the new attachments.
                    if (slot.Equipment != null) {
                        if (equip != null)
                        {
                            // For example, old keys {a, b} and new keys {b, c} hide only a. Then b
                            // and c are shown below, so b stays visible without flicker.
                            var hideAttachment =
                                from x in slot.Equipment.Attachments
                                where equip != null && !equip.Attachments.ContainsKey(x.Key)
                                select x.Key;
                            foreach (var x in hideAttachment) {
                                mSpine.SetAttachmentHide(x, x, true);
                            }
                        }
                        else {
                            // A null result leaves nothing to keep, so every attachment of the old
                            // gear is hidden.
                            foreach (var attachment in slot.Equipment.Attachments) {
                                mSpine.SetAttachmentHide(attachment.Key, attachment.Key, true);
                            }
                        }

                        // Lifts what the old gear disabled before the new gear adds its own, so a
                        // shared entry ends up disabled again.
                        foreach (var x in slot.Equipment.HideAttachments) {
                            mSpine.RemoveDisable(x);
                        }
                    }

                    if (equip != null)
                    {
                        // Unhides each key the new gear supplies, including keys it shares with
                        // the old gear.
                        foreach (var attachment in equip.Attachments) {
                            mSpine.SetAttachmentHide(attachment.Key, attachment.Key, false);
                        }

                        // Added after the old gear's disables were removed above, so the new
                        // gear's list is what stays in force.
                        foreach (var hide in equip.HideAttachments) {
                            mSpine.AddDisable(hide);
                        }
                    }

                    // Only reached from the callback, so the slot keeps its old gear until the
                    // view delivers the new one.
                    slot.Id = id;
                    // Written even when the result is null, so the slot then records the id with
                    // no equipment and GetPacket reports that id.
                    slot.Color = color;
                    slot.Equipment = equip;
                });
        }

        /// <summary>
        /// These overloads only convert the color or the type before reaching the int and Color
        /// form.
        /// </summary>
        public void SetColor(PlayerEquipmentType type, int color) {
            SetColor((int) type, ColorConvert.FromInt(color));
        }

        public void SetColor(int type, int color) {
            SetColor(type, ColorConvert.FromInt(color));
        }

        public void SetColor(PlayerEquipmentType type, uint color) {
            SetColor((int) type, ColorConvert.FromUint(color));
        }

        public void SetColor(int type, uint color) {
            SetColor(type, ColorConvert.FromUint(color));
        }

        public void SetColor(PlayerEquipmentType type, Color color) {
            SetColor((int) type, color);
        }

        public void SetColor(int type, Color color) {
            var slot = mSlots[type];
        }

        public PlayerEquipmentSlot GetSlot(PlayerEquipmentType type) {
            return mSlots[(int) type];
        }

        public PlayerEquipmentSlot GetSlot(int type) {
            return mSlots[type];
        }

        public void SetHide(PlayerEquipmentType type, bool state) {
            SetHide((int) type, state);
        }

        /// <summary>
        /// Changes attachment visibility only. Entries the gear added through AddDisable stay
        /// disabled, and the slot keeps its data.
        /// </summary>
        public void SetHide(int type, bool state) {
            var slot = mSlots[type];

            // With nothing loaded there are no attachments to toggle, so the call does nothing.
            if (slot.Equipment == null) return;

            foreach (var attachment in slot.Equipment.Attachments) {
                mSpine.SetAttachmentHide(attachment.Key, attachment.Key, state);
            }
        }

        /// <summary>
        /// Clears all twelve slots in index order, one Reset per slot.
        /// </summary>
        public void Reset() {
            for (int i = 0, imax = mSlots.Length; i < imax; ++i) {
                Reset(i);
            }
        }

        public void Reset(PlayerEquipmentType type) {
            Reset((int) type);
        }

        /// <summary>
        /// Hides the attachments and lifts the HideAttachments entries disabled on the spine.
        /// </summary>
        public void Reset(int type) {
            var slot = mSlots[type];

            // Only loaded gear touches the spine. An empty slot just has its fields zeroed below.
            if (slot.Equipment != null) {
                foreach (var attachment in slot.Equipment.Attachments) {
                    mSpine.SetAttachmentHide(attachment.Key, attachment.Key, true);
                }

                foreach (var x in slot.Equipment.HideAttachments) {
                    mSpine.RemoveDisable(x);
                }
            }

            // Reset stores black, whereas SetView without a color stores Color.clear, so GetPacket
            // reports different colors for the two empty states.
            slot.Id = 0;
            slot.Color = Color.black;
            slot.Equipment = null;
        }

        #endregion

        /// <summary>
        /// Slot contents are kept. Callbacks that arrive afterward see the null spine and leave
        /// their slots unchanged.
        /// </summary>
        public void Destory() {
            mPlayer = null;
            mView = null;
            mSpine = null;
        }
    }
}
