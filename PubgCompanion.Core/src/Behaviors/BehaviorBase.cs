/*
 * Behavior base that keeps its own BindingContext equal to that of the element it is attached to,
 * so bindings declared on a derived behavior resolve against the same view model. Attaching stores
 * the element, copies its current context if it has one, and subscribes to context changes;
 * detaching unsubscribes and then clears the element.
 */
using System;
using Xamarin.Forms;

namespace PubgCompanion.Core.Behaviors
{
    public class BehaviorBase<T> : Behavior<T> where T : BindableObject
    {
        T associatedObject;
        public T AssociatedObject
        {
            get
            {
                return associatedObject;
            }
            private set
            {
                // Skipping equal values avoids raising PropertyChanged when nothing changed.
                if (Equals(associatedObject, value))
                {
                    return;
                }

                associatedObject = value;

                OnPropertyChanged("AssociatedObject");
            }
        }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            AssociatedObject = bindable;

            if (bindable.BindingContext != null)
            {
                BindingContext = bindable.BindingContext;
            }

            bindable.BindingContextChanged += OnBindingContextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unsubscribing before AssociatedObject becomes null keeps the handler from reading it
            // after detach.
            bindable.BindingContextChanged -= OnBindingContextChanged;
            AssociatedObject = null;
        }

        void OnBindingContextChanged(object sender, EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
