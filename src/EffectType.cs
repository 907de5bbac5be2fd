using UnityEngine;

/// <summary>
/// How an effect travels from its source to its target (read as a byte from the server).
/// </summary>
public enum EffectType
{
	NONE = 0,
	LINEAR = 1,
	PROJECT_TILE = 2
}
