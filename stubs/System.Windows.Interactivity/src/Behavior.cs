// Stand-in for System.Windows.Interactivity's Behavior and Behavior<T>: a piece of behaviour
// attached to one element (its AssociatedObject), told when it is attached and detached.
using System;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// A behaviour attached to at most one element at a time.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type associatedType;
        private DependencyObject associatedObject;

        internal Behavior(Type associatedType)
        {
            this.associatedType = associatedType;
        }

        /// <summary>
        /// The element the behaviour is attached to, or null.
        /// </summary>
        protected DependencyObject AssociatedObject
        {
            get { return associatedObject; }
        }

        /// <summary>
        /// Attaches the behaviour to the element and calls OnAttached.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }

            if (associatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached to an element.");
            }

            if (dependencyObject != null && !associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException("The behavior cannot be attached to an element of type " + dependencyObject.GetType().Name + ".");
            }

            associatedObject = dependencyObject;
            OnAttached();
        }

        /// <summary>
        /// Calls OnDetaching and detaches the behaviour from its element.
        /// </summary>
        public void Detach()
        {
            OnDetaching();
            associatedObject = null;
        }

        /// <summary>
        /// Called after the behaviour is attached to AssociatedObject.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Called before the behaviour is detached from AssociatedObject.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>
    /// A behaviour for elements of type T.
    /// </summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        /// <summary>
        /// The element the behaviour is attached to, or null.
        /// </summary>
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
