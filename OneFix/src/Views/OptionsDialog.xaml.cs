/*
 * Lets the user pick a display language and set feedback reporting, writing each choice into the
 * settings of the shell view model passed to the constructor. InitLanguages builds a language list
 * from the .xaml files in a Languages folder beside the executable, binds it to the Languages list
 * and preselects an entry. Changing the selection stores its language code in the settings. The
 * report checkboxes store their state and call Save at once, while a language change is not
 * followed by a Save call here.
 */
using SolneVo.OneFix.Features;
using OneFix.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace OneFix.Views
{
    /// <summary>
    /// Pairs a language code with a display name; ToString returns the name, so list controls show
    /// the name.
    /// </summary>
    public class LanguageReference
    {
        public string languageCode;
        public string languageName;

        public LanguageReference(string languageCode, string languageName)
        {
            this.languageCode = languageCode;
            this.languageName = languageName;
        }

        public override string ToString()
        {
            return languageName;
        }
    }

    /// <summary>
    /// Interaction logic for OptionsDialog.xaml
    /// </summary>
    public partial class OptionsDialog : Window
    {
        private OneFixShellViewModel viewModel;
        public List<LanguageReference> LanguagesList { get; set; }

        public OptionsDialog(OneFixShellViewModel vm)
        {
            InitializeComponent();
            viewModel = vm;
        }

        public void InitLanguages()
        {
            DirectoryInfo languageFolder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "Languages\\");
            
            LanguagesList = new List<LanguageReference>();
            foreach (FileInfo _file in languageFolder.GetFiles("*.xaml").Where(item => (item.Name != "USE_OFFICIAL_TRANSLATION.xaml" && item.Name != "lpc_tr-TR.xaml" /* this is the dump file for current version */)))
                {
                // Code and name both come from the file name, so "lpc_de-DE.xaml" gives "de-DE"
                // for each.
                LanguagesList.Add(new LanguageReference(_file.Name.Replace("lpc_", "").Replace(".xaml", ""), _file.Name.Replace("lpc_", "").Replace(".xaml", "")));
            }

            // Sorts by display name using culture-sensitive string comparison.
            LanguagesList.Sort(delegate (LanguageReference a, LanguageReference b)
            {
                return a.languageName.CompareTo(b.languageName);
            });
            Languages.ItemsSource = LanguagesList;
			var selectedItem = LanguagesList.FirstOrDefault(item => item.languageCode == LPCFramework.Instance.LanguageHelper.CurrentEnLocale);
			if (selectedItem != null)
			{
				Languages.SelectedItem = selectedItem;
			}
			else
			{
				// Falls back to "en-US" when the current locale has no file; if that is missing
				// too, nothing is selected.
				Languages.SelectedItem = LanguagesList.FirstOrDefault(item => item.languageCode == "en-US");
			}
		}

        private void Languages_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            viewModel.Options.ApplicationSettings.language = System.Convert.ToString((Languages.SelectedItem as LanguageReference).languageCode);
        }

        private void ProblemReports_Click(object sender, RoutedEventArgs e)
        {
            // The chained assignment gives both flags the checkbox value, with an indeterminate
            // (null) state counting as false, so the most recently clicked box decides
            // sendFeedBack.
            viewModel.Options.ApplicationSettings.sendFeedBack = viewModel.Options.ApplicationSettings.senProblemFeedback = ProblemReports.IsChecked ?? false;
            viewModel.Options.Save();
        }

        private void UsageReports_Click(object sender, RoutedEventArgs e)
        {
            viewModel.Options.ApplicationSettings.sendFeedBack = viewModel.Options.ApplicationSettings.senUsageFeedback = UsageReports.IsChecked ?? false;
            viewModel.Options.Save();
        }

		private void Ok_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
