/*
 * Code-behind for the main window that wires XAML events to helper objects and runs startup in two
 * stages. The constructor gathers server info, a saved path, URL strings and news XML.
 * Window_Loaded then sets a scale factor in the window's Tag, applies config, builds the news and
 * shows server info through the same helper instances.
 */
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net.NetworkInformation;
using System.Media;


namespace GarviNor
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private Design designer = new Design();
        private ButtonsActivity buttons = new ButtonsActivity();
        private ServerInfoAndSelect servers = new ServerInfoAndSelect();
        private NewsLoading LoadNews = new NewsLoading();
        private GetPath strings = new GetPath();
        


        public MainWindow()
        {
            InitializeComponent();
            servers.GetServerInfo();
            // These calls run in order and stop at the first exception, which is swallowed so the
            // window still opens. readXmlContent uses the NewsLink that GetUrlStrings sets just
            // before it.
            try
            {
                buttons.ReadPath();
                strings.GetUrlStrings();
                LoadNews.readXmlContent(strings.NewsLink);
            }
            catch
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
           
            //задаем маштабирование окна
            if (SystemParameters.WorkArea.Width <= 1680 && SystemParameters.WorkArea.Height <= 900)
            {
                
                if (SystemParameters.WorkArea.Width <= 1366 && SystemParameters.WorkArea.Height <= 768) {
                  
                    mainwindow.Tag = 0.6;}

                else 
                    
                    mainwindow.Tag =0.75;
                
            }
           
            buttons.LoadConfig();

            LoadNews.CreateNews();

            servers.SetServerInfo();

            



        }

       

        private void controlAction(object sender, MouseButtonEventArgs e)
        {
            buttons.controlAction(sender, e);
        }

        public void mouseEnterAnimations(object sender, MouseEventArgs e)
        {
            designer.mouseEnterAnimations(sender, e);
        }

        public void mouseLeaveAnimations(object sender, MouseEventArgs e)
        {

            designer.mouseLeaveAnimations(sender, e);
        }

        private void moveApplication(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove works only while the left mouse button is held down.
            DragMove();
        }

        private void openSettings(object sender, MouseButtonEventArgs e)
        {
            settings.Visibility = Visibility.Visible;
        }
    }
}
