using UnityEngine;

namespace BaseGame
{
    /// <summary>
    /// Marks a component that carries its own event table (BaseComponent).
    /// </summary>
    public interface IComponent
    {
    }
}
