/*
 * Makes a set of UI Toggles behave as a single-choice group keyed by integer ids. Add wires each
 * Toggle's onValueChanged to a closure that makes it mCurrent, turns the previous Toggle off and
 * raises OnSelect. The selected Toggle is made non-interactable unless deselecting is allowed, so
 * it cannot be clicked off. With canDeselect, switching the current Toggle off raises OnDeselect
 * and leaves nothing selected. Remove and Clear detach the stored callbacks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Libraries
{
	/// <summary>
	/// Toggle manager.
	/// </summary>
	public class ToggleManager
	{
		public event System.Action<int>	OnSelect   = delegate { };
		public event System.Action<int>	OnDeselect = delegate { };

		private ToggleNode mCurrent;
		private List<ToggleNode> mNodeList;

		private bool mCanDeselect;

		/// <param name="canDeselect"> Click 2 times to make it to invalid </param>
		public ToggleManager(bool canDeselect = false)
		{
			mCurrent = null;
			mNodeList = new List<ToggleNode> ();
			mCanDeselect = canDeselect;
		}

		/// <summary>
		/// 初始化預設狀態為選到第一個項目
		/// </summary>
		public void First()
		{
			// Needs at least one added Toggle; if it was off, setting isOn runs its callback,
			// which raises OnSelect.
			mNodeList [0].Menu.isOn = true;
		}

		public void Add(int id, Toggle menu)
		{
			ToggleNode node = new ToggleNode ();
			node.Id = id;
			node.Menu = menu;
			node.Callback = delegate(bool value)
			{
				// Turning the previous Toggle off below re-enters this callback with false, but by
				// then mCurrent points at the new node, so no OnDeselect is raised for it.
				if(!value && mCanDeselect)
				{
					if(mCurrent != null && mCurrent.Menu == menu)
					{
						mCurrent.Menu.interactable = true;
						OnDeselect(mCurrent.Id);

						mCurrent = null;
					}

					return;
				}

				if (!value)
					return;
				
				var prevNode = mCurrent;
				// mCurrent must be reassigned before the previous Toggle is switched off;
				// otherwise that nested callback would treat the switch as a deselect.
				mCurrent = mNodeList.Find (item => item.Menu == menu);

				mCurrent.Id = id;
				mCurrent.Menu = menu;
				mCurrent.Menu.interactable = mCanDeselect;

				if (prevNode != null)
				{
					prevNode.Menu.isOn = false;
					prevNode.Menu.interactable = true;
				}

				OnSelect (id);
			};
			node.Menu.onValueChanged.AddListener (node.Callback);

			mNodeList.Add (node);
		}

		public void Open(int id)
		{
			// Throws if no Toggle has this id.
			mNodeList.Find(item => item.Id == id).Menu.isOn = true;
		}

		public Toggle Select()
		{
			return mCurrent != null ? mCurrent.Menu : null;
		}

		public int SelectId()
		{
			// Throws when nothing is selected.
			return mCurrent.Id;
		}

		public void Deselect()
		{
			if (mCurrent != null)
			{
				mCurrent.Menu.interactable = true;
				// This re-enters the callback; with canDeselect it raises OnDeselect, and
				// otherwise no event is raised.
				mCurrent.Menu.isOn = false;
				mCurrent = null;
			}
		}

		public void Remove(int id)
		{
			Remove (mNodeList.Find(item => item.Id == id));
		}

		public void Remove(Toggle menu)
		{
			Remove (mNodeList.Find(item => item.Menu == menu));
		}

		internal void Remove(ToggleNode node)
		{
			// Removing a node leaves the Toggle's isOn and interactable state unchanged.
			node.Menu.onValueChanged.RemoveListener (node.Callback);
			node.Callback = null;

			mNodeList.Remove (node);

			if (mCurrent == node)
			{
				mCurrent = null;
			}
		}

		public void Clear(bool clearCallback = false)
		{
			foreach(var node in mNodeList)
			{
				node.Menu.onValueChanged.RemoveListener (node.Callback);
				node.Callback = null;
			}

			mCurrent = null;
			mNodeList.Clear ();

			if (clearCallback)
			{
				// Assigning empty delegates drops all outside subscribers.
				OnSelect   = delegate {};
				OnDeselect = delegate {};
			}
		}

		public void Foreach(Action<int, Toggle> action)
		{
			foreach(var node in mNodeList)
			{
				action (node.Id, node.Menu);
			}
		}
	}

	internal class ToggleNode
	{
		public int Id;
		public Toggle Menu;
		/// <summary>
		/// The delegate is stored so the same instance can be passed to RemoveListener.
		/// </summary>
		public UnityEngine.Events.UnityAction<bool> Callback;
	}
}
