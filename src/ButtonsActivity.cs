/*
 * Handles clicks on the main window's text blocks through one handler that reads an integer from
 * the clicked element's Tag and picks an action. The actions launch a listed server, open a web
 * page, install game files, show or hide settings, choose the game folder, close or minimise the
 * window, or save the nickname and restart. LoadConfig and ReadPath should run before any click,
 * because launch targets and download addresses come from the remote lists that ReadPath fills.
 * Download progress arrives off the UI thread and is passed to the window's dispatcher.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Security.Principal;
using Application = System.Windows.Application;

namespace GarviNor
{
    public class ButtonsActivity
    {
        /// <summary>
        /// Shared by all actions: holds the folder and nickname that launching, installing and
        /// saving read.
        /// </summary>
        LaunchAndLoad SaveConf = new LaunchAndLoad();
        /// <summary>
        /// Filled by ReadPath; positions 0 to 3 of its server list match play tags 0 to 3.
        /// </summary>
        GetPath getServers = new GetPath();

        public void LoadConfig()
        {
            SaveConf.LoadConfig();
        }

        public void ReadPath()
        {
            getServers.GetUrlStrings();
            getServers.GetServerStrings();

        }

        public void controlAction(object sender, MouseButtonEventArgs a)
        {
            // The Tag must hold an integer string; a sender that is not a TextBlock, or has no
            // Tag, throws here.
            int action = int.Parse((sender as TextBlock).Tag.ToString());
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // For example, with two servers loaded, tags 2 and 3 return here, while tags 0 and 1
            // and every tag above 3 pass on.
            if (action <= 3 && action >= getServers.IpPortList.Count) return; //no server list (offline)

            // Tags without a case, such as 4, fall through and do nothing.
            switch (action)
            {
                case 0: //play 1
                    SaveConf.launch(getServers.IpPortList[0].ServerIP, getServers.IpPortList[0].Port);
                    break;
                case 1: //play 2
                    SaveConf.launch(getServers.IpPortList[1].ServerIP, getServers.IpPortList[1].Port);
                    break;
                case 2: //play 3
                    SaveConf.launch(getServers.IpPortList[2].ServerIP, getServers.IpPortList[2].Port);
                    break;
                case 3: //play 4
                    SaveConf.launch(getServers.IpPortList[3].ServerIP, getServers.IpPortList[3].Port);
                    break;
                case 16: //vk
                    Process.Start("https://vk.com/example_group");
                    break;
                case 6: //discord
                    Process.Start("https://discord.gg/EXAMPLE_INVITE");
                    break;
                case 7://donate
                    Process.Start("http://launcher.example/donate.html");
                    break;
                case 8://forum
                    Process.Start("https://vk.com/example_forum");
                    break;
                case 15://install
                    // An empty path means no folder was chosen or loaded, so the button shows a
                    // prompt instead of starting.
                    if (SaveConf.gamepath == "")
                    {
                        mainWindow.installer.Text = "УКАЖИТЕ ПУТЬ";
                    }
                    else
                    {
                        // A new handler is built on each click with a path set, so each such click
                        // starts its own download thread.
                        DownloadHandler Downloader = new DownloadHandler(getServers.DownloadLink, getServers.PatchLink, SaveConf.gamepath);
                        Downloader.DownloadTracker += (s, e) =>
                        {
                            // The tracker fires on a worker thread or in WebClient callbacks.
                            // Invoke moves the updates onto the window's thread, since WPF
                            // controls reject access from other threads.
                            mainWindow.Dispatcher.Invoke(() =>
                            {
                                mainWindow.error.Visibility = Visibility.Hidden;
                                mainWindow.block.Visibility = Visibility.Visible;
                                mainWindow.procents.Visibility = Visibility.Visible;
                                mainWindow.pbar.Value = e.Percentage;
                                mainWindow.procents.Text = e.Percentage.ToString() + "% загружено";
                                mainWindow.installer.Text = "УСТАНОВКА...";
                                mainWindow.warningblock.Visibility = Visibility.Hidden;
                                // Only Finished and Failed restore the button label; every other
                                // status leaves the progress view shown.
                                if (e.DownloadStatus == DownloadHandler.DownloadStatusFlags.Finished)
                                {
                                    mainWindow.pbar.Value = 100;
                                    mainWindow.procents.Text = "Загрузка завершена";
                                    mainWindow.block.Visibility = Visibility.Hidden;
                                    mainWindow.installer.Text = "НАЧАТЬ УСТАНОВКУ";
                                }
                                else if (e.DownloadStatus == DownloadHandler.DownloadStatusFlags.Failed)
                                {
                                    mainWindow.procents.Text = "Загрузка прервана";
                                    mainWindow.error.Text = "НЕ УДАЛОСЬ ЗАГРУЗИТЬ ФАЙЛЫ ИГРЫ, ПОПРОБУЙТЕ ЕЩЕ РАЗ";
                                    mainWindow.error.Visibility = Visibility.Visible;
                                    mainWindow.block.Visibility = Visibility.Hidden;
                                    mainWindow.installer.Text = "НАЧАТЬ УСТАНОВКУ";
                                }
                            });
                        };
                        Downloader.DownloadStartAsync();
                    }
                    break;
                case 14://settings1
                    mainWindow.settings.Visibility = Visibility.Collapsed;
                    break;
                case 13://settings
                    mainWindow.settings.Visibility = Visibility.Visible;
                    break;
                case 12://GTA SA path
                    // Only a confirmed selection changes the folder, and it is written to the
                    // registry at once, so a later LoadConfig sees it.
                    var dialog = new System.Windows.Forms.FolderBrowserDialog();
                    if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        SaveConf.gamepath = dialog.SelectedPath;
                        mainWindow.gamepathlabel.Text = SaveConf.gamepath;
                        SaveConf.SaveConfig();
                    }
                    break;
                case 11: //news
                    break;
                case 10: //sys clouce
                    Application.Current.Shutdown();
                    break;
                case 9: //sys hide
                    mainWindow.WindowState = WindowState.Minimized;
                    break;
                case 5:
                    // The nickname is saved first; then a new launcher process starts from this
                    // assembly's location and the current one shuts down.
                    SaveConf.nickname = mainWindow.nicknamebox.Text;
                    SaveConf.SaveConfig();
                    Process.Start(Application.ResourceAssembly.Location);
                    Application.Current.Shutdown();
                    break;
            }
        }
    }
}
