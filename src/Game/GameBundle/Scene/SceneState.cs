/*
 * Mutable holder for one scene's data: its name, scripts, created units and objects, map, wait
 * flag and two counters.
 */
using System;
using System.Collections;
using Game.GameBundle.Map;
using Game.GameBundle.UI;
using UnityEngine;

namespace Game.GameBundle.Scene
{
	public class SceneState
	{
		public String Name;
		public ArrayList Scripts;
		public Hashtable UnitCreated;
		public Hashtable ObjectCreated;
		public MapWorld Map;

		public bool Wait;
		public int Position;
		public int End;
	}
}
