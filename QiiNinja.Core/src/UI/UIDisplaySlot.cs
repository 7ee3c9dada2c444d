/*
 * Draws one launcher slot as a WinForms control. The header shows the selected item's icon and
 * name, with matched letters bold, underlined and red, above a ListBox of the current matches.
 * UIManager refills it through UpdateDisplaySlot after each search and moves the selection with
 * the Select methods. m_SelectedItemIndex indexes m_DisplayItems, and ShowSelection mirrors it
 * into the ListBox and repaints. When the search key is empty, the slot shows InitialDisplayItems,
 * which EraseSearchKey restores.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QiiNinja.Core.Ranking;
using QiiNinja.Core.Store;
using QiiNinja.Core.Utils;

namespace QiiNinja.Core.UI
{
    /// <summary>
    /// One column of the launcher: the selected item's icon and name, with the matched letters
    /// marked, over the list of matches.
    /// </summary>
    internal class UIDisplaySlot : UserControl, IUIDisplaySlot
    {
        private ListBox m_DetailsList = new ListBox();
        private Font m_HitFont;
        private Icon m_Icon;
        private string m_SearchKey = "";
        private SortedDisplayItemList m_DisplayItems = new SortedDisplayItemList();
        /// <summary>
        /// InitialDisplayItems is handed out by reference; UIManager.ShowActions clears and refills
        /// it with the actions for the second slot.
        /// </summary>
        private SortedDisplayItemList m_InitialDisplayItems = new SortedDisplayItemList();
        /// <summary>
        /// -1 means nothing is selected, and SelectedDisplayItem then returns null.
        /// </summary>
        private int m_SelectedItemIndex = -1;
        private bool m_SelectedSlot;

        public UIDisplaySlot()
        {
            Size = new Size(240, 200);
            Font = new Font(FontFamily.GenericSansSerif, 14);
            m_HitFont = new Font(Font, FontStyle.Bold | FontStyle.Underline);
            m_DetailsList.Font = new Font(FontFamily.GenericSansSerif, 10);
            // The list sits under a 44-pixel header, where OnPaint draws the icon from y 6 to 38
            // and the text at y 10.
            m_DetailsList.SetBounds(0, 44, 240, 156);
            m_DetailsList.TabStop = false;
            // The ListBox shows each item's Name property.
            m_DetailsList.DisplayMember = "Name";
            Controls.Add(m_DetailsList);
            // With the initial list still empty, this leaves the ListBox hidden and the selection
            // at -1.
            EraseSearchKey();
        }

        public MutableIndexSet HitMask
        {
            // The mask comes from the selected item's last ranking, and its positions index into
            // that item's Name.
            get { return SelectedDisplayItem == null ? null : SelectedDisplayItem.HitMask; }
        }

        public string SearchKey
        {
            get { return m_SearchKey; }
            set
            {
                m_SearchKey = value;
                // Only repaints; no new search runs. UIManager calls Search after BackKeyPressed.
                Invalidate();
            }
        }

        public SortedDisplayItemList DisplayItems
        {
            get { return m_DisplayItems; }
        }

        public SortedDisplayItemList InitialDisplayItems
        {
            get { return m_InitialDisplayItems; }
        }

        public int SelectedItemIndex
        {
            get { return m_SelectedItemIndex; }
        }

        public bool SelectedSlot
        {
            get { return m_SelectedSlot; }
            set
            {
                m_SelectedSlot = value;
                BackColor = value ? Color.LightSteelBlue : SystemColors.Control;
            }
        }

        public ISearchable SelectedDisplayItem
        {
            // Valid while the index is below Items.Count, which both Select methods keep.
            get { return m_SelectedItemIndex < 0 ? null : m_DisplayItems.Items[m_SelectedItemIndex]; }
        }

        public bool IsTABPossible
        {
            get { return SelectedDisplayItem != null; }
        }

        public bool BackKeyPressed()
        {
            // Returning false on an empty key lets UIManager.ProcessKey step back to the first
            // slot. For example, "note" becomes "not" and returns true.
            if (m_SearchKey.Length == 0)
            {
                return false;
            }
            SearchKey = m_SearchKey.Substring(0, m_SearchKey.Length - 1);
            return true;
        }

        public void UpdateDisplaySlot(string SearchKey, int CurrentIndex, List<ISearchable> DisplayItems)
        {
            // The field is set directly; ShowSelection below does the repaint.
            m_SearchKey = SearchKey;
            m_DisplayItems = new SortedDisplayItemList();
            // The items come from a SortedDisplayItemList, already best first.
            m_DisplayItems.Items.AddRange(DisplayItems);
            // An empty result leaves no selection, so DisplayText falls back to the typed key.
            m_SelectedItemIndex = DisplayItems.Count > 0 ? CurrentIndex : -1;
            m_DetailsList.Items.Clear();
            m_DetailsList.Items.AddRange(m_DisplayItems.Items.ToArray());
            m_DetailsList.Visible = DisplayItems.Count > 0;
            ShowSelection();
        }

        public bool SelectNextItemFromDetails()
        {
            // With 3 items and index 2, 3 >= 3 stops the move. With an empty list and index -1, 0
            // >= 0 stops it too.
            if (m_SelectedItemIndex + 1 >= m_DisplayItems.Items.Count)
            {
                return false;
            }
            m_SelectedItemIndex++;
            ShowSelection();
            return true;
        }

        public bool SelectPreviousItemFromDetails()
        {
            // This stops at the first item, and also at -1 when there is no selection.
            if (m_SelectedItemIndex <= 0)
            {
                return false;
            }
            m_SelectedItemIndex--;
            ShowSelection();
            return true;
        }

        /// <summary>
        /// Takes the line chosen in the list of matches (by a click, say) as the selection.
        /// </summary>
        public bool SelectCurrentItemFromDetails()
        {
            // The ListBox reports -1 when no line is chosen, and then the current selection stays.
            // The result tells UIManager.Execute whether there is anything to run.
            if (m_DetailsList.SelectedIndex >= 0)
            {
                m_SelectedItemIndex = m_DetailsList.SelectedIndex;
            }
            return SelectedDisplayItem != null;
        }

        public bool IsInSearchMode
        {
            get { return m_SearchKey.Length > 0; }
        }

        public string DisplayText
        {
            // With no match, the typed key is shown. HitMask is null then, so no letters are
            // marked.
            get { return SelectedDisplayItem == null ? m_SearchKey : SelectedDisplayItem.Name; }
        }

        public void EraseSearchKey()
        {
            // The initial items are copied into a fresh display list, so the selection never
            // alters InitialDisplayItems.
            UpdateDisplaySlot("", 0, m_InitialDisplayItems.Items);
        }

        private void ShowSelection()
        {
            // The icon is loaded again on each change of selection.
            m_Icon = SelectedDisplayItem == null ? null : ShellUtils.LoadImage(SelectedDisplayItem.Icon);
            // Setting -1 clears the ListBox's selection.
            m_DetailsList.SelectedIndex = m_SelectedItemIndex;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (m_Icon != null)
            {
                e.Graphics.DrawIcon(m_Icon, new Rectangle(4, 6, 32, 32));
            }
            // GenericTypographic drops the padding GDI+ adds around each string, so per-letter
            // widths add up. MeasureTrailingSpaces gives a space its width; otherwise a space
            // measures 0 and the following letters would be drawn over it.
            StringFormat format = new StringFormat(StringFormat.GenericTypographic);
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            string text = DisplayText;
            MutableIndexSet hitMask = HitMask;
            float x = 40;
            // Each letter is drawn separately so that it can take its own font. x starts at 40,
            // right of the 32-pixel icon, and advances by each letter's measured width in the font
            // it used.
            for (int i = 0; i < text.Length; i++)
            {
                // A position marks the letter only when AbbreviationRankProvider recorded it for
                // this name. For example, typing "nt" in "Notepad" puts 0 and 2 in the mask, so N
                // and t are marked.
                bool hit = hitMask != null && hitMask.Contains(i);
                Font font = hit ? m_HitFont : Font;
                string letter = text[i].ToString();
                e.Graphics.DrawString(letter, font, hit ? Brushes.OrangeRed : Brushes.Black, x, 10, format);
                x += e.Graphics.MeasureString(letter, font, PointF.Empty, format).Width;
            }
        }
    }
}
