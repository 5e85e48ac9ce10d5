// Stands in for the host program's framework (FeatureGenerics.ViewModel): only the members the
// step dimming plug-in calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FeatureGenerics.ViewModel
{
    public abstract class Parameter
    {
        protected Parameter(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        internal event EventHandler Changed;

        public string Name { get; }
        public string DisplayName { get; }
        internal abstract bool IsInRange { get; }

        internal abstract void CopyFrom(Parameter source);
        internal abstract bool ValueEquals(Parameter other);

        protected void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Parameter<T> : Parameter where T : IComparable<T>
    {
        private T _min;
        private T _max;
        private T _value;

        public Parameter(string name, string displayName) : base(name, displayName)
        {
        }

        public T Min
        {
            get { return _min; }
            set { _min = value; OnChanged(); }
        }

        public T Max
        {
            get { return _max; }
            set { _max = value; OnChanged(); }
        }

        public T Value
        {
            get { return _value; }
            set { _value = value; OnChanged(); }
        }

        internal override bool IsInRange => _value.CompareTo(_min) >= 0 && _value.CompareTo(_max) <= 0;

        internal override void CopyFrom(Parameter source)
        {
            var parameter = (Parameter<T>)source;
            Min = parameter.Min;
            Max = parameter.Max;
            Value = parameter.Value;
        }

        internal override bool ValueEquals(Parameter other)
        {
            return EqualityComparer<T>.Default.Equals(_value, ((Parameter<T>)other).Value);
        }
    }

    /// <summary>
    /// A feature's values with their limits. While subscribed, every change of a parameter
    /// validates the model and raises ViewModelChanged, unless events are suspended.
    /// </summary>
    public abstract class FeatureViewModel : ICloneable
    {
        protected bool _enabled;
        private bool _eventsSuspended;

        protected FeatureViewModel(string featureId, string readableName, int featureVersion, int? featureIdExtension = null)
        {
            FeatureId = featureId;
            ReadableName = readableName;
            FeatureVersion = featureVersion;
            FeatureIdExtension = featureIdExtension;
        }

        /// <summary>
        /// Its argument is the forceUpdate flag.
        /// </summary>
        public event EventHandler<bool> ViewModelChanged;

        public string FeatureId { get; }
        public string ReadableName { get; }
        public int FeatureVersion { get; }
        public int? FeatureIdExtension { get; }
        public bool HasEnabled { get; set; } = true;

        public bool FeatureEnabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public Dictionary<string, Parameter> Parameters { get; set; }

        /// <summary>
        /// True when every parameter's value lies within its limits, as of the last validation.
        /// </summary>
        public bool IsValid { get; private set; }

        public void Validate()
        {
            IsValid = Parameters.Values.All(parameter => parameter.IsInRange);
        }

        public void SuspendEvents()
        {
            _eventsSuspended = true;
        }

        public void ResumeEvents()
        {
            _eventsSuspended = false;
            OnParameterChanged(this, EventArgs.Empty);
        }

        public void SubscribeEvents()
        {
            foreach (Parameter parameter in Parameters.Values)
            {
                parameter.Changed += OnParameterChanged;
            }
            Validate();
        }

        public void UnsubscribeEvents()
        {
            foreach (Parameter parameter in Parameters.Values)
            {
                parameter.Changed -= OnParameterChanged;
            }
        }

        /// <summary>
        /// Copies the enabled state, has-enabled and each parameter's limits and value.
        /// </summary>
        public virtual void Copy(FeatureViewModel model)
        {
            _enabled = model._enabled;
            HasEnabled = model.HasEnabled;
            foreach (KeyValuePair<string, Parameter> parameter in Parameters)
            {
                parameter.Value.CopyFrom(model.Parameters[parameter.Key]);
            }
            Validate();
        }

        public abstract object Clone();
        public abstract bool EqualsViewModelFromDevice(FeatureViewModel other, bool compareEnable, bool compareConfiguration);
        public abstract void InitializeParameterDictionary();

        /// <summary>
        /// Compares the parameter values when compareConfiguration is set; the enabled state is the
        /// caller's to compare.
        /// </summary>
        protected bool EqualsWithParams(FeatureViewModel other, bool compareEnable, bool compareConfiguration)
        {
            return !compareConfiguration || Parameters.All(parameter => parameter.Value.ValueEquals(other.Parameters[parameter.Key]));
        }

        protected void InvokeViewModelChanged(bool forceUpdate)
        {
            ViewModelChanged?.Invoke(this, forceUpdate);
        }

        private void OnParameterChanged(object sender, EventArgs e)
        {
            if (_eventsSuspended)
            {
                return;
            }
            Validate();
            InvokeViewModelChanged(forceUpdate: false);
        }
    }
}
