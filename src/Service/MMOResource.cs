/*
 * Builds lookup tables for jobs, skills, skill stances, skill info and buffs from JSON tables at
 * construction, each stored in a fixed-size array indexed by id. The getters index these arrays
 * directly. GetSkill and GetBuff also load icons from asset bundles on first access and store them
 * on the shared data objects, so later calls reuse them. Reset unloads those skill and buff icons,
 * and the first instance created becomes the static Instance.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Game.GameBundle.DataModel.MMO;
using UnityEngine;
using Libraries;

namespace Service {
	
	public class MMOResource {						
		
		#region Member (6)
		
		private JobData[]		mJobDataList;
		private SkillData[]		mSkillDataList;
		private BuffData[]		mBuffDataList;
		private SkillStanceData[] mSkillStanceData;
		private SkillInfoData[] mSkillInfoDataList;
		private WeaponData[]	mWeaponDataList;
		
		#endregion Member
		
		#region Constructor (1)
		
		public MMOResource () {
			if (Instance == null) {
				Instance = this;
			}
			
			LoadJobData ();
			LoadSkillData ();
			LoadSkillStanceData ();
	        LoadSkillInfoData ();
			LoadWeaponData ();
			LoadBuffData();
		}
		
		#endregion Constructor
		
		#region Method
		
		public static MMOResource Instance {
			get ;
			set ;
		}
		
		public void Reset ()
		{
			// Only the skill and buff icons are unloaded; the data entries themselves stay in the
			// arrays.
			for (int i = 0; i < mSkillDataList.Length; ++i) {
				SkillData skil = mSkillDataList [i];
				if (skil == null) {
					continue;
				}

				Resources.UnloadAsset (skil.Icon);
				Resources.UnloadAsset (skil.IconDisable);
			}

			for (int i = 0; i < mBuffDataList.Length; ++i) {
				BuffData buff = mBuffDataList [i];
				if (buff == null) {
					continue;
				}
				
				Resources.UnloadAsset (buff.Icon);
			}
		}
		
		private void LoadJobData ()
		{
			ArrayList dataList;
			dataList = (ArrayList)JSON.JsonDecode(SystemResource.Instance.GetFileDbData("job_db"));
			// Fixed length 7, so job ids must fall in 0 to 6 or the store throws
			// IndexOutOfRangeException.
			mJobDataList = new JobData[7];
			foreach (Hashtable item in dataList) {
				JobData job = new JobData ();
				// Numbers come from the JSON decoder as boxed doubles, hence the double unboxing
				// before the int and enum casts.
				job.Id = (JobID) (int)(double)item ["id"];
				job.Name = (string) item ["name"];
				mJobDataList[(int) job.Id] = job;
			}
		}
		
		private void LoadSkillData ()
		{
			ArrayList dataList;
			dataList = (ArrayList)JSON.JsonDecode(SystemResource.Instance.GetFileDbData("skill_db"));
			// Fixed length 57, so skill ids must be in 0 to 56; slots with no record stay null.
			mSkillDataList = new SkillData[57];
			
			foreach (Hashtable item in dataList) {
				SkillData skill = new SkillData ();
				skill.Id = (SkillID) (int)(double)item["id"];
				skill.Name = (string) item["name"];
				skill.IconFileName = (string) item["icon"];
				mSkillDataList[(int) skill.Id] = skill;
			}
		}
		
		private void LoadSkillStanceData ()
		{
			ArrayList dataList;
			dataList = (ArrayList)JSON.JsonDecode(SystemResource.Instance.GetFileDbData("skill_tree_db"));
			mSkillStanceData = new SkillStanceData[7];
			
			foreach (Hashtable item in dataList) {
				SkillStanceData stance = new SkillStanceData ();
				stance.StanceName = item.ContainsKey("stanceName") ? 
					(string[])((ArrayList)item["stanceName"]).ToArray (typeof(string)) : null;
				// Stances are stored by job id rather than by a record id, and a record without
				// stanceName keeps a null list.
				mSkillStanceData[(int) (double)item["jobID"]] = stance;
			}
		}

		private void LoadSkillInfoData () {
            ArrayList dataList = (ArrayList)JSON.JsonDecode(SystemResource.Instance.GetFileDbData("skill_info_db"));
	        mSkillInfoDataList = new SkillInfoData[57];
	        // count starts at 1 and the loop returns once it reaches 57, so at most 56 records are
	        // read and any later records are ignored.
	        int count = 1;
	        foreach (Hashtable item in dataList)
	        {
		        if (count >= 57)
		        {
			        return;
		        }

				SkillInfoData info = new SkillInfoData();
				info.SkillName = item.ContainsKey("name") ? (string)item["name"] : String.Empty;
				Hashtable info2 = (Hashtable)item["info"];

				// A missing skillType falls back to 0, which is cast to SkillType like any stored
				// value.
				info.SkillType = (SkillType) (info2.ContainsKey("skillType") ? 
					(int)(double)info2["skillType"] : 0);

				info.Damage = info2.ContainsKey("damage") ? 
					(string[]) (((ArrayList)info2["damage"]).ToArray (typeof (string))) : null; 

				// Converts the decoded doubles to ints by truncation, so 12.7 becomes 12; an
				// absent list stays null rather than empty.
				info.UseHP = info2.ContainsKey("useHP") ? 
					Array.ConvertAll<double, int>((double[])((ArrayList)info2["useHP"]).ToArray (typeof (double)), x => (int) x) : null; 

				info.UseMP = info2.ContainsKey("useMP") ? 
					Array.ConvertAll<double, int>((double[])((ArrayList)info2["useMP"]).ToArray (typeof (double)), x => (int) x) : null; 

				if (info2.ContainsKey ("useItem"))
				{
					ArrayList itemArray = (ArrayList) info2["useItem"];
					info.UseItem = new Dictionary<int, int>();
					foreach(Hashtable hash in itemArray)
					{
						// Dictionary.Add throws ArgumentException if the same item id appears
						// twice in one skill's useItem list.
						info.UseItem.Add((int)(double)hash["id"], (int)(double)hash["amount"]);
					}
				} 

				info.Cooldown = info2.ContainsKey("cooldown") ? 
					Array.ConvertAll<double, int>((double[])((ArrayList) info2["cooldown"]).ToArray(typeof(double)), x => (int) x) : null;

				info.CastTime = info2.ContainsKey("casttime") ? 
					Array.ConvertAll<double, int>((double[])((ArrayList) info2["casttime"]).ToArray(typeof(double)), x => (int) x) : null;

				info.IsGlobalCooldown = info2.ContainsKey ("isGlobalCooldown") ? 
					(bool) info2["isGlobalCooldown"] : false;

				info.IsWalkable = info2.ContainsKey ("isWalkable") ? (bool) info2["isWalkable"] : false;
				info.IsFocusTarget = info2.ContainsKey ("isFocusTarget") ? (bool) info2["isFocusTarget"] : false;

				info.Detail =  info2.ContainsKey ("detail") ? 
					(string) info2["detail"] : String.Empty;

				info.Description =  info2.ContainsKey ("description") ? 
					(string) info2["description"] : String.Empty;

				info.Required =  info2.ContainsKey ("required") ? 
					(string) info2["required"] : String.Empty;

				info.TargetType = info2.ContainsKey ("targetType") ? 
					(int) (double)info2["targetType"] : 0;

				// Stored by the record's id, not by its position, so gaps between ids leave null
				// slots.
				mSkillInfoDataList [(int)(double)item ["id"]] = info;

				count = count + 1;
	        }
		}
		
        private void LoadWeaponData ()
        {
        }

		private void LoadBuffData() {
			Hashtable data = (Hashtable) JSON.JsonDecode (SystemResource.Instance.GetFileDbData ("buff_db"));
			ArrayList dataList = (ArrayList) data ["buff"];
			mBuffDataList = new BuffData[42];
			
			foreach (Hashtable item in dataList) {
				BuffData buff = new BuffData();
				buff.Id = (int)(double)item ["id"];
				buff.Name = (string)item ["name"];
				buff.DisplayName = (string)item["displayname"];
                buff.IconFileName = (string)item["icon"];

                // Ids of 999 and above are skipped; lower ids index the 42-slot array directly.
                if (buff.Id < 999)
                {
                    mBuffDataList[buff.Id] = buff;
                }
			}
		}

		public JobData GetJob (JobID id) {
			return mJobDataList [(int)id];
		}
		
		public JobData GetJob (int id) {
			return mJobDataList [id];
		}

		public JobData[] GetJobList () {
			return mJobDataList;
		}
		
		public SkillData GetSkill (SkillID id) {
			return GetSkill ((int)id);
		}

		public SkillData GetSkill (int id) {
			SkillData skill = mSkillDataList [id];
			// Icons load lazily: a null Icon triggers loading the whole bundle named by this
			// skill's icon file.
			if (skill.Icon == null) {
				LoadSkillIcon("skill/icon/", skill.IconFileName);
			}

			return skill;
		}

		/// <summary>
		/// Every sprite in the bundle is matched to a skill by parsing its name as a SkillID,
		/// ignoring case, so one call can fill icons for several skills. A name ending in _disable
		/// goes to IconDisable once the suffix is removed. Enum.Parse throws if a sprite name
		/// matches no SkillID member.
		/// </summary>
		private void LoadSkillIcon (string path, string filename) {
			AssetBundle asset = SystemResource.Instance.LoadAssetBundle (path + filename);
			Sprite[] icon = asset.LoadAssetWithSubAssets<Sprite> (filename);
			foreach (Sprite sprite in icon) {
				if (sprite.name.Contains ("_disable")) {
					SkillID skillId = (SkillID) Enum.Parse (typeof(SkillID), sprite.name.Replace("_disable", string.Empty), true);
					SkillData skill = mSkillDataList [(int)skillId];
					skill.IconDisable = sprite;
				} else {
					SkillID skillId = (SkillID) Enum.Parse (typeof (SkillID), sprite.name, true);
					SkillData skill = mSkillDataList [(int) skillId];
					skill.Icon = sprite;
				}
			}
			// Unload(false) frees the bundle but keeps the loaded sprites alive for the stored
			// references.
			asset.Unload (false);
		}

		public SkillStanceData GetStance (JobID job) {
			return mSkillStanceData [(int)job];
		}

		public BuffData GetBuff (int id) {		
			BuffData buff = mBuffDataList [id];
			if (buff.Icon == null) {
				LoadBuffIcon (buff.IconFileName, id);
			}
			
			return buff;
		}
		
		private void LoadBuffIcon (string path, int id) {
			// Takes the text after the last slash as the asset name, so a/b/c gives c; with no
			// slash, LastIndexOf returns -1 and the whole path is used.
			string filename = path.Substring (path.LastIndexOf ("/") + 1);
			string spriteName = mBuffDataList [id].Name;
			AssetBundle asset = SystemResource.Instance.LoadAssetBundle (path);
			Sprite[] icon = asset.LoadAssetWithSubAssets<Sprite> (filename);
			// Picks the sprite whose name equals the buff's Name; if none matches, Icon stays null
			// and the next GetBuff tries the load again.
			mBuffDataList [id].Icon = icon.FirstOrDefault(item=> {
				return item.name == spriteName;
			});

			asset.Unload (false);
		}
		
		public SkillData[] GetSkillList () {
			return mSkillDataList;
		}
		
		public SkillInfoData GetSkillInfo (SkillID id) {
			return mSkillInfoDataList [(int)id];
		}
		
		public SkillInfoData GetSkillInfo (int id) {
			return mSkillInfoDataList [id];
		}
		
		public WeaponData GetWeapon (WeaponType id) {
			return mWeaponDataList [(int)id];
		}

		public WeaponData GetWeapon (int id) {
			return mWeaponDataList [id];
		}

		public WeaponData[] GetWeaponList () {
			return mWeaponDataList;
		}
		
		#endregion Method
	}
}
