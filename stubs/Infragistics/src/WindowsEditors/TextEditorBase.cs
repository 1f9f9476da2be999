// Stand-in for Infragistics' value editors (Infragistics.Windows.Editors): a text box that keeps
// a typed Value next to its Text, has an edit mode (entered on keyboard focus, left on losing
// it or by EndEditMode) and reports entering and leaving it.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.Editors.Events;

namespace Infragistics.Windows.Editors
{
    /// <summary>
    /// Base of <see cref="XamTextEditor"/> and <see cref="XamNumericEditor"/>.
    /// </summary>
    public abstract class TextEditorBase : TextBox
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(TextEditorBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty ValueTypeProperty = DependencyProperty.Register(
            "ValueType", typeof(Type), typeof(TextEditorBase),
            new PropertyMetadata(typeof(string), (d, e) => d.CoerceValue(ValueProperty)));

        private bool syncing;

        /// <summary>
        /// The editor's value, always of <see cref="ValueType"/> (or null).
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The type Value is converted to.
        /// </summary>
        public Type ValueType
        {
            get { return (Type)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }

        // True between entering edit mode and leaving it.
        private bool IsInEditMode;

        public event EventHandler<EditModeStartedEventArgs> EditModeStarted;

        public event EventHandler<EditModeEndedEventArgs> EditModeEnded;

        /// <summary>
        /// Leaves edit mode. With acceptChanges the text is taken as the new value; text that
        /// does not convert is dropped when force is set (the text goes back to the value) and
        /// kept in edit mode otherwise. Without acceptChanges the text goes back to the value.
        /// </summary>
        public void EndEditMode(bool acceptChanges, bool force)
        {
            if (acceptChanges)
            {
                if (!TryCommitText() && !force)
                {
                    return;
                }
            }

            ShowValue();

            if (IsInEditMode)
            {
                IsInEditMode = false;
                EditModeEnded?.Invoke(this, new EditModeEndedEventArgs());
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (!IsInEditMode)
            {
                IsInEditMode = true;
                EditModeStarted?.Invoke(this, new EditModeStartedEventArgs());
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            EndEditMode(true, true);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!syncing)
            {
                TryCommitText();
            }
        }

        private bool TryCommitText()
        {
            object converted;
            if (!TryConvert(Text, ValueType, out converted))
            {
                return false;
            }

            syncing = true;
            try
            {
                Value = converted;
            }
            finally
            {
                syncing = false;
            }

            return true;
        }

        private void ShowValue()
        {
            syncing = true;
            try
            {
                Text = Value == null ? string.Empty : Convert.ToString(Value, CultureInfo.CurrentCulture);
            }
            finally
            {
                syncing = false;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditorBase)d;
            if (!editor.syncing)
            {
                editor.ShowValue();
            }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            object converted;
            return TryConvert(baseValue, ((TextEditorBase)d).ValueType, out converted) ? converted : baseValue;
        }

        private static bool TryConvert(object value, Type valueType, out object converted)
        {
            converted = null;
            if (value == null || valueType == null)
            {
                converted = value;
                return true;
            }

            if (valueType.IsInstanceOfType(value))
            {
                converted = value;
                return true;
            }

            string text = value as string;
            if (text != null && text.Trim().Length == 0)
            {
                // An empty text is no value.
                return true;
            }

            try
            {
                converted = Convert.ChangeType(value, valueType, CultureInfo.CurrentCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (InvalidCastException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }
    }
}
