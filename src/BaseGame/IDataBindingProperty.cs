/*
 * A bindable value that reports each change through OnPropertyChanged.
 */
using System;

namespace BaseGame
{
    public interface IDataBindingProperty
    {
        event Action<object> OnPropertyChanged;
    }
}
