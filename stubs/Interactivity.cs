// Stand-in for System.Windows.Interactivity (the Blend SDK's behaviours and triggers; not served by
// any registry). Only what the program's views and behaviours use: Behavior<T>, the attached
// Interaction.Behaviors / Interaction.Triggers collections, EventTrigger and InvokeCommandAction.
// Behaviours, triggers and actions are Freezables held in freezable collections that are set on
// the element, so bindings on them see the element's DataContext and names.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Something that is attached to one element at a time.
    /// </summary>
    public abstract class AttachedObjectBase : Animatable
    {
        DependencyObject associatedObject;

        protected DependencyObject AssociatedObjectBase
        {
            get { return associatedObject; }
        }

        internal virtual Type AssociatedType
        {
            get { return typeof(DependencyObject); }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == associatedObject)
            {
                return;
            }
            if (associatedObject != null)
            {
                throw new InvalidOperationException("Already attached to another element.");
            }
            if (dependencyObject != null && !AssociatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(GetType().Name + " cannot be attached to " + dependencyObject.GetType().Name + ".");
            }
            associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            associatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Adds behaviour to an element of type T.
    /// </summary>
    public abstract class Behavior<T> : AttachedObjectBase where T : DependencyObject
    {
        protected T AssociatedObject
        {
            get { return (T)AssociatedObjectBase; }
        }

        internal override Type AssociatedType
        {
            get { return typeof(T); }
        }
    }

    /// <summary>
    /// A collection that attaches what it holds to the element that it is set on.
    /// </summary>
    public class AttachedCollection<TItem> : FreezableCollection<TItem>, IAttachedCollection where TItem : AttachedObjectBase
    {
        DependencyObject owner;

        public AttachedCollection()
        {
            ((Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (owner == null)
                {
                    return;
                }
                if (e.OldItems != null)
                {
                    foreach (TItem item in e.OldItems)
                    {
                        item.Detach();
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (TItem item in e.NewItems)
                    {
                        item.Attach(owner);
                    }
                }
            };
        }

        public void Attach(DependencyObject element)
        {
            owner = element;
            foreach (TItem item in this)
            {
                item.Attach(element);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AttachedCollection<TItem>();
        }
    }

    internal interface IAttachedCollection
    {
        void Attach(DependencyObject element);
    }

    public sealed class BehaviorCollection : AttachedCollection<AttachedObjectBase>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public sealed class TriggerCollection : AttachedCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public sealed class TriggerActionCollection : AttachedCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }

    /// <summary>
    /// The attached Behaviors and Triggers of an element.
    /// </summary>
    public static class Interaction
    {
        // Registered under other names than the accessors', so that XAML goes through
        // GetBehaviors / GetTriggers, which make the collection.
        static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return GetCollection<BehaviorCollection>(obj, BehaviorsProperty);
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            return GetCollection<TriggerCollection>(obj, TriggersProperty);
        }

        /// <summary>
        /// The collection is made on first use and set on the element, which makes the element its
        /// inheritance context.
        /// </summary>
        static T GetCollection<T>(DependencyObject obj, DependencyProperty property) where T : Freezable, new()
        {
            T collection = (T)obj.GetValue(property);
            if (collection == null)
            {
                collection = new T();
                obj.SetValue(property, collection);
                ((IAttachedCollection)collection).Attach(obj);
            }
            return collection;
        }
    }

    /// <summary>
    /// Something done when a trigger fires.
    /// </summary>
    public abstract class TriggerAction : AttachedObjectBase
    {
        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObjectBase
    {
        public static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("Actions", typeof(TriggerActionCollection), typeof(TriggerBase));

        /// <summary>
        /// The collection is there from the start, whichever way XAML reaches it.
        /// </summary>
        protected TriggerBase()
        {
            SetValue(ActionsProperty, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)GetValue(ActionsProperty); }
        }

        protected override void OnAttached()
        {
            Actions.Attach(AssociatedObjectBase);
        }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }
    }

    /// <summary>
    /// Fires its actions when the element raises the event named EventName.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded"));

        EventInfo eventInfo;
        Delegate handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            eventInfo = AssociatedObjectBase.GetType().GetEvent(EventName);
            if (eventInfo == null)
            {
                throw new ArgumentException("No event " + EventName + " on " + AssociatedObjectBase.GetType().Name + ".");
            }
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance));
            eventInfo.AddEventHandler(AssociatedObjectBase, handler);
        }

        protected override void OnDetaching()
        {
            if (eventInfo != null)
            {
                eventInfo.RemoveEventHandler(AssociatedObjectBase, handler);
            }
        }

        void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    /// <summary>
    /// Runs Command with CommandParameter when it may.
    /// </summary>
    public sealed class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
