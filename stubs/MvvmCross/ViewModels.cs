// Stand-in for MvvmCross 5's view models, application and app start: only the members this app calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public abstract class MvxViewModel : INotifyPropertyChanged
    {
        // Raised on the calling thread.
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string whichProperty)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
            => RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        // Called by the page: before it appears, after it appeared, after it disappeared.
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappeared() { }
    }

    // A view model navigated to with a parameter; the navigation service calls Prepare before showing it.
    public abstract class MvxViewModel<TParameter> : MvxViewModel
    {
        public abstract void Prepare(TParameter parameter);
    }

    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public class MvxApplication
    {
        public virtual void Initialize() { }

        // The concrete classes with a public constructor in the assembly of the application class.
        protected IEnumerable<Type> CreatableTypes()
            => GetType().Assembly.GetTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);

        // The Android start resolves IMvxAppStart and calls Start.
        protected void RegisterAppStart(IMvxAppStart appStart) => Mvx.RegisterSingleton(appStart);
    }
}
