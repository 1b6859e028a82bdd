/*
 * Snapshots a TextBox's text and caret selection when constructed and writes them back on Dispose,
 * so code inside a using block can change the box and leave it as it was. AutoRestoreText owns an
 * AutoRestoreTextCursor made in its constructor. On dispose it restores Text first and then
 * disposes the cursor object, which reapplies SelectionStart and SelectionLength. The selection
 * comes last because assigning Text can move the caret.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Elysium.ApplicationBase
{
    /// <summary>
    /// Auto restore text
    /// </summary>
    public class AutoRestoreText : IDisposable
    {
        #region property.


        /// <summary>
        /// textbox
        /// </summary>
        private TextBox TextBox { get; set; }

        /// <summary>
        /// text
        /// </summary>
        private string Text { get; set; }

        /// <summary>
        /// text cursor
        /// </summary>
        private AutoRestoreTextCursor _autoRestoreTextCursor;

        #endregion

        #region constructor.


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="textBox">textbox</param>
        public AutoRestoreText(TextBox textBox)
        {
            this.TextBox = textBox;
            // The text is captured now, so anything written to the box before Dispose is
            // discarded.
            this.Text = textBox.Text;
            // Taken at the same moment as the text, so caret and text are restored as a matching
            // pair.
            this._autoRestoreTextCursor = new AutoRestoreTextCursor(textBox);
        }

        #endregion

        #region public methods.



        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // Restoring only happens through the public Dispose; a call with false changes
            // nothing.
            if (disposing)
            {
                if (this.TextBox != null)
                {
                    // Text is put back before the cursor object is disposed, so the restored
                    // selection is applied to the restored text.
                    this.TextBox.Text = this.Text;

                    this._autoRestoreTextCursor.Dispose();
                    this._autoRestoreTextCursor = null;
                }
            }
        }


        #endregion
    }


    /// <summary>
    /// Auto restore text cursor
    /// </summary>
    public class AutoRestoreTextCursor : IDisposable
    {
        #region property.


        /// <summary>
        /// textbox
        /// </summary>
        private TextBox TextBox { get; set; }

        /// <summary>
        /// text cursor position
        /// </summary>
        private int SelectionStart { get; set; }

        /// <summary>
        /// text cursor selection length
        /// </summary>
        private int SelectionLength { get; set; }


        #endregion

        #region constructor.


        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="textBox">textbox</param>
        public AutoRestoreTextCursor(TextBox textBox)
        {
            this.TextBox = textBox;
            // Example: caret after "ab" in "abc" gives start 2, length 0, and Dispose puts the
            // caret back there.
            this.SelectionStart = textBox.SelectionStart;
            this.SelectionLength = textBox.SelectionLength;
        }

        #endregion

        #region public methods.


        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.TextBox != null)
                {
                    // Start is set before length because the length counts from the current start.
                    this.TextBox.SelectionStart = this.SelectionStart;
                    this.TextBox.SelectionLength = this.SelectionLength;
                }
            }
        }


        #endregion
    }
}
