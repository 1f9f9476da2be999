// Stand-in for the WPF platform part of Caliburn.Micro: ViewModelBinder, which binds a view to
// its view model by the names of the view's elements (x:Name). An element named after a
// view-model method calls it from its default event (see ActionInvoker); an element named after
// a property is bound to it by its kind:
//   Selector (ComboBox, ListBox, DataGrid ...)  ItemsSource, and SelectedItem to
//                                               Active/Selected/Current + singular name
//   other ItemsControl                          ItemsSource
//   ToggleButton (CheckBox ...)                 IsChecked
//   TextBox                                     Text (updated as typed)
//   TextBlock                                   Text
//   RangeBase (ProgressBar, Slider)             Value
//   Image                                       Source
//   ContentControl                              Content (text and values), else View.Model
//   any other element                           DataContext
// A property already bound in XAML is left as it is, and so is an element with Message.Attach.
// The view model then gets the view (IViewAware.AttachView).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Binds views to view models by naming conventions.
    /// </summary>
    public static class ViewModelBinder
    {
        private static readonly DependencyProperty ConventionsAppliedProperty = DependencyProperty.RegisterAttached(
            "ConventionsApplied", typeof(bool), typeof(ViewModelBinder), new PropertyMetadata(false));

        /// <summary>
        /// Makes the model the view's DataContext, applies the naming conventions to the view's
        /// named elements and attaches the view to the model. A view shown again (the view locator
        /// hands back the model's own view) keeps the conventions it got the first time.
        /// </summary>
        public static void Bind(object viewModel, DependencyObject view)
        {
            var root = view as FrameworkElement;
            if (root != null)
            {
                root.DataContext = viewModel;
            }

            var element = View.GetFirstNonGeneratedView(view) as FrameworkElement;
            if (element != null && !(bool)element.GetValue(ConventionsAppliedProperty))
            {
                element.SetValue(ConventionsAppliedProperty, true);
                foreach (FrameworkElement named in GetNamedElements(element))
                {
                    BindElement(viewModel, named);
                }
            }

            (viewModel as IViewAware)?.AttachView(view);
        }

        private static void BindElement(object viewModel, FrameworkElement element)
        {
            if (Message.GetAttach(element) != null)
            {
                return;
            }

            Type modelType = viewModel.GetType();
            MethodInfo method = modelType.GetMethod(element.Name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method != null)
            {
                ActionInvoker.Attach(element, element.Name);
                return;
            }

            PropertyInfo property = modelType.GetProperty(element.Name, BindingFlags.Public | BindingFlags.Instance);
            if (property != null)
            {
                BindProperty(modelType, property, element);
            }
        }

        private static void BindProperty(Type modelType, PropertyInfo property, FrameworkElement element)
        {
            string path = property.Name;
            if (element is Selector)
            {
                SetBinding(element, ItemsControl.ItemsSourceProperty, path, property);
                string singular = Singularize(path);
                foreach (string selectionName in new[] { "Active" + singular, "Selected" + singular, "Current" + singular })
                {
                    PropertyInfo selection = modelType.GetProperty(selectionName, BindingFlags.Public | BindingFlags.Instance);
                    if (selection != null)
                    {
                        SetBinding(element, Selector.SelectedItemProperty, selectionName, selection);
                        break;
                    }
                }
            }
            else if (element is ItemsControl)
            {
                SetBinding(element, ItemsControl.ItemsSourceProperty, path, property);
            }
            else if (element is ToggleButton)
            {
                SetBinding(element, ToggleButton.IsCheckedProperty, path, property);
            }
            else if (element is TextBox)
            {
                SetBinding(element, TextBox.TextProperty, path, property);
            }
            else if (element is TextBlock)
            {
                SetBinding(element, TextBlock.TextProperty, path, property);
            }
            else if (element is RangeBase)
            {
                SetBinding(element, RangeBase.ValueProperty, path, property);
            }
            else if (element is Image)
            {
                SetBinding(element, Image.SourceProperty, path, property);
            }
            else if (element is ContentControl)
            {
                Type type = property.PropertyType;
                bool isValue = type == typeof(string) || type.IsValueType;
                SetBinding(element, isValue ? ContentControl.ContentProperty : View.ModelProperty, path, property);
            }
            else
            {
                SetBinding(element, FrameworkElement.DataContextProperty, path, property);
            }
        }

        private static void SetBinding(FrameworkElement element, DependencyProperty target, string path, PropertyInfo property)
        {
            if (BindingOperations.GetBindingBase(element, target) != null)
            {
                return;
            }

            bool canWrite = property.CanWrite && property.GetSetMethod() != null && !target.ReadOnly;
            var binding = new Binding(path) { Mode = canWrite ? BindingMode.TwoWay : BindingMode.OneWay };
            if (element is TextBox && target == TextBox.TextProperty)
            {
                binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            }

            element.SetBinding(target, binding);
        }

        /// <summary>
        /// "Companies" gives "Company", "Items" gives "Item".
        /// </summary>
        private static string Singularize(string name)
        {
            if (name.EndsWith("ies", StringComparison.Ordinal))
            {
                return name.Substring(0, name.Length - 3) + "y";
            }

            return name.TrimEnd('s');
        }

        /// <summary>
        /// The named elements of the view, in tree order; other views inside it (user controls
        /// other than the view itself) are left to their own view models.
        /// </summary>
        private static IEnumerable<FrameworkElement> GetNamedElements(FrameworkElement root)
        {
            var found = new List<FrameworkElement>();
            var pending = new Queue<object>();
            pending.Enqueue(root);
            while (pending.Count > 0)
            {
                var current = pending.Dequeue() as DependencyObject;
                if (current == null)
                {
                    continue;
                }

                if (current is UserControl && current != root)
                {
                    continue;
                }

                var element = current as FrameworkElement;
                if (element != null && !string.IsNullOrEmpty(element.Name) && element != root)
                {
                    found.Add(element);
                }

                foreach (object child in LogicalTreeHelper.GetChildren(current))
                {
                    pending.Enqueue(child);
                }
            }

            return found;
        }
    }
}
