/*
 * Assigns callbacks to PacketEvent's fields by field name through reflection and records each
 * field it set, so that Clear can null them all again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using Game.GameBundle.DataModel;
using Game.GameBundle.DataModel.MMO;
using Game.GameBundle.DataModel.NPC;
using Game.GameBundle.DataModel.Unit;
using Game.GameBundle.DataModel.Player;
using Game.GameBundle.DataModel.Item;
using Game.GameBundle.DataModel.Quest;
using Game.GameBundle.DataModel.Fish;
using Game.GameBundle.Map;
using Game.OtherBundle.DataModel;
using Game.OtherBundle.DataModel.Stall;

namespace Game.GameBundle.Network
{
	public class PacketBinder
	{
		private PacketEvent mPacket;
		
		private List<FieldInfo> mList;
		
		public PacketBinder(PacketEvent packet)
		{
			mPacket = packet;
			mList = new List<FieldInfo>();
		}
		
		public void Add<T>(string name, T type, T callback)
		{
			// GetFields returns public fields only. A name matching none is ignored without error,
			// and a callback of the wrong delegate type makes SetValue throw ArgumentException.
			FieldInfo[] array = typeof(PacketEvent).GetFields();
			foreach (FieldInfo info in array)
			{
				if (info.Name != name) continue;
				info.SetValue(mPacket, callback);
				mList.Add(info);
				break;
			}
		}
		
		public void Clear()
		{
			// Nulls each recorded field but keeps the list, so a later Clear repeats the same
			// fields and a repeated Add records a field twice.
			foreach (FieldInfo info in mList)
			{
				info.SetValue(mPacket, null);
			}
		}
	}
}
