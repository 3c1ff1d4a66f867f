/*
 * A WPF control that shows a flag icon for the active UI language and, on left click, opens a
 * context menu listing the supplied languages. Assigning Languages rebuilds that menu and picks
 * the starting icon from the current thread's UI culture. Choosing a menu item updates the icon
 * and tooltip, switches the thread's UI culture, copies it to the main window and raises
 * OnLanguageChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Fusion_Path_Estimator.UIComponents.WPF
{
    /// <summary>
    /// Bundles a display name, a flag image and a culture; for example a NativeName of "italiano
    /// (Italia)" becomes the Name "Italiano (Italia)".
    /// </summary>
    public struct LanguageDefinition {
        public string Name;
        public string LanguageName;
        public BitmapImage Image;
        public CultureInfo LanguageCultureDef;

        public LanguageDefinition(string ImagePath, string LanguageDef){
            LanguageName = LanguageDef;

            // ImagePath is resolved against the application's resources through a pack URI.
            Uri imageUri = new Uri("pack://application:,,,/" + ImagePath);
            Image = new BitmapImage();
            Image.BeginInit();
            Image.UriSource = imageUri;
            Image.EndInit();

            // An unknown culture name makes GetCultureInfo throw CultureNotFoundException, so the
            // constructor fails.
            LanguageCultureDef = CultureInfo.GetCultureInfo(LanguageDef);
            TextInfo ti = LanguageCultureDef.TextInfo;

            // This title-cased Name is also the menu header used to find the culture on click, so
            // it should be unique within a list.
            Name = ti.ToTitleCase(LanguageCultureDef.NativeName);
        }
    }

    /// <summary>
    /// Logica di interazione per TELLERA_UI_LanguageSelector.xaml
    /// </summary>
    public partial class TELLERA_UI_LanguageSelector : UserControl
    {        
        private List<LanguageDefinition> _Languages = new List<LanguageDefinition>();
        public List<LanguageDefinition> Languages
        {
            get { return _Languages; }
            // Each assignment clears the menu and adds one item per language, with no merging of
            // earlier items.
            set
            {
                _Languages = value;
                LanguageMenu.Items.Clear();
                foreach (LanguageDefinition Ldef in value)
                {
                    var menu = new MenuItem
                    {
                        Height = 30,
                        Header = Ldef.Name,
                        FontSize = 16,
                        Icon = new Image { Source = Ldef.Image },
                    };
                    menu.Click += LanguageMenuItem_Click;


                    LanguageMenu.Items.Add(menu);

                    
                }

                // The starting icon is chosen by exact culture name, then by two-letter language,
                // then en-GB; for example UI culture "it-CH" with only "it-IT" listed matches in
                // the second step. If nothing matches, the icon is left as it was.
                var ll = _Languages.Where(lan => lan.LanguageCultureDef.Name == Thread.CurrentThread.CurrentUICulture.Name).ToList();
                if(ll.Count > 0)
                {
                    LanguageIcon.Source = ll[0].Image;
                    LanguageIcon.ToolTip = ll[0].LanguageCultureDef.TextInfo.ToTitleCase(ll[0].LanguageCultureDef.NativeName);
                }
                else
                {_Languages = value;
                    var ll1 = _Languages.Where(lan => lan.LanguageCultureDef.TwoLetterISOLanguageName == Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName).ToList();
                    if (ll1.Count > 0)
                    {
                        LanguageIcon.Source = ll1[0].Image;
                    }
                    else
                    { _Languages = value;
                        var ll2 = _Languages.Where(lan => lan.LanguageCultureDef.Name == "en-GB").ToList();
                        if (ll2.Count > 0)
                        {
                            LanguageIcon.Source = ll2[0].Image;
                        }
                        
                    }
                }
            }

        }
        public TELLERA_UI_LanguageSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A context menu normally opens on right click, so left click opens it here.
        /// </summary>
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LanguageIcon.ContextMenu.IsOpen = true;
        }

        private void LanguageMenuItem_Click(object sender, RoutedEventArgs e)
        {

            LanguageIcon.Source = ((Image)((MenuItem)sender).Icon).Source;

            // The culture is found by matching the clicked header against Name; the first match
            // wins.
            var culture = Languages.Where(lan => lan.Name == (string)((MenuItem)sender).Header).ToList()[0].LanguageCultureDef;

            TextInfo ti = culture.TextInfo;

            LanguageIcon.ToolTip = ti.ToTitleCase(culture.NativeName);


            // Only the current thread's UI culture is changed.
            Thread.CurrentThread.CurrentUICulture = culture;
            
            // The app culture is stored and the event raised only when the main window reference
            // is set.
            if (MainWindow.TheMainWindow != null) {
                MainWindow.TheMainWindow.TheAppCulture = Thread.CurrentThread.CurrentUICulture;
                OnLanguageChanged?.Invoke();
            }


        }

        /// <summary>
        /// The handler gets no arguments, so subscribers read the new culture themselves.
        /// </summary>
        public delegate void LanguageChangedDelegate();
        public event LanguageChangedDelegate? OnLanguageChanged;

    }
}
