/*
 * Queues appearance and equipment changes for a player's spine image in two dictionaries keyed by
 * type, then applies them as one batch. Apply moves the queued changes and any loose attachment
 * updates out of the fields, loads each item's data asynchronously and counts the completions.
 * When the last load arrives, ApplySub turns each loaded item into per-attachment image updates on
 * PlayerSpine, then starts the spine's Apply coroutine with the empty-slot actions and the finish
 * callback. Destory clears the player, so loads that finish later stop in ApplySub.
 */
using BaseGame;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModelHelper;
using Service;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameBundle.DataModel.Player
{
	/// <summary>
	/// プレイヤー画像情報.
	/// </summary>
	public class PlayerView
	{
		/// <summary>プレイヤー.</summary>
		Player mPlayer;

		/// <summary>Spine情報.</summary>
		PlayerSpine mSpine;
		/// <summary>外見情報.</summary>
		PlayerAppearance mAppearance;
		/// <summary>装備情報.</summary>
		PlayerEquipment mEquipment;

		/// <summary>適用更新リスト.</summary>
		Dictionary<int, PlayerViewSlot>[] mUpdateList = new Dictionary<int, PlayerViewSlot>[2];
		/// <summary>アタッチメント更新リスト.</summary>
		List<PlayerUpdateAttachment> mUpdateAttachmentList = new List<PlayerUpdateAttachment>();

		/// <summary>コンストラクタ.</summary>
		public PlayerView(Player player)
		{
			// The spine is read from the player here, so the player must already have one when the
			// view is built.
			mPlayer = player;
			mSpine = player.Spine;

			mAppearance = new PlayerAppearance(player, this);
			mEquipment = new PlayerEquipment(player, this);

			// Both dictionaries must exist before any Set call; Apply and ApplyCreteCharacter
			// replace them with fresh ones instead of clearing them.
			mUpdateList[0] = new Dictionary<int, PlayerViewSlot>();
			mUpdateList[1] = new Dictionary<int, PlayerViewSlot>();
		}

		/// <summary>外見情報.</summary>
		public PlayerAppearance Appearance { get { return mAppearance; } }

		/// <summary>装備情報.</summary>
		public PlayerEquipment Equipment { get { return mEquipment; } }

		/// <summary>表示物を外見情報に基づいて更新する.</summary>
		internal void SetAppearance(int type, int id, Color color, PlayerAppearanceSlot source, Action<AppearanceData> callback)
		{
			PlayerUpdateAppearanceSlot slot;
			// Index 0 holds appearance changes and index 1 equipment changes, keyed by type; a
			// second request for the same type overwrites the first before Apply.
			var dic = mUpdateList[0];

			// For example, two calls for type 3 with id 10 and then id 12 leave one entry with id
			// 12.
			if (dic.ContainsKey(type))
			{
				// 既にすでに予約済みの変更が存在する場合はデータを上書き.
				slot = (PlayerUpdateAppearanceSlot)dic[type];
			}
			else
			{
				slot = new PlayerUpdateAppearanceSlot();
				dic.Add(type, slot);
			}

			// Every field is overwritten, including Callback, so only the most recent caller's
			// callback is invoked for that type.
			slot.Type = type;
			slot.Id = id;
			slot.Color = color;
			slot.Source = source;
			slot.Callback = callback;
		}

		/// <summary>表示物を装備情報に基づいて更新する.</summary>
		internal void SetEquipment(int type, int id, Color color, PlayerEquipmentSlot source, Action<EquipmentData> callback)
		{
			PlayerUpdateEquipmentSlot slot;
			// Works like SetAppearance but on the equipment dictionary, so appearance and
			// equipment entries with the same type number never collide.
			var dic = mUpdateList[1];

			if (dic.ContainsKey(type))
			{
				// 既にすでに予約済みの変更が存在する場合はデータを上書き.
				slot = (PlayerUpdateEquipmentSlot)dic[type];
			}
			else
			{
				slot = new PlayerUpdateEquipmentSlot();
				dic.Add(type, slot);
			}

			slot.Type = type;
			slot.Id = id;
			slot.Color = color;
			slot.Source = source;
			slot.Callback = callback;
		}

		/// <summary>更新リストにアタッチメント更新情報を追加する.</summary>
		internal void AddUpdateAttachment(PlayerUpdateAttachment attachment)
		{
			// Attachments queued here are applied by the next Apply, together with the attachments
			// built from loaded slots.
			mUpdateAttachmentList.Add(attachment);
		}

		/// <summary>表示物に適応.</summary>
		public void Apply(Action finishCallback = null)
		{
			// リストASSet.
			SpineHelper.Reset();
			// 更新リストを取得し、全めに更新リストを作り直して、空のタスクキューを取得。
			var appearanceUpdateList = this.mUpdateList[0];
			var equipmentUpdateList = this.mUpdateList[1];
			// The batch keeps references to the old dictionaries, so the load callbacks and
			// ApplySub still see these entries after the fields are replaced below.
			var updateList = new Dictionary<int, PlayerViewSlot>[2]
			{
				appearanceUpdateList,
				equipmentUpdateList,
			};

			// Counts one completion per pending slot; ApplySub runs once, when the last load or
			// empty slot reaches max.
			var max = appearanceUpdateList.Count + equipmentUpdateList.Count;
			// loaded is captured and shared by every callback in this batch. For example, with two
			// appearance slots and one equipment slot, one of them with id 0, max is 3: the id 0
			// slot counts 1 at once, the two loads count 2 and 3, and ApplySub runs on 3.
			var loaded = 0;

			// Fresh lists are swapped in before loading, so changes queued while loads are pending
			// wait for the next Apply.
			this.mUpdateList[0] = new Dictionary<int, PlayerViewSlot>();
			this.mUpdateList[1] = new Dictionary<int, PlayerViewSlot>();

			var updateAttachmentList = this.mUpdateAttachmentList;
			// Loose attachment updates move into this batch and are added to by ApplySub.
			this.mUpdateAttachmentList = new List<PlayerUpdateAttachment>();

			// 更新リストの登録されている数だけ.
			if (appearanceUpdateList.Count > 0)
			{
				foreach (var pair in appearanceUpdateList)
				{
					var type = pair.Key;
					// The cast holds because SetAppearance only stores PlayerUpdateAppearanceSlot
					// in index 0.
					var slot = (PlayerUpdateAppearanceSlot)pair.Value;
					// Id 0 means nothing to load and counts as finished at once.
					if (slot.Id == 0)
					{
						// 何もなしも受け打ち中で0.
						if (++loaded == max)
						{
							ApplySub(updateList, updateAttachmentList, finishCallback);
						}
					}
					else
					{
						// アペアランスの読み込み終了時の処理.
						var callback = new Action<AppearanceData>((app) =>
						{
							// The loaded data is stored on the slot, because ApplySub reads it
							// from the batch dictionaries rather than from this callback.
							slot.Appearance = app;

							if (++loaded == max)
							{
								ApplySub(updateList, updateAttachmentList, finishCallback);
							}
						});

						// アペアランスの読み込み.
						AppearanceResource.Instance.LoadAppearanceAsync(slot.Id, callback);
					}
				}
			}

			// 更新リストの登録されている数だけ.
			if (equipmentUpdateList.Count > 0)
			{
				foreach (var pair in equipmentUpdateList)
				{
					var type = pair.Key;
					var slot = (PlayerUpdateEquipmentSlot)pair.Value;
					// Same rule as for appearance: id 0 needs no load and counts immediately.
					if(slot.Id == 0)
                    {
						// 何もなしも受け打ち中で0.
						 if (++loaded == max)
                        {
                            ApplySub(updateList, updateAttachmentList, finishCallback);
                        }
                    }
                    else
                    {
						// 装備の読み込み終了時の処理.
						var callback = new Action<EquipmentData>((equip) =>
						{
							slot.Equipment = equip;

							if (++loaded == max)
							{
								ApplySub(updateList, updateAttachmentList, finishCallback);
							}
						});

						// 装備の読み込み.
						EquipmentResource.Instance.LoadEquipmentAsync(slot.Id, callback);
					}
				}
			}
			// With nothing queued ApplySub still runs, so finishCallback is always reached.
			if (max == 0)
			{
				// max is 0 only when both dictionaries were empty, and loose attachment updates
				// queued through AddUpdateAttachment are still applied.
				ApplySub(updateList, updateAttachmentList, finishCallback);
			}
		}

		/// <summary>表示物に適応のサブ処理.(アペアランス、装備情報が表示物に適応できる形に作り直されている).</summary>
		private void ApplySub(Dictionary<int, PlayerViewSlot>[] updateList, List<PlayerUpdateAttachment> updateAttachmentList, Action finishCallback)
		{
			// プレイヤーがもうなかったら終了.
			if (this.mPlayer == null)
			{
				// When the view was destroyed, the batch is dropped and finishCallback is not
				// called.
				return;
			}

			// スロットが空の場合.
			var emptySlots = new List<Action>();

			// アペアランスの表示物更新.
			foreach (var pair in updateList[0])
			{
				var slot = (PlayerUpdateAppearanceSlot)pair.Value;
				// An empty slot has no data, so its counter target is 1 and one call of its empty
				// action fires the callback.
				var max = slot.Appearance != null ? slot.Appearance.Attachment.Attachments.Count : 1;
				// Each slot has its own counter. An appearance with 3 attachments has max 3, so
				// slot.Callback fires after the third SetAttachmentImage callback.
				var loaded = 0;
				// アペアランスが空の場合.
				if (slot.Id == 0)
				{
					// Empty slots are not resolved now; their actions go to the spine's Apply
					// coroutine below.
					emptySlots.Add(() =>
					{
						if (++loaded == max)
						{
							// Slots in a batch are created fresh by SetAppearance and only loads
							// fill Appearance, so an id 0 slot passes null here.
							slot.Callback.Invoke(slot.Appearance);
						}
					});
				}
				else
				{
					// アペアランスアタッチメントの数だけ.
					foreach (var attachmentPair in slot.Appearance.Attachment.Attachments)
					{
						var attachment = new PlayerUpdateAttachment();
						attachment.Name = attachmentPair.Key;
						attachment.Image = attachmentPair.Value;
						// Each attachment takes the slot's colour; the name check in the final
						// loop may replace it with Color.clear.
						attachment.Color = slot.Color;
						// Every attachment needs a matching "<name>_mask" entry; the dictionary
						// lookup throws when it is missing.
						attachment.Mask = slot.Appearance.Attachment.MaskAttachments[attachmentPair.Key + "_mask"];
						attachment.Callback = new Action<string>((slotName) =>
						{
							// アタッチメント更新終了時の処理.
							if (++loaded == max)
							{
								slot.Callback.Invoke(slot.Appearance);
							}
						});

						// アタッチメント更新キューへ追加.
						updateAttachmentList.Add(attachment);
					}
				}
			}

			// 装備の表示物更新.
			foreach (var pair in updateList[1])
			{
				var slot = (PlayerUpdateEquipmentSlot)pair.Value;
				// Same counting as for appearance: the number of equipment attachments, or 1 for
				// an empty slot.
				var max = slot.Equipment != null ? slot.Equipment.Attachments.Count : 1;
				var loaded = 0;
				// 装備が空の場合.
				if (slot.Id == 0)
				{
					emptySlots.Add(() =>
					{
						if (++loaded == max)
						{
							slot.Callback.Invoke(slot.Equipment);
						}
					});
				}
				else
				{
					// 装備アタッチメントの数だけ.
					foreach (var attachmentPair in slot.Equipment.Attachments)
					{
						var attachment = new PlayerUpdateAttachment();
						attachment.Name = attachmentPair.Key;
						attachment.Image = attachmentPair.Value;
						attachment.Color = slot.Color;
						// As with appearance, each equipment attachment needs a "<name>_mask"
						// entry or the lookup throws.
						attachment.Mask = slot.Equipment.MaskAttachments[attachmentPair.Key + "_mask"];
						attachment.Callback = new Action<string>((slotName) =>
						{
							// アタッチメント更新終了時の処理.
							if (++loaded == max)
							{
								slot.Callback.Invoke(slot.Equipment);
							}
						});

						// アタッチメント更新キューへ追加.
						updateAttachmentList.Add(attachment);
					}
				}
			}

			// アタッチメント更新キューへ解在する全てのアタッチメント更新情報でアタッチメントを更新.
			foreach (var attachment in updateAttachmentList)
			{
				// Eye white and eyelash parts always get a clear colour instead of the slot
				// colour.
				if (attachment.Name != "f_eyes_white" && attachment.Name != "f_eyeslash")
				{
					// The attachment name is used as both slot name and attachment name, so
					// PlayerSpine chooses the texture row from it. For example, "f_hair_front"
					// contains "hair" and goes to row 0.25, while "f_eyes_white" contains "eye"
					// and goes to row 0.5 on channel 1.
					mSpine.SetAttachmentImage(attachment.Name, attachment.Name, attachment.Image, attachment.Color, attachment.Mask, attachment.Callback);
				}
				else
				{
					mSpine.SetAttachmentImage(attachment.Name, attachment.Name, attachment.Image, Color.clear, attachment.Mask, attachment.Callback);
				}
			}

			// 終了処理を呼ぶ.
			BaseGame.BaseGame.Instance.StartCoroutine(mSpine.Apply(
				() =>
				{
					// The empty-slot callbacks run from inside the action handed to the spine's
					// Apply, not directly from this method.
					foreach(var those in emptySlots)
					{
						those.Invoke();
					}
				}, finishCallback));
			
		}

		/// <summary>
		/// Starting outfits are fixed per gender; the loading below mirrors Apply.
		/// </summary>
		public void ApplyCreteCharacter(Gender Gender, Action finishCallback = null)
		{
			// These ids are fixed starting equipment; only UPPER and LOWER differ between genders,
			// while GLOVE and SHOES are shared.
			if(Gender == Gender.MALE)
            {
				mEquipment.SetView(PlayerEquipmentType.UPPER,6003,Color.clear);
				mEquipment.SetView(PlayerEquipmentType.LOWER,6005,Color.clear);
				mEquipment.SetView(PlayerEquipmentType.GLOVE,6006,Color.clear);
				mEquipment.SetView(PlayerEquipmentType.SHOES,6007,Color.clear);

            }
			else
			{
				mEquipment.SetView(PlayerEquipmentType.UPPER, 6002, Color.clear);
				mEquipment.SetView(PlayerEquipmentType.LOWER, 6004, Color.clear);
				mEquipment.SetView(PlayerEquipmentType.GLOVE, 6006, Color.clear);
				mEquipment.SetView(PlayerEquipmentType.SHOES, 6007, Color.clear);
			}

			// 更新リストを取得し、全めに更新リストを作り直して、空のタスクキューを取得。
			var appearanceUpdateList = this.mUpdateList[0];
			var equipmentUpdateList = this.mUpdateList[1];
			var updateList = new Dictionary<int, PlayerViewSlot>[2]
			{
				appearanceUpdateList,
				equipmentUpdateList,
			};

			// Same completion counting as Apply: one count per queued slot, and ApplySub runs when
			// the count reaches max.
			var max = appearanceUpdateList.Count + equipmentUpdateList.Count;
			var loaded = 0;

			this.mUpdateList[0] = new Dictionary<int, PlayerViewSlot>();
			this.mUpdateList[1] = new Dictionary<int, PlayerViewSlot>();

			var updateAttachmentList = this.mUpdateAttachmentList;
			this.mUpdateAttachmentList = new List<PlayerUpdateAttachment>();

			// 更新リストの登録されている数だけ.
			if (appearanceUpdateList.Count > 0)
			{
				foreach (var pair in appearanceUpdateList)
				{
					var type = pair.Key;
					var slot = (PlayerUpdateAppearanceSlot)pair.Value;
					if (slot.Id == 0)
					{
						// 何もなしも受け打ち中で0.
						if (++loaded == max)
						{
							ApplySub(updateList, updateAttachmentList, finishCallback);
						}
					}
					else
					{
						// アペアランスの読み込み終了時の処理.
						var callback = new Action<AppearanceData>((app) =>
						{
							slot.Appearance = app;

							if (++loaded == max)
							{
								ApplySub(updateList, updateAttachmentList, finishCallback);
							}
						});

						// アペアランスの読み込み.
						AppearanceResource.Instance.LoadAppearanceAsync(slot.Id, callback);
					}
				}
			}

			// 更新リストの登録されている数だけ.
			if (equipmentUpdateList.Count > 0)
			{
				foreach (var pair in equipmentUpdateList)
				{
					var type = pair.Key;
					var slot = (PlayerUpdateEquipmentSlot)pair.Value;
					if (slot.Id == 0)
					{
						// 何もなしも受け打ち中で0.
						if (++loaded == max)
						{
							ApplySub(updateList, updateAttachmentList, finishCallback);
						}
					}
					else
					{
						// 装備の読み込み終了時の処理.
						var callback = new Action<EquipmentData>((equip) =>
						{
							slot.Equipment = equip;

							if (++loaded == max)
							{
								ApplySub(updateList, updateAttachmentList, finishCallback);
							}
						});

						// 装備の読み込み.
						EquipmentResource.Instance.LoadEquipmentAsync(slot.Id, callback);
					}
				}
			}
			// This branch is reached only if the SetView calls above queued nothing.
			if (max == 0)
			{
				ApplySub(updateList, updateAttachmentList, finishCallback);
			}
		}

		/// <summary>削除.</summary>
		public void Destory()
		{
			// Clearing the player makes any load that finishes later stop in ApplySub.
			mPlayer = null;
			// ApplySub checks only mPlayer, which is cleared first, so pending callbacks never
			// touch the cleared spine.
			mSpine = null;
			// The appearance and equipment helpers are destroyed before their references are
			// dropped.
			mAppearance.Destory();
			mAppearance = null;
			mEquipment.Destory();
			mEquipment = null;
		}
	}

	/// <summary>プレイヤー画像表示物スロット情報.</summary>
	public class PlayerViewSlot
	{
		/// <summary>タイプ.</summary>
		public int Type;
		/// <summary>ID.</summary>
		public int Id;
		/// <summary>色.</summary>
		public Color Color = Color.black;
	}

	/// <summary>プレイヤー画像アペアランス表示物スロット情報.</summary>
	public class PlayerUpdateAttachment
	{
		/// <summary>名前.</summary>
		public string Name { set; get; }
		/// <summary>画像.</summary>
		public Texture2D Image { get; set; }
		/// <summary>色.</summary>
		public Color Color { get; set; }

		/// <summary>マスク.</summary>
		public Texture2D Mask { get; set; }
		/// <summary>コールバック.</summary>
		public Action<string> Callback { get; set; }
	}
}
