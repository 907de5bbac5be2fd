/*
 * A value type holding integer X, Y and Direction, all zero by default.
 */
using BaseGame;
using BaseUI;
using Game.GameBundle.DataModel;
using UnityEngine;

namespace Game.CasualBundle.SystemExtension
{
public struct History
    {
        public int X;
        public int Y;
        public int Direction;
    }
}
