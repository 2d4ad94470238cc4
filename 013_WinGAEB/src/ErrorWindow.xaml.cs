using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Generic;
using System.Windows.Media;
using FenveLin.LoadStatistics;
using WinGAEB.Tools;
using System.Globalization;

namespace WinGAEB
{
  /// <summary>
  /// Interaction logic for ErrorWindow.xaml
  /// </summary>
  public partial class ErrorWindow : Window
  {
    /// <summary>
    /// Set only by the constructor and read in Window_Loaded; it must not be null there.
    /// </summary>
    private LoadStatistics _loadStatistics;
    private string _FileToLoad;

    public ErrorWindow(LoadStatistics loadStatistics, string filename)
    {
      InitializeComponent();
      _loadStatistics = loadStatistics;
      _FileToLoad = filename;
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // With no file name the "file loaded" line is left out and the list starts with the counts.
      if (_FileToLoad != null)
      {
        // The path is shortened by the shared tool helper with a limit of 60 so a long path fits
        // the list.
        Messages.Items.Add(string.Format(CultureInfo.CurrentCulture, "Die Datei \"{0}\" wurde geladen.", WinGAEBTools.GetShortPathString(_FileToLoad, 60)));
      }
      // The three count lines are added even when every count is zero; the detailed sections below
      // appear only when their Has check is true.
      Messages.Items.Add(string.Format(CultureInfo.CurrentCulture, "Schwere Fehler: {0}", _loadStatistics.FatalErrors.Count));
      Messages.Items.Add(string.Format(CultureInfo.CurrentCulture, "Fehler: {0}", _loadStatistics.Errors.Count));
      Messages.Items.Add(string.Format(CultureInfo.CurrentCulture, "Warnungen: {0}", _loadStatistics.Warnings.Count));
      Messages.Items.Add("");

      // fatal errors
      if (_loadStatistics.HasFatalErrors())
      {
        Messages.Items.Add("Schwere Fehler:");
        // Fatal errors carry metadata, so their text is read from Value; errors and warnings below
        // are plain strings.
        foreach (StringWithMetadata error in _loadStatistics.FatalErrors)
        {
          string value = error.Value;
          if (!string.IsNullOrEmpty(value))
          {
            // A URL entry is shown as a spacer item holding just a tab, followed by a centred link
            // whose label is the URL itself, because formatting with "{0}" returns the value
            // unchanged.
            if (value.StartsWith("https://"))
            {
              Messages.Items.Add(new ListBoxItem { Content = "\t" });
              // Add a link
              ListBoxItem errorItem = new ListBoxItem();
              errorItem.Content = new ErrorWindowLink(string.Format(CultureInfo.CurrentCulture, "{0}", value), value);
              errorItem.HorizontalContentAlignment = HorizontalAlignment.Center;
              Messages.Items.Add(errorItem);
            }
            else
            {
              // Add an error in orange
              ListBoxItem errorItem = new ListBoxItem();
              // Each [nl] becomes a line break plus a tab, so "a[nl]b" shows as tab a, then a new
              // line with tab b, which keeps continuation lines indented.
              errorItem.Content = string.Format(CultureInfo.CurrentCulture, "\t{0}", value.Replace("[nl]", "\r\n\t"));
              errorItem.Foreground = Brushes.Orange;
              Messages.Items.Add(errorItem);
            }
          }
        }
        Messages.Items.Add("");
      }


      // errors
      if (_loadStatistics.HasErrors())
      {
        Messages.Items.Add("Fehler:");
        foreach (string error in _loadStatistics.Errors)
        {
          if (!string.IsNullOrEmpty(error))
          {
            if (error.StartsWith("https://"))
            {
              Messages.Items.Add(new ListBoxItem { Content = "\t" });
              // Add a link
              ListBoxItem errorItem = new ListBoxItem();
              errorItem.Content = new ErrorWindowLink(string.Format(CultureInfo.CurrentCulture, "{0}", error), error);
              errorItem.HorizontalContentAlignment = HorizontalAlignment.Center;
              Messages.Items.Add(errorItem);
            }
            else
            {
              // Add an error in orange
              ListBoxItem errorItem = new ListBoxItem();
              errorItem.Content = string.Format(CultureInfo.CurrentCulture, "\t{0}", error.Replace("[nl]", "\r\n\t"));
              errorItem.Foreground = Brushes.Orange;
              Messages.Items.Add(errorItem);
            }
          }
        }
        Messages.Items.Add("");
      }

      // warnings
      if (_loadStatistics.HasWarnings())
      {
        Messages.Items.Add("Warnung:");
        foreach (string warning in _loadStatistics.Warnings)
        {
          if (warning.StartsWith("https://"))
          {
            Messages.Items.Add(new ListBoxItem { Content = "\t" });
            // Add a link
            ListBoxItem errorItem = new ListBoxItem();
            errorItem.Content = new ErrorWindowLink(string.Format(CultureInfo.CurrentCulture, "{0}", warning), warning);
            errorItem.HorizontalContentAlignment = HorizontalAlignment.Center;
            Messages.Items.Add(errorItem);
          }
          else
          {
            // Add a warning in orange
            ListBoxItem warningItem = new ListBoxItem();
            warningItem.Content = string.Format(CultureInfo.CurrentCulture, "\t{0}", warning.Replace("[nl]", "\r\n\t"));
            warningItem.Foreground = Brushes.Orange;
            Messages.Items.Add(warningItem);
          }
        }
        Messages.Items.Add("");
      }

      // normal info like the balancing
      string lastKey = "";
      // Entries are grouped by comparing each key only with the one before it: keys A, A, B give
      // heading A with two lines and heading B with one, while A, B, A repeats heading A. Because
      // lastKey starts empty, a first entry with an empty key gets no heading.
      foreach (KeyValuePair<string, string> pair in _loadStatistics.Info)
      {
        if (pair.Key != lastKey)
        {
          lastKey = pair.Key;
          Messages.Items.Add("");
          Messages.Items.Add(lastKey);

        }

        Messages.Items.Add(string.Format(CultureInfo.CurrentCulture, "\t{0}", pair.Value.Replace("[nl]", "\r\n\t")));
      }

    }

    private void CloseClick(object sender, RoutedEventArgs e)
    {
      this.Close();
    }

    /// <summary>
    /// Rebuilds plain text from the list items in display order, one item per line ending in \n;
    /// entries that held [nl] keep their embedded \r\n breaks.
    /// </summary>
    private void OnCopyContentToClipboard(object sender, RoutedEventArgs e)
    {
      string content = "";
      foreach (object obj in Messages.Items)
      {
        string text = obj as string;

        ListBoxItem listBoxItem = obj as ListBoxItem;
        if (listBoxItem != null)
        {
          // A link item's Content is an ErrorWindowLink, not a string, so text becomes null here
          // and is replaced by the link target below; a spacer item yields just its tab.
          text = listBoxItem.Content as string;
          Hyperlink itemLink = listBoxItem.Content as Hyperlink;
          if (itemLink != null && itemLink.NavigateUri != null)
          {
            text = itemLink.NavigateUri.ToString();
          }
        }
        else
        {
          Hyperlink link = obj as Hyperlink;
          if (link != null)
          {
            text = link.NavigateUri.ToString();
          }
        }
        content += string.Format(CultureInfo.CurrentCulture, "{0}\n", text);
      }

      Clipboard.SetText(content);
    }
  }
}
