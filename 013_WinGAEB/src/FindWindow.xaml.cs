/*
 * A search dialog that asks its owning main window for all matches of the trimmed text, then steps
 * through them. Return, the search button and F3 all move through the same list and wrap around at
 * the end. Each hit is shown through the owner by its Oz value, or its GaebId when Oz is empty.
 * Releasing any other key in the text box switches back to first-search mode. The last search
 * string and the case setting live in static fields, so a new dialog starts with the values of the
 * previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using FenveLin;

namespace WinGAEB
{
    /// <summary>
    /// Interaction logic for FindWindow.xaml
    /// </summary>
    public partial class FindWindow : Window
    {
        /// <summary>
        /// Stays null until the first search; PositionsFoundCurrentIndex indexes into it.
        /// </summary>
        private List<FenveLin.DataClass> PositionsFound = null;
        private int PositionsFoundCurrentIndex = 0;
        private bool bFirstSearch = true;
        /// <summary>
        /// Static so the values survive closing and are shared by every instance of the dialog.
        /// </summary>
        private static String LastSearchString = null;
        private static bool CaseSensitiveCheckBoxIsChecked = false;

        public FindWindow()
        {
            InitializeComponent();
            if(! String.IsNullOrWhiteSpace(LastSearchString))
            {
                SearchText.Text = LastSearchString;
            }
            SearchText.Focus();
            PreviewKeyDown += HandleKey;

            CaseSensitiveCheckBox.IsChecked = CaseSensitiveCheckBoxIsChecked;
            NotFoundLabel.Content = "";
        }

        private int InitPositionsFoundCurrentIndex()
        {
            PositionsFoundCurrentIndex=0;
            return PositionsFoundCurrentIndex;
        }

        /// <summary>
        /// Wraps around: with 3 hits, index 2 becomes 3 and is reset to 0. With no list yet, it
        /// just increments, and ShowCurrentHit then reports "not found".
        /// </summary>
        private int IncreasePositionsFoundCurrentIndex()
        {
            PositionsFoundCurrentIndex++;
            if(PositionsFound != null)
            {
                if(PositionsFoundCurrentIndex>=PositionsFound.Count)
                {
                    InitPositionsFoundCurrentIndex();
                }
            }
            return PositionsFoundCurrentIndex;
        }

        /// <summary>
        /// Attached to PreviewKeyDown, so it sees keys before the text box does. Return behaves
        /// exactly like the search button.
        /// </summary>
        public void HandleKey(object sender, KeyEventArgs e)
        {
            if (e != null)
            {
                if (e.Key == Key.Escape)
                {
                    Close();
                }
                else if (e.Key == Key.Return)
                {
                    SearchButton_Click(sender, e);
                }
                else if (e.Key == Key.F3)
                {
                    IncreasePositionsFoundCurrentIndex();
                    ShowCurrentHit();
                }
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e)
        {
            if(bFirstSearch)
            {
                // Owner must be a WinGAEBMainWindow before the first search runs.
                PositionsFound=(Owner as WinGAEBMainWindow).Find(SearchString, CaseSensitiveCheckBox.IsChecked ?? false);
                PositionsFoundCurrentIndex = 0;
                ShowCurrentHit();
                // Only a search with hits leaves first-search mode. After a miss, the next Return
                // searches again.
                if(PositionsFound != null && PositionsFound.Count > 0)
                {
                    bFirstSearch=false;
                    SearchButton.Content="Weitersuchen (F3)";
                }
            }
            else
            {
                IncreasePositionsFoundCurrentIndex();
                ShowCurrentHit();
            }
        }

        public String SearchString{get{return SearchText.Text.Trim();}}

        /// <summary>
        /// The range check guards the index. If both Oz and GaebId are empty, nothing is shown, but
        /// the "not found" label is still cleared.
        /// </summary>
        private void ShowCurrentHit()
        {
            if(PositionsFound != null && PositionsFound.Count > 0)
            {
                if(PositionsFound.Count > PositionsFoundCurrentIndex)
                {
                    DataClass dc = PositionsFound[PositionsFoundCurrentIndex];
                    string ozFound = dc.Oz;
                    if(string.IsNullOrEmpty(ozFound))
                    {
                        ozFound=dc.GaebId;
                    }
                    if(!string.IsNullOrEmpty(ozFound))
                    {
                        (Owner as WinGAEBMainWindow).ShowHit(ozFound);
                    }
                }
                NotFoundLabel.Content="";
            }
            else
            {
                NotFoundLabel.Content="\""+SearchString+"\" konnte nicht gefunden werden";
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            LastSearchString=SearchString;
            CaseSensitiveCheckBoxIsChecked=CaseSensitiveCheckBox.IsChecked ?? false;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Window_Closing stores the string as well, because Close raises Closing.
            LastSearchString=SearchString;
            Close();
        }

        /// <summary>
        /// Any key release other than Return resets the mode, even one that does not change the
        /// text, so the next search rebuilds the hit list.
        /// </summary>
        private void SearchText_KeyUp(object sender, KeyEventArgs e)
        {
            if(! bFirstSearch && e.Key != Key.Return)
            {
                bFirstSearch=true;
                SearchButton.Content="Finden";
            }
        }
    }
}
