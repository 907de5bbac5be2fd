/*
 * Effect layers FRONT (0) and BACK (1), declared with the Flags attribute.
 */
using System;

namespace Game.GameBundle.DataModel
{
    [Flags]
    public enum EffectLayer { FRONT, BACK }
}
