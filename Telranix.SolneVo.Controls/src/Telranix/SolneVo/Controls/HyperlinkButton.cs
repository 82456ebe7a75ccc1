/*
 * Adds a NavigateUri to a WPF button and opens it after the normal click handling. A rooted path
 * is shown selected in Windows Explorer, and any other string is handed to the shell to open. With
 * no NavigateUri, a click behaves like a plain button.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// https://docs.microsoft.com/fr-fr/windows/apps/design/controls/hyperlinks
    ///</summary>
    public class HyperlinkButton : Button
    {
        public static readonly DependencyProperty NavigateUriProperty;

        static HyperlinkButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HyperlinkButton), new FrameworkPropertyMetadata(typeof(HyperlinkButton)));
    
            NavigateUriProperty = DependencyProperty.Register(nameof(NavigateUri), typeof(Uri), typeof(HyperlinkButton), new PropertyMetadata(null));
        }

        public Uri NavigateUri
        {
            get { return (Uri)GetValue(NavigateUriProperty); }
            set { SetValue(NavigateUriProperty, value); }
        }

        protected override void OnClick()
        {
            // Runs first, so Click handlers and commands fire before any process starts.
            base.OnClick();

            if(NavigateUri != null)
            {
                // OriginalString keeps the text exactly as it was given to the Uri.
                var path = NavigateUri.OriginalString;

                var processStartInfo = new ProcessStartInfo();

                // Is it a file or an url
                if (Path.IsPathRooted(path))
                {
                    // Example: C:\Docs\a.txt becomes /select, "C:\Docs\a.txt". Quotes inside the
                    // path are removed so it stays a single quoted argument.
                    var arg = "/select, \"" + path.Replace("\"", string.Empty) + "\"";
                    processStartInfo.FileName = "explorer";
                    processStartInfo.Arguments = arg;
                }
                else
                {
                    processStartInfo.FileName = path;
                    // UseShellExecute lets the shell resolve a URL or document to its handler;
                    // without it the string would be started as an executable.
                    processStartInfo.UseShellExecute = true;
                }

                Process.Start(processStartInfo);
            }
        }
    }
}
