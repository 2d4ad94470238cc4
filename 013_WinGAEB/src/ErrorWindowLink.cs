using System;
using System.Windows.Documents;
using System.Diagnostics;

namespace WinGAEB
{
  public class ErrorWindowLink : Hyperlink
  {
    /// <summary>
    /// uri must be an absolute URI, or the Uri constructor throws.
    /// </summary>
    public ErrorWindowLink(string label, string uri) : base()
    {
      // Jump to http link when clicked
      Click += (o, e) => Process.Start(NavigateUri.ToString());
      // Set the target to get "href" behaviour
      NavigateUri = new Uri(uri);
      // The hyperlink only gets the "NavigateUri" set, so
      // add the label as its visible text.
      this.Inlines.Add(label);
    }
  }
}
