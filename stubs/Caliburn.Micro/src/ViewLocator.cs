// Stand-in for the WPF platform part of Caliburn.Micro: ViewLocator, which finds the view of a
// view model by name: the view of Namespace.XxxViewModel is Namespace.XxxView.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>
    /// Locates views for view models.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// Returns the model's view: the one it already holds when that is free to be shown
        /// again (not a window, not inside another element), else a new instance of the view
        /// type named after the model.
        /// When there is no such type, a text telling so stands in for the view.
        /// </summary>
        public static UIElement LocateForModel(object model)
        {
            var viewAware = model as IViewAware;
            if (viewAware != null)
            {
                var existing = viewAware.GetView() as FrameworkElement;
                if (existing != null && !(existing is Window) && existing.Parent == null && VisualTreeHelper.GetParent(existing) == null)
                {
                    return existing;
                }
            }

            Type modelType = model.GetType();
            Type viewType = LocateTypeForModelType(modelType);
            if (viewType == null)
            {
                return new TextBlock { Text = "Cannot find view for " + modelType + "." };
            }

            return (UIElement)Activator.CreateInstance(viewType);
        }

        private static Type LocateTypeForModelType(Type modelType)
        {
            string modelName = modelType.FullName;
            if (modelName == null || !modelName.EndsWith("ViewModel", StringComparison.Ordinal))
            {
                return null;
            }

            string viewName = modelName.Substring(0, modelName.Length - "Model".Length);
            return new[] { modelType.Assembly }
                .Concat(AppDomain.CurrentDomain.GetAssemblies())
                .Select(assembly => assembly.GetType(viewName, false))
                .FirstOrDefault(type => type != null && typeof(UIElement).IsAssignableFrom(type));
        }
    }
}
