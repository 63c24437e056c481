/*
 * Holds the game folder and nickname, saves them under a current-user registry key and loads them
 * back, and starts the game client against a chosen server.
 */
using Microsoft.Win32;
using System.Windows;
using System.Security.Policy;
using Application = System.Windows.Application;
using System.Windows.Controls;

namespace GarviNor
{
    class LaunchAndLoad
    {
        public string gamepath = "";
        public string nickname = "";
        public void launch(string ip, string port)
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // Both executables must exist in the folder. If either is missing, the settings panel
            // and its warning are shown instead, so the user can pick a path.
            if (System.IO.File.Exists(this.gamepath + "/samp.exe") && System.IO.File.Exists(this.gamepath + "/gta_sa.exe"))
            {
                // The executable path and nickname go into a separate registry key. The client is
                // then started with a single "host:port" argument.
                RegistryKey OurKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\SAMP");
                OurKey.SetValue("gta_sa_exe", this.gamepath + "\\gta_sa.exe");
                OurKey.SetValue("PlayerName", this.nickname);
                OurKey.Close();

                System.Diagnostics.Process.Start(this.gamepath + "/samp.exe", ip + ":" + port);
            }
            else
            {
                mainWindow.settings.Visibility = Visibility.Visible;
                mainWindow.warningblock.Visibility = Visibility.Visible;
            }

        }
        public void SaveConfig()
        {
            // Any registry failure is swallowed by the empty catch, so a failed save gives no
            // sign.
            try
            {
                RegistryKey OurKey = Registry.CurrentUser.CreateSubKey("Software\\RDSGTA");
                OurKey.SetValue("nname", nickname);
                OurKey.SetValue("gtasa", gamepath);
                OurKey.Close();
            }
            catch { };
        }
        public void LoadConfig()
        {
            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            try
            {
                // If the key or a value is absent, the null result makes the ToString call throw.
                // The empty catch then skips the remaining steps and leaves the fields as they
                // were, which is empty on a first run.
                RegistryKey OurKey = Registry.CurrentUser.OpenSubKey("Software\\RDSGTA");
                this.nickname = OurKey.GetValue("nname").ToString();
                mainWindow.nicknamebox.Text = this.nickname;
                mainWindow.g2.Text = this.nickname;
                this.gamepath = OurKey.GetValue("gtasa").ToString();
                mainWindow.gamepathlabel.Text = this.gamepath;
                OurKey.Close();
            }
            catch { };

        }
    }
}
