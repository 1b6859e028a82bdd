using System;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using Elysium.ApplicationBase;

namespace Elysium.ApplicationBase.Controls
{
    /// <summary>
    /// SearchableComboBox
    /// </summary>
    public class SearchableComboBox : System.Windows.Controls.ComboBox
    {
        #region static constructor.


        /// <summary>
        /// static constructor
        /// </summary>
        static SearchableComboBox()
        {
            // Override the default style of the SearchableComboBox.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchableComboBox),
                new FrameworkPropertyMetadata(typeof(SearchableComboBox)));
        }

        #endregion

        #region constructor.


        /// <summary>
        /// constructor
        /// </summary>
        public SearchableComboBox()
        {
            this.Loaded += (sender, e) =>
            {
                // Loaded fires again after the control is reparented; the parts and their
                // handlers from the first Loaded stay, so they are attached only once.
                if (this._comboBox != null)
                {
                    return;
                }

                // Template parts exist only after the template is applied, which is why the
                // lookups run on Loaded and not in the constructor. If the template lacks this
                // part, _comboBox is null and the next line throws.
                this._comboBox
                    = this.Template.FindName("PART_SearchableComboBox", this) as
                    System.Windows.Controls.ComboBox;

                // The editable text box belongs to the inner combo box's template, so it is looked
                // up there and not in this control's template.
                this._textBox
                    = this._comboBox.Template.FindName("PART_EditableTextBox", this._comboBox) as
                    TextBox;

                // Add events for the inner ComboBox.
                if (this._textBox != null)
                {
                    this._textBox.GotFocus += new RoutedEventHandler(TextBox_GotFocus);
                    this._textBox.LostFocus += new RoutedEventHandler(TextBox_LostFocus);
                    this._textBox.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);

                    // IME enable.
                    // Add events for the IME support.
                    // Use Text preview events not to receive the bubbling events by ListBox.
                    TextCompositionManager.AddPreviewTextInputStartHandler(this._textBox, new TextCompositionEventHandler(this.OnPreviewTextInputStart));
                    // Composition start and update events mark the text as still being composed,
                    // so filtering waits until the final text arrives.
                    TextCompositionManager.AddPreviewTextInputUpdateHandler(this._textBox, new TextCompositionEventHandler(this.OnPreviewTextInputUpdate));
                    TextCompositionManager.AddPreviewTextInputHandler(this._textBox, new TextCompositionEventHandler(this.OnPreviewTextInput));
                }

                this.PreviewKeyDown += new KeyEventHandler(SearchableComboBox_PreviewKeyDown);
                this.PreviewKeyUp += new KeyEventHandler(SearchableComboBox_PreviewKeyUp);

                this._comboBox.PreviewKeyUp += new KeyEventHandler(ComboBox_PreviewKeyUp);
                this._comboBox.DropDownClosed += new EventHandler(ComboBox_DropDownClosed);

            };
        }

        #endregion

        #region private event methods.

        /// <summary>
        /// TextBox got focus event. 
        /// Usually, the TextBox always has focus, but, in some cases, and the focus is
        /// removed, it sets the EditableTextBox have focus.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TextBox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Focus marks the user as editing; only while this flag is set does typing filter the
            // list instead of cancelling the filter.
            this._isEditingByUser = true;

            // Display the dropdown list.
            if (!this._isDropDownClosing)
            {
                this._comboBox.IsDropDownOpen = true;
            }

        }


        /// <summary>
        /// TextBox lost focus event.
        /// Filtering cancel.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void TextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // On focus loss the inner combo box's selection is copied to the outer SelectedItem. A
            // blank item, or no item, becomes null.
            this._isEditingByUser = false;

            // We always use the hidden combobox.sleceteditem as the selectedItem
            // because some SelectedItem in the ItemCollection cause a break in the data binding.
            // So, We always use the internal selectedItem.

            object selectedItem = null;
            if (!this.IsEmptyItem(this._comboBox.SelectedItem))
            {
                selectedItem = this._comboBox.SelectedItem;
            }

            // Assigning only on change avoids raising selection-changed notifications and binding
            // updates when nothing differs.
            if (this.SelectedItem != selectedItem)
            {
                this.SelectedItem = selectedItem;
            }
        }


        /// <summary>
        /// When the text in the EditableTextBox of the SearchableComboBox is changed, 
        /// rebuild the item list by filtering it.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // While IME composition is in progress the text is still provisional, so filtering is
            // skipped until the composition is committed.
            if (this._isImeEditing)
            {
                return;
            }

            // These flags break cycles: the filter and restore code below change the text
            // themselves, and that raises this event again.
            if (this._isTextChanging || this._isDropDownClosing)
            {
                return;
            }

            if (this._isSelectingByUser)
            {
                // Ignore the event.
                // The Down and Up key events to select by user.
                return;
            }

            // Check if text changing.
            if (!this.IsEmptyItem(this._comboBox.SelectedItem) &&
                this._textBox.Text == this.ToString(this._comboBox.SelectedItem))
            {
                // Text equal to the current selection's display text comes from selecting an item,
                // not from typing, so it is left alone.
                return;
            }


            this._isTextChanging = true;

            try
            {
                // Text changed by code rather than by typing only clears the filter.
                if (!this._isEditingByUser)
                {
                    this.CancelFilter();
                    return;
                }

                // Clearing the selection makes the combo box rewrite the text, so the typed text
                // is captured and put back when the using block ends.
                if (this._comboBox.SelectedItem != null && e.Changes.Count > 0)
                {
                    // Unselect item.
                    using (var autoRestoreText = new AutoRestoreText(this._textBox))
                    {
                        this._comboBox.SelectedItem = null;
                    }
                }

                this.UpdateFilter();

                if (!this._comboBox.IsDropDownOpen)
                {
                    // Open drop down menu
                    using (var autoRestoreTextCursor = new AutoRestoreTextCursor(this._textBox))
                    {
                        // Opening the dropdown moves the caret or selects all the text; the caret
                        // is restored so typing carries on where it was.
                        this._comboBox.IsDropDownOpen = true;
                    }
                }
            }
            finally
            {
                this._isTextChanging = false;
            }


        }


        /// <summary>
        /// When the textbox of the IME has changed, the start-up process.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">KeyEventArgs</param>
        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            this._isImeEditing = true;
        }


        /// <summary>
        /// Compatible editing by IME.
        /// When the textbox of the IME has changed, it will be processed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">KeyEventArgs</param>
        private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // IME continue. Example. "Se,Sel,Sele,Selec,Select" of "English[lower-case]".
            if (e.TextComposition.CompositionText.Length == 0)
            {
                // An empty composition string means the composition was cancelled, so normal text
                // handling resumes.
                this._isImeEditing = false;
            }
        }


        /// <summary>
        /// when the textbox of the IME has changed, it will be processed.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">KeyEventArgs</param>
        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            this._isImeEditing = false;
        }


        /// <summary>
        /// it sets that a user select item by preview key down.
        /// </summary>
        /// <param name="sender">control</param>
        /// <param name="e">KeyEventArgs</param>
        private void SearchableComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                // Arrow keys change the selection and the text; this flag stops TextChanged from
                // treating that as typing until the key is released.
                this._isSelectingByUser = true;
            }
        }


        /// <summary>
        /// it resets that a user select item by preview key up
        /// </summary>
        /// <param name="sender">control</param>
        /// <param name="e">KeyEventArgs</param>
        private void SearchableComboBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                this._isSelectingByUser = false;
            }
        }


        /// <summary>
        ///  it checks that only one matched item.<br />
        ///  When the key Down or Up is pressed, it selects the first one.
        /// </summary>
        /// <param name="sender">control</param>
        /// <param name="e">KeyEventArgs</param>
        private void ComboBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                if (!this._comboBox.IsDropDownOpen)
                {
                    return;
                }

                // When the filter leaves exactly one selected item, its text is committed and
                // focus moves to the combo box.
                if (this._comboBox.Items.Count == 1 && this._comboBox.SelectedItem != null)
                {
                    // If the selected item changed, it seems the focus changes.
                    this._textBox.Text = this.ToString(this._comboBox.SelectedItem);
                    this._comboBox.Focus();
                }
            }
        }


        /// <summary>
        /// ComboBox dropdown list closed event. 
        /// When the dropdown list is closed, it is canceled to be in the filtered state. 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event arguments</param>
        private void ComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // Set for the whole close sequence so the text and focus changes made here do not
            // refilter or reopen the dropdown.
            this._isDropDownClosing = true;
            try
            {
                // Fix the selected item if it possible.
                this.FixSelectedItem();


                this.CancelFilter();

                // Focusing raises GotFocus; the closing flag keeps that handler from reopening the
                // list.
                this._comboBox.Focus();
            }
            finally
            {
                this._isDropDownClosing = false;
            }
        }

        #endregion

        #region private methods.


        /// <summary>
        /// Update filter by textBox text.
        /// </summary>
        /// <remarks>
        /// textBoxを用いて、filterを更新する。
        /// </remarks>
        private void UpdateFilter()
        {
            using (var autoRestoreText = new AutoRestoreText(this._textBox))
            {
                var selectingName = this._textBox.Text;

                if (string.IsNullOrEmpty(this._textBox.Text))
                {
                    // Filter is a plain Predicate property, so += here behaves as a replace. Empty
                    // text shows every item.
                    this._comboBox.Items.Filter += (obj) =>
                    {
                        return true;
                    };
                }
                else
                {
                    this._comboBox.Items.Filter += (obj) =>
                    {
                        return IsPartialMatchText(obj);
                    };
                }

                // Selecting an item rewrites the text; the using block puts the typed text back
                // afterwards.
                this.UpdateSelectedItemBy(selectingName);
            }
        }


        /// <summary>
        /// Cancel filtering by the item collection.
        /// </summary>
        /// <remarks>
        /// filterをキャンセルする。
        /// </remarks>
        private void CancelFilter()
        {
            using (var autoRestoreText = new AutoRestoreText(this._textBox))
            {
                var selectingName = this._textBox.Text;

                this._comboBox.Items.Filter += (obj) =>
                {
                    return true;
                };

                this.UpdateSelectedItemBy(selectingName);
            }
        }


        /// <summary>
        /// Check if the item text partially matches the textbox text.
        /// </summary>
        /// <param name="item">source ComboBoxItem or Source CollectionItem</param>
        /// <returns>true: matched or empty item, false: not matched</returns>
        private bool IsPartialMatchText(object item)
        {
            if (item == null)
            {
                return false;
            }

            string text = this.ToString(item);
            if (string.IsNullOrEmpty(text))
            {
                // Items with no display text always stay visible, so the blank choice is never
                // filtered out.
                return true;
            }

            // Case-insensitive substring match. For example, "lec" matches "Select".
            if (text.IndexOf(this._textBox.Text, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// Update the selected item and the text for the selected item downing filter.
        /// </summary>
        /// <param name="selectedName">selected name</param>
        private void UpdateSelectedItemBy(string selectedName)
        {
            var item = this.FindItemBy(selectedName);

            if (item != null)
            {
                this._comboBox.SelectedItem = item;
                return;
            }

            // When the item not exists on the filtered collection, select first 0. (Select very close item).
            if (this._comboBox.Items.Count > 0)
            {
                // With no exact match, the first item left after filtering is selected.
                this._comboBox.SelectedIndex = 0;
                return;
            }

            // If there are no items, cancel the selected item.
            this._comboBox.SelectedIndex = -1;
        }


        /// <summary>
        /// Fix the selected item by a user input.
        /// </summary>
        /// <remarks>
        /// 人が入力した文字列を用いて、正式なitemとして確定する。
        /// </remarks>
        private void FixSelectedItem()
        {
            // Only a full-text match (see FindItemBy) commits an item; partial text is cleared
            // when nothing is selected.
            var selectedItem = this.FindItemBy(this._textBox.Text);

            if (selectedItem == null && this._comboBox.SelectedItem == null
                && !string.IsNullOrEmpty(this._textBox.Text))
            {
                this._textBox.Text = "";
            }

            if (selectedItem == null && this.SelectedItem == null)
            {
                // This assignment is overwritten by the lines below, which set SelectedItem to
                // null whenever nothing matched.
                this.SelectedItem = this.FindEmptyItem();
            }

            this._comboBox.SelectedItem = selectedItem;
            this.SelectedItem = selectedItem;
        }


        /// <summary>
        /// Find an item in the ComboBox from the text value.
        /// </summary>
        /// <param name="text">text value</param>
        /// <returns>
        /// "item is matched" or "null:item is not found,"
        /// </returns>
        private object FindItemBy(string text)
        {
            // An empty item posibility is not found here.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            // Prioritized first matching items.
            var foundItem = default(object);

            // Match from inside the ComboBoxItem.
            foreach (var item in this._comboBox.Items)
            {

                // An exact-case match wins at once. Otherwise the last case-insensitive match is
                // kept, so of "ab" and "AB", typing "Ab" gives "AB".
                var itemText = this.ToString(item);

                if (string.IsNullOrEmpty(itemText))
                {
                    continue;
                }

                if (itemText == text)
                {
                    foundItem = item;
                    break;
                }
                else if (itemText.Equals(text, StringComparison.OrdinalIgnoreCase))
                {
                    // Ignore case sensitive.
                    foundItem = item;
                }
            }

            return foundItem;
        }

        /// <summary>
        /// Find empty string item in the ComboBox.
        /// </summary>
        /// <returns>
        /// no nullable ComboBoxItem:exist, or
        /// null:not exist
        /// </returns>
        private object FindEmptyItem()
        {
            // Match from inside the ComboBoxItem
            foreach (var item in this._comboBox.Items)
            {
                if (string.IsNullOrEmpty(this.ToString(item)))
                {
                    return item;
                }
            }

            return null;
        }


        /// <summary>
        /// Check if the item is empty item.
        /// </summary>
        /// <param name="item">target</param>
        /// <returns>
        /// true:empty_item, or
        /// false:non_empty_item
        /// </returns>
        private bool IsEmptyItem(object item)
        {
            if (item == null)
            {
                return true;
            }

            return string.IsNullOrEmpty(this.ToString(item));
        }


        #endregion

        #region protected methods.


        /// <summary>
        /// Get the display text of an item.
        /// </summary>
        /// <param name="selectedItem">item</param>
        /// <returns>
        /// content text of the ComboBoxItem, or
        /// empty string
        /// </returns>
        protected virtual string ToString(object selectedItem)
        {
            var comboBoxItem = selectedItem as ComboBoxItem;
            if (comboBoxItem != null)
            {
                // Content that is not a string shows as its ToString text. Derived controls
                // override this for items that are not a ComboBoxItem; non-ComboBoxItem items
                // otherwise count as empty.
                return comboBoxItem.Content?.ToString();
            }

            return "";
        }


        #endregion


        #region private property.

        /// <summary>
        /// search-combobox internal combobox
        /// </summary>
        /// <remarks>
        /// 検索combobox.
        /// </remarks>
        private System.Windows.Controls.ComboBox _comboBox;


        /// <summary>
        /// editable text box
        /// </summary>
        private TextBox _textBox;


        /// <summary>
        /// user editing flag
        /// ユーザが編集中か（明示的に入力したか）
        /// </summary>
        /// <remarks>
        /// 「明示的に入力したとき」には、文字入力や、ぺーすと、でりー、BSなどの操作です。
        /// 上下キー操作は含みません。
        /// TextBoxが再描画されたときやDropDown時は介在しません。
        /// 
        /// 権利範囲を限定する為の補足説明なので、変更する事がある。
        /// </remarks>
        private bool _isEditingByUser;
       
        /// <summary>
        /// use selecting flag by a user
        /// 選択はすでにされているが、まだ確定が終わっていない状態
        /// </summary>
        /// <remarks>
        /// 「選択はすでにされているが、まだ確定が終わっていない状態」
        /// とは、上下キーを押した場合です。
        /// Downキー とUpキーをタップしか押した記録がない状態です。
        /// </remarks>
        private bool _isSelectingByUser;
        
        /// <summary>
        /// flag value of using IME
        /// </summary>
        /// <remarks>
        /// 入力形式が、IMEが有効かのフラグです。
        /// Editorモードが「直接入力」なら
        /// 入力形式はIMEの状態を（外してIMEをキャンセル状態に）安定動作します。
        /// Editorモードが「漢字変換」なら入力形式はIMEを安定動作できます。
        /// この挙動に対処できるようにして、「Se,Sel,Sele,Selec,Selecto,Select」
        /// の順で、重複した描画０や、前方一致などの挙動が起こらない、また、リストが正しく
        /// 推移するように制御できます。
        /// </remarks>
        private bool _isImeEditing;


        /// <summary>
        /// flag under processing
        /// 処理中かのフラグ
        /// </summary>
        /// <remarks>
        /// フリーズ対策のため、循環発生を阻止するフラグです。
        /// </remarks>
        private bool _isTextChanging;


        /// <summary>
        /// flag under closing DropDown
        /// ドロップダウンが閉じている最中のフラグ
        /// </summary>
        /// <remarks>
        /// フリーズ対策のため、循環発生を阻止するフラグです。
        /// </remarks>
        private bool _isDropDownClosing;


        #endregion
    }
}
