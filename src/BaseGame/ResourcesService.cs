/*
 * Binds properties of two objects through reflection, and provides two timer types driven by the
 * game loop. DataBindingBinder reads a target object and member name out of each lambda such as ()
 * => model.Score, finds the IDataBindingProperty field behind the property, and subscribes a
 * converting setter to its OnPropertyChanged event. Each binding is kept in a store so that
 * Remove, Clear or the finalizer can unsubscribe it. Timer holds a callback, its arguments and a
 * call count for code that fires it. TimerUpdate registers its own per-frame Update with
 * BaseGame.Instance and unregisters itself once its duration has elapsed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

namespace BaseGame
{
	public class DataBindingBinder
	{
		/// <summary>
		/// Public and non-public instance members, so that backing fields such as mScore and each
		/// property's private mValue can be found.
		/// </summary>
		private static BindingFlags mBindingFlags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		/// <summary>
		/// Each store owns one or two event subscriptions, and it must go through FreeStore before
		/// it leaves this list; otherwise the source's event keeps holding the setter delegate and
		/// the destination object it captures.
		/// </summary>
		private List<DataBindingStore> mStoreList = new List<DataBindingStore>();
		
		public DataBindingBinder()
		{
		}
		
		/// <summary>
		/// The finalizer runs Clear, which detaches every remaining subscription from its source
		/// property's event.
		/// </summary>
		~DataBindingBinder()
		{
			Clear();
		}

		/// <summary>
		/// ONE and LINK_BINDER make a one-way binding from source to destination, and any other
		/// flag makes a two-way binding. Both lambdas must be plain member reads such as () =&gt;
		/// view.Label, and the source property must carry a DataBindingAttribute. The destination
		/// is overwritten with the source's current value at once.
		/// </summary>
		public void Add<TSourceProperty, TDestinationProperty>(System.Linq.Expressions.Expression<Func<TSourceProperty>> srcExpr, System.Linq.Expressions.Expression<Func<TDestinationProperty>> destExpr, DataBindingFlag flag = DataBindingFlag.ONE)
		{
			if (flag == DataBindingFlag.ONE || flag == DataBindingFlag.LINK_BINDER)
			{
				object srcInstance = this.GetInstance(srcExpr);
				Type srcType = srcInstance.GetType();
				PropertyInfo srcProperty = srcType.GetProperty(this.GetPropertyName(srcExpr), mBindingFlags);
				DataBindingAttribute srcBinding = this.GetDataBinding(srcProperty);
				// The event source is the field named by the attribute's Field, or "m" plus the
				// property name when Field is empty, so a property Score with no Field reads the
				// field mScore.
				IDataBindingProperty srcAttribute = (IDataBindingProperty)srcType.GetField(srcBinding.Field != string.Empty ? srcBinding.Field : "m" + srcProperty.Name, mBindingFlags).GetValue(srcInstance);

				object destInstance = this.GetInstance(destExpr);
				Type destType = destInstance.GetType();
				PropertyInfo destProperty = destType.GetProperty(this.GetPropertyName(destExpr), mBindingFlags);
				DataBindingAttribute destBinding = GetDataBinding(destProperty);

				DataBindingOneStore store = new DataBindingOneStore();
				// LINK_BINDER bindings are also stored as ONE, so FreeStore treats them in the
				// same way.
				store.Type = DataBindingFlag.ONE;
				store.DestinationInstance = destInstance;
				store.DestinationProperty = destProperty;
				store.SourceAttribute = srcAttribute;

				// For an attributed destination that is not LINK_BINDER, the handler writes the
				// destination's inner mValue field directly rather than through a property setter;
				// in every other case it calls the destination property's setter.
				if (destBinding != null && flag != DataBindingFlag.LINK_BINDER)
				{
					IDataBindingProperty destAttribute = (IDataBindingProperty)destType.GetField(destBinding.Field != string.Empty ? destBinding.Field : "m" + destProperty.Name, mBindingFlags).GetValue(destInstance);
					FieldInfo field = destAttribute.GetType().GetField("mValue", mBindingFlags);
					store.SourceChagned = this.Changed<TSourceProperty, TDestinationProperty>(destAttribute, field);
				}
				else
				{
					store.SourceChagned = this.Changed<TSourceProperty, TDestinationProperty>(destInstance, destProperty);
				}
				// Pushes the source's current value once, so the destination starts in sync before
				// any change event fires.
				store.SourceChagned(srcProperty.GetValue(srcInstance, null));

				store.SourceAttribute.OnPropertyChanged += store.SourceChagned;
				mStoreList.Add(store);
			}
			else
			{
				// In the two-way path, both sides need a DataBindingAttribute whose Field names
				// the backing field, since no "m" plus name default is used here. The property
				// lookup uses the default binding flags, so only public properties are found.
				object srcInstance = this.GetInstance(srcExpr);
				Type srcType = srcInstance.GetType();
				PropertyInfo srcProperty = srcType.GetProperty(this.GetPropertyName(srcExpr));
				DataBindingAttribute srcBinding = this.GetDataBinding(srcProperty);
				IDataBindingProperty srcAttribute = (IDataBindingProperty)srcType.GetField(srcBinding.Field, mBindingFlags).GetValue(srcInstance);
				FieldInfo srcField = srcAttribute.GetType().GetField("mValue", mBindingFlags);

				object destInstance = this.GetInstance(destExpr);
				Type destType = destInstance.GetType();
				PropertyInfo destProperty = destType.GetProperty(this.GetPropertyName(destExpr));
				DataBindingAttribute destBinding = this.GetDataBinding(destProperty);
				IDataBindingProperty destAttribute = (IDataBindingProperty)destType.GetField(destBinding.Field, mBindingFlags).GetValue(destInstance);
				FieldInfo destField = destAttribute.GetType().GetField("mValue", mBindingFlags);

				DataBindingTwoStore store = new DataBindingTwoStore();
				store.Type = DataBindingFlag.TWO;
				store.DestinationInstance = destInstance;
				store.DestinationProperty = destProperty;
				store.SourceAttribute = srcAttribute;
				store.DestinationAttribute = destAttribute;
				
				// Each direction writes the other side's mValue field directly. Only the
				// source-to-destination direction is applied now, and the destination's existing
				// value is not copied back.
				store.SourceChagned = this.Changed<TSourceProperty, TDestinationProperty>(destAttribute, destField);
				store.SourceChagned(srcProperty.GetValue(srcInstance, null));
				store.SourceAttribute.OnPropertyChanged += store.SourceChagned;

				// The reverse converter swaps the type arguments, so a number-to-string conversion
				// applies in the direction whose source is the numeric type, and a string-to-number
				// one in the other.
				store.DestinationChagned = this.Changed<TDestinationProperty, TSourceProperty>(srcAttribute, srcField);
				store.DestinationAttribute.OnPropertyChanged += store.DestinationChagned;
				mStoreList.Add(store);
			}
		}
		
		/// <summary>
		/// Removes every binding whose destination is this object and member, so pass the
		/// destination lambda. The instance is matched by reference equality.
		/// </summary>
		public void Remove<TProperty>(System.Linq.Expressions.Expression<Func<TProperty>> expr)
		{
			object instance = this.GetInstance(expr);
			string propertyName = this.GetPropertyName(expr);

			// Iterates a copy, because removing from mStoreList inside a foreach over it would
			// throw.
			foreach (DataBindingStore store in mStoreList.ToList())
			{
				if (store.DestinationInstance == instance && store.DestinationProperty.Name == propertyName)
				{
					this.FreeStore(store);
					mStoreList.Remove(store);
				}
			}
		}

		/// <summary>
		/// Builds the setter used as a change handler, choosing a converter by the simple Type.Name
		/// of the generic arguments. Numeric-to-string cases unbox to that exact type and call
		/// ToString, so an Int32 5 becomes "5". A string going to a primitive is converted with
		/// Convert.ChangeType, so "42" into an Int32 field becomes 42. Both conversions use the
		/// current culture. Anything else is written unchanged and must already fit the field's
		/// type.
		/// </summary>
		private Action<object> Changed<TSourceProperty, TDestinationProperty>(object instance, FieldInfo field)
		{
			Type sourcePropertyType = typeof(TSourceProperty);
			Type destinationPropertyType = typeof(TDestinationProperty);

			if (sourcePropertyType.Name == "Int32" && destinationPropertyType.Name == "String")
			{
				return (value) => { field.SetValue(instance, ((Int32)value).ToString()); };
			}
			else if (sourcePropertyType.Name == "Single" && destinationPropertyType.Name == "String")
			{
				return (value) => { field.SetValue(instance, ((Single)value).ToString()); };
			}
			else if (sourcePropertyType.Name == "Double" && destinationPropertyType.Name == "String")
			{
				return (value) => { field.SetValue(instance, ((Double)value).ToString()); };
			}
			else if (sourcePropertyType.Name == "Int64" && destinationPropertyType.Name == "String")
			{
				return (value) => { field.SetValue(instance, ((Int64)value).ToString()); };
			}
			else if (sourcePropertyType.Name == "UInt32" && destinationPropertyType.Name == "String")
			{
				return (value) => { field.SetValue(instance, ((UInt32)value).ToString()); };
			}
			else if (sourcePropertyType.Name == "UInt64" && destinationPropertyType.Name == "String")
			{
				return (value) => { field.SetValue(instance, ((UInt64)value).ToString()); };
			}
			else if (sourcePropertyType.Name == "String" && destinationPropertyType.IsPrimitive)
			{
				return (value) => { field.SetValue(instance, Convert.ChangeType(value, destinationPropertyType)); };
			}
			return (value) => { field.SetValue(instance, value); };
		}
		
		/// <summary>
		/// Uses the same number-to-string conversions as the field overload but writes through the
		/// property's setter. It has no string-to-primitive case, so a string reaching a numeric
		/// property is passed as it is.
		/// </summary>
		private Action<object> Changed<TSourceProperty, TDestinationProperty>(object instance, PropertyInfo property)
		{
			Type sourcePropertyType = typeof(TSourceProperty);
			Type destinationPropertyType = typeof(TDestinationProperty);
			
			if (sourcePropertyType.Name == "Int32" && destinationPropertyType.Name == "String")
			{
				return (value) => { property.SetValue(instance, ((Int32)value).ToString(), null); };
			}
			else if (sourcePropertyType.Name == "Single" && destinationPropertyType.Name == "String")
			{
				return (value) => { property.SetValue(instance, ((Single)value).ToString(), null); };
			}
			else if (sourcePropertyType.Name == "Double" && destinationPropertyType.Name == "String")
			{
				return (value) => { property.SetValue(instance, ((Double)value).ToString(), null); };
			}
			else if (sourcePropertyType.Name == "Int64" && destinationPropertyType.Name == "String")
			{
				return (value) => { property.SetValue(instance, ((Int64)value).ToString(), null); };
			}
			else if (sourcePropertyType.Name == "UInt32" && destinationPropertyType.Name == "String")
			{
				return (value) => { property.SetValue(instance, ((UInt32)value).ToString(), null); };
			}
			else if (sourcePropertyType.Name == "UInt64" && destinationPropertyType.Name == "String")
			{
				return (value) => { property.SetValue(instance, ((UInt64)value).ToString(), null); };
			}
			return (value) => { property.SetValue(instance, value, null); };
		}
		
		/// <summary>
		/// Unsubscribes and empties every store; the binder stays usable for new Add calls.
		/// </summary>
		public void Clear()
		{
			if (mStoreList.Count > 0)
			{
				mStoreList.ForEach(FreeStore);
				mStoreList.Clear();
			}
		}
		
		// Private
		private void FreeStore(DataBindingStore store)
		{
			// Detaches the handler from each event it was added to, then drops the references so
			// the store holds neither the attributes nor the destination object. A store whose
			// Type is neither ONE nor TWO only has its destination cleared.
			switch(store.Type)
			{
			case DataBindingFlag.ONE:
				DataBindingOneStore DataBindingOne = (DataBindingOneStore)store;
				DataBindingOne.SourceAttribute.OnPropertyChanged -= DataBindingOne.SourceChagned;
				DataBindingOne.SourceAttribute = null;
				DataBindingOne.SourceChagned = null;
				break;
				
			case DataBindingFlag.TWO:
				DataBindingTwoStore DataBindingTwo = (DataBindingTwoStore)store;
				DataBindingTwo.SourceAttribute.OnPropertyChanged -= DataBindingTwo.SourceChagned;
				DataBindingTwo.SourceAttribute = null;
				DataBindingTwo.SourceChagned = null;
				DataBindingTwo.DestinationAttribute.OnPropertyChanged -= DataBindingTwo.DestinationChagned;
				DataBindingTwo.DestinationAttribute = null;
				DataBindingTwo.DestinationChagned = null;
				break;
			}

			store.DestinationInstance = null;
			store.DestinationProperty = null;
		}
		
		/// <summary>
		/// Returns the first DataBindingAttribute on the property, inherited ones included, or null
		/// when there is none.
		/// </summary>
		private DataBindingAttribute GetDataBinding (PropertyInfo property)
		{
			foreach (Attribute attr in property.GetCustomAttributes(true))
			{
				if (attr is DataBindingAttribute)
				{
					return (DataBindingAttribute)attr;
				}
			}
			return null;
		}

		/// <summary>
		/// Evaluates the object the lambda's member is read from. The body must be a
		/// MemberExpression; otherwise the as-cast yields null and the member access throws.
		/// </summary>
		private object GetInstance<TProperty>(System.Linq.Expressions.Expression<Func<TProperty>> propertyLambdaExpression)
		{
			return Evaluate((propertyLambdaExpression.Body as System.Linq.Expressions.MemberExpression).Expression);
		}
		
		private string GetPropertyName<TProperty>(System.Linq.Expressions.Expression<Func<TProperty>> propertyLambdaExpression)
		{
			return (propertyLambdaExpression.Body as System.Linq.Expressions.MemberExpression).Member.Name;
		}
		
		/// <summary>
		/// Walks a member-access chain down to a constant and then reads values back up. For ()
		/// =&gt; model.Score with model a captured local, the inner expression is a field read on
		/// the constant closure object, so the constant yields the closure and the field read
		/// yields model. A static member has no inner expression and is read with a null target.
		/// Any other node kind yields null.
		/// </summary>
		private object Evaluate(System.Linq.Expressions.Expression e)
		{
			switch (e.NodeType)
			{
			case System.Linq.Expressions.ExpressionType.Constant:
				return (e as System.Linq.Expressions.ConstantExpression).Value;
			case System.Linq.Expressions.ExpressionType.MemberAccess:
				System.Linq.Expressions.MemberExpression memberExpression = e as System.Linq.Expressions.MemberExpression;
				FieldInfo fi = memberExpression.Member as FieldInfo;
				PropertyInfo pi = memberExpression.Member as PropertyInfo;
				object obj = memberExpression.Expression == null ? null : Evaluate(memberExpression.Expression);
				
				if (fi != null) { return fi.GetValue(obj); }
				if (pi != null) { return pi.GetValue(obj, null); }
				break;
			}
			return null;
		}
	}
	
	/// <summary>
	/// Holds a callback and its arguments for code that fires it through Call. Seconds and Interval
	/// are only stored here, and Call reads neither of them.
	/// </summary>
	public class Timer
	{
		private bool mRun = true;
		private TimerCallback mCallback;
		private float mSeconds;
		private bool mInterval;
		
		private object[] mArguments;
		private int mCount;
		
		public Timer(float seconds, TimerCallback callback, params object[] arguments)
		{
			this.mSeconds = seconds;
			this.mCallback = callback;
			this.mArguments = arguments;
		}
		
		public Timer(float seconds, bool interval, TimerCallback callback, params object[] arguments)
		{
			this.mSeconds = seconds;
			this.mInterval = interval;
			this.mCallback = callback;
			this.mArguments = arguments;
		}

		public float Seconds
		{
			get { return mSeconds; }
			// Negative values are clamped to zero, while the constructors store their value
			// unclamped.
			set { mSeconds = (value < 0 ? 0 : value); }
		}

		public bool Interval
		{
			get { return mInterval; }
			set { mInterval = value; }
		}

		public int Count
		{
			get { return mCount; }
		}

		/// <summary>
		/// Stops future callbacks and releases the callback and its arguments; Call may still be
		/// invoked afterwards and then only counts.
		/// </summary>
		public void Destory()
		{
			mInterval = false;
			mRun = false;
			mArguments = null;
			mCallback = null;
		}
		
		/// <summary>
		/// The count rises on every call, including calls after Destory, when the callback is
		/// skipped.
		/// </summary>
		public void Call()
		{
			if (mRun)
			{
				mCallback(this, mArguments);
			}
			mCount++;
		}
	}

	/// <summary>
	/// Reports the elapsed time each frame until it reaches the given duration, then fires the
	/// optional finish callback and stops. It subscribes itself on construction, so it runs without
	/// being stored anywhere.
	/// </summary>
	public class TimerUpdate
	{
		private float mTimer;
		private float mTime;
		private bool mRun;
		
		private Action<TimerUpdate, float> mCallbackUpdate;
		private Action mCallbackFinish;
		
		public TimerUpdate(float time, Action<TimerUpdate, float> callbackUpdate, Action callbackFinish = null)
		{
			mTimer = 0;
			mTime = time;
			mCallbackUpdate = callbackUpdate;
			mCallbackFinish = callbackFinish;
			mRun = true;
			
			BaseGame.Instance.AddOnUpdate(new UpdateCallback(Update));
		}

		/// <summary>
		/// start sets the initial elapsed time, so a time of 2 with a start of 0.5 finishes after
		/// 1.5 seconds of frames.
		/// </summary>
		public TimerUpdate(float time, float start, Action<TimerUpdate, float> callbackUpdate, Action callbackFinish = null)
		{
			mTimer = start;
			mTime = time;
			mCallbackUpdate = callbackUpdate;
			mCallbackFinish = callbackFinish;
			mRun = true;
			
			BaseGame.Instance.AddOnUpdate(new UpdateCallback(Update));
		}
		
		/// <summary>
		/// Resets only the elapsed time. Once the timer has finished or been destroyed it is
		/// unsubscribed, and Reset does not restart it.
		/// </summary>
		public void Reset()
		{
			mTimer = 0;
		}
		
		public void Reset(float time)
		{
			mTime = time;
			mTimer = 0;
		}
		
		/// <summary>
		/// The elapsed time can overshoot. With a time of 1 and 0.4-second frames, the callback
		/// sees 0.4, 0.8 and then 1.2, and finish fires on that third frame.
		/// </summary>
		private void Update()
		{
			if (mRun)
			{
				mTimer += UnityEngine.Time.deltaTime;

				// The update callback runs before the finish check, so it also receives the final
				// value.
				mCallbackUpdate(this, mTimer);
				if (mTimer >= mTime)
				{
					if (mCallbackFinish != null)
					{
						mCallbackFinish();
					}
					Destory();
				}
			}
		}
		
		/// <summary>
		/// A new delegate for the same method and target compares equal, so it removes the one
		/// added in the constructor. The mRun check stops a second Destory from removing it twice.
		/// </summary>
		public void Destory()
		{
			if (mRun)
			{
				mRun = false;
				BaseGame.Instance.RemoveOnUpdate(new UpdateCallback(Update));
			}
		}
	}
}
