/*
 * STAND-IN for the ICSharpCode.AvalonEdit text editor (not served by NuGet here).
 * Compile-only: a plain WPF TextBox underneath, with just the members that
 * Ustawienia/SzablonMailaView uses. WPF does not run on Linux; this exists so that the program builds.
 */
using System;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            Document = new TextDocument(this);
        }

        public TextDocument Document { get; }

        /// <summary>Nazwa podświetlania składni (w zaślepce bez znaczenia).</summary>
        public string SyntaxHighlighting { get; set; }

        public bool ShowLineNumbers { get; set; }

        public bool WordWrap
        {
            get { return TextWrapping == System.Windows.TextWrapping.Wrap; }
            set { TextWrapping = value ? System.Windows.TextWrapping.Wrap : System.Windows.TextWrapping.NoWrap; }
        }

        public int CaretOffset
        {
            get { return CaretIndex; }
            set { CaretIndex = value; }
        }
    }

    public class TextDocument
    {
        private readonly TextEditor _editor;

        internal TextDocument(TextEditor editor)
        {
            _editor = editor;
            UndoStack = new UndoStack(editor);
        }

        public UndoStack UndoStack { get; }

        public void Insert(int offset, string text)
        {
            _editor.Text = _editor.Text.Insert(offset, text);
            _editor.CaretIndex = offset + text.Length;
        }
    }

    public class UndoStack
    {
        private readonly TextEditor _editor;

        internal UndoStack(TextEditor editor) { _editor = editor; }

        public void ClearAll()
        {
            _editor.UndoLimit = 0;
            _editor.UndoLimit = -1;
        }
    }
}
