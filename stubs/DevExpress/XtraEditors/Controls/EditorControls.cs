// Stand-in for DevExpress.XtraEditors.Controls (third-party DevExpress WinForms suite): editor buttons,
// their kinds and click arguments, and editor border styles, as used by the documenter's tree view
// (Views/TreeView.cs) through Devart.Shell.Controls.FilterControl and the TreeList replacement.
using System;
using System.Drawing;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>Border drawn around an editor or a tree list.</summary>
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple,
        Style3D
    }

    /// <summary>What an editor button shows: Glyph shows the button's own Image.</summary>
    public enum ButtonPredefines
    {
        Glyph,
        Clear,
        Search,
        Ellipsis
    }

    /// <summary>
    /// A button shown beside an editor's text. Changes to its properties are reported through
    /// <see cref="Changed"/> so that the control showing it can follow them (for example Enabled).
    /// </summary>
    public class EditorButton
    {
        private ButtonPredefines kind = ButtonPredefines.Glyph;
        private Image image;
        private string toolTip = string.Empty;
        private bool enabled = true;

        public EditorButton()
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            this.kind = kind;
        }

        public ButtonPredefines Kind
        {
            get { return kind; }
            set { kind = value; OnChanged(); }
        }

        public Image Image
        {
            get { return image; }
            set { image = value; OnChanged(); }
        }

        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value ?? string.Empty; OnChanged(); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled == value)
                    return;
                enabled = value;
                OnChanged();
            }
        }

        /// <summary>Raised after any property of the button changes.</summary>
        public event EventHandler Changed;

        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; private set; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}
