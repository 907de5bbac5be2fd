/*
 * Supplies an observable value holder, an attribute that marks bound properties with an optional
 * field name, and internal records that describe a one-way or two-way binding between a source
 * property and a destination property.
 */
using System;
using System.Reflection;

namespace BaseGame
{
    public class DataBindingProperty<T> : IDataBindingProperty
    {
        private T mValue;

        public event Action<object> OnPropertyChanged;

        public T Value
        {
            get
            {
                return mValue;
            }
            set
            {
                // Fires only on a change judged by the old value's Equals, except that a null old
                // value always counts as a change, even when null is assigned again. For an int
                // holding 0, assigning 0 does nothing, while assigning 5 stores 5 and raises the
                // event with 5.
                if (mValue == null || !mValue.Equals(value))
                {
                    mValue = value;
                    if (OnPropertyChanged != null)
                    {
                        OnPropertyChanged(value);
                    }
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class DataBindingAttribute : Attribute
    {
        private string mField;

        public DataBindingAttribute()
        {
            mField = string.Empty;
        }

        public DataBindingAttribute(string field)
        {
            mField = field;
        }

        public string Field
        {
            get { return mField; }
        }
    }


    #region Internal Classes

    internal class DataBindingStore
    {
        public DataBindingStore()
        {
        }

        public DataBindingFlag Type { get; set; }
        public object DestinationInstance { get; set; }
        public PropertyInfo DestinationProperty { get; set; }

    }

    internal class DataBindingOneStore : DataBindingStore
    {
        public DataBindingOneStore()
            : base()
        {
        }

        public IDataBindingProperty SourceAttribute { get; set; }
        public Action<object> SourceChagned { get; set; }
    }

    internal class DataBindingTwoStore : DataBindingOneStore
    {
        public DataBindingTwoStore()
            : base()
        {
        }

        public IDataBindingProperty DestinationAttribute { get; set; }

        public Action<object> DestinationChagned { get; set; }
    }

    #endregion
}
