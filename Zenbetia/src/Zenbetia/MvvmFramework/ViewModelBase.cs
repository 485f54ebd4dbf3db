/*
 * Base for view models that raise property-change notifications and track unsaved changes through
 * IsDirty. Any name raised through OnPropertyChanged, other than IsDirty itself, marks the model
 * dirty, while the IsValid and IsSelected setters and OnPropertyChangedAndDoNotModifyDirty notify
 * without touching it. A parent model tracks its children by calling
 * CheckDirtyAfterSubElementChanges, which keeps the set of dirty children in DirtyElements and
 * keeps the parent dirty while that set is non-empty. CheckIsDirtyToFalse pushes a clean state
 * back down to those children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Zenbetia.MvvmFramework
{
	[DataContract]
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private string _uniqueId = string.Empty;
        private bool _isDirty;
        private bool _isValid;
        private bool _isSelected;
        private string _errorMessage;       
		
		public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Children last reported as dirty. Because it is a set, a child that reports dirty twice
        /// is held once, and its count decides the parent's IsDirty when a child turns clean.
        /// </summary>
        public HashSet<ViewModelBase> DirtyElements { get; private set; }
		public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
					_isDirty = value;
                    OnPropertyChanged("IsDirty");
                }              
            }
        }

        public bool IsValid
        {
            get
            {
                return _isValid;
            }
            protected set
            {
                if (_isValid != value)
                {
					_isValid = value;
                    OnPropertyChangedAndDoNotModifyDirty("IsValid");
                }
            }
        }

        public virtual bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
					_isSelected = value;
                    OnPropertyChangedAndDoNotModifyDirty("IsSelected");
                }
            }
        } 

        protected ViewModelBase()
        {
            DirtyElements = new HashSet<ViewModelBase>();
        }

        public virtual bool IsNew
        {
            get { return false; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                if (ErrorMessage != value)
                {
					_errorMessage = value;
                    OnPropertyChanged("ErrorMessage");
                }
            }
        }

        public virtual void InvalidateProperty(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// This method should only raise refresh events and not handle any data.
        /// </summary>
        /// <param name="propertyName">The name of the property that needs to be refreshed</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Skipping this name keeps the IsDirty setter, which raises "IsDirty" through this
            // method, from recursing into itself. Every other name, including one passed to
            // InvalidateProperty, marks the model dirty.
            if (propertyName != "IsDirty")
            {
                IsDirty = true;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void CheckDirtyAfterSubElementChanges(ViewModelBase viewModelBase)
        {
            // A null child is ignored and leaves DirtyElements and IsDirty unchanged.
            if (viewModelBase == null) 
                return;

            if (viewModelBase.IsDirty)
            {
                DirtyElements.Add(viewModelBase);
                IsDirty = true;
            }
            else
            {
                DirtyElements.Remove(viewModelBase);
                // Example: with children A and B dirty, A turning clean leaves a count of 1, so
                // the parent stays dirty. B turning clean then gives 0 and clears it.
                IsDirty = DirtyElements.Count > 0;
            }
        }
        
        protected virtual void OnPropertyChangedAndDoNotModifyDirty(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
		
		protected void OnIsDirtyChanged(bool wasDirty)
        {            
            // Compares against a value the caller captured before its change, so the notification
            // goes out only when IsDirty actually differs.
            if (wasDirty != IsDirty)
            {
                OnPropertyChanged("IsDirty");
            }
        }

        /// <summary>
        /// Sets the IsDirty of each dirty element to false if the main element is not dirty
        /// </summary>
        protected void CheckIsDirtyToFalse()
        {
            if (!IsDirty)
            {
                // A copy is iterated so the loop stays valid even if a child's change notification
                // leads to DirtyElements being modified. The set itself is not emptied here.
                foreach (var viewModelBase in new List<ViewModelBase>(DirtyElements))
                {
                    viewModelBase.IsDirty = false;
                }
            }
        }
    }
}
