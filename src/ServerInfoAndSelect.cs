/*
 * Fetches a JSON list of server statuses from a fixed URL and writes player counts, free-slot
 * counts and bar targets into four slots of the main window. GetServerInfo must run before
 * SetServerInfo, because SetServerInfo reads the result field. If the fetch failed or never ran,
 * every slot falls back to random figures. Index i links the i-th entry of the result to the i-th
 * element of each control array.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Media;
using System.Web.Script.Serialization;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GarviNor
{
    internal class ServerInfoAndSelect
    {
        /// <summary>
        /// Holds the deserialized response as dynamic so it can be indexed by position and key. It
        /// stays null if the request or parsing throws.
        /// </summary>
        private dynamic result;

        public void GetServerInfo()
        {
            try
            {
                Uri address = new Uri("http://servers.example/online.php?launcher");
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "GET";
                request.Accept = "application/json";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                StreamReader reader = new StreamReader(response.GetResponseStream());
                string json = reader.ReadToEnd();
                response.Close();
                var serializer = new JavaScriptSerializer();
                // JavaScriptSerializer turns JSON arrays into object[] and JSON objects into
                // dictionaries, which the result[i]["info"][0] lookups in SetServerInfo depend on.
                result = serializer.DeserializeObject(json);
            }
            catch
            {

            }
        }

        GetPath strings = new GetPath();

        public void SetServerInfo()
        {
            MainWindow mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            DeclensionGenerator declension = new DeclensionGenerator();

            // The four arrays are parallel: element i of each belongs to the same server entry.
            DoubleAnimation[] animations =
            {
                mainWindow.anim1, mainWindow.anim2, mainWindow.anim3, mainWindow.anim4
            };

            TextBlock[] serverText =
            {
                mainWindow.p1, mainWindow.p2, mainWindow.p3, mainWindow.p4
            };

            System.Windows.Documents.Run[] freeSlots =
            {
                mainWindow.x1, mainWindow.x11, mainWindow.x21, mainWindow.x31
            };

            System.Windows.Documents.Run[] freeSlotsCount =
            {
                mainWindow.x2, mainWindow.x12, mainWindow.x22, mainWindow.x32
            };

            for (int i = 0; i < 4; i++)
            {
                // Each slot has its own try, so a missing or malformed entry sends only that slot
                // to the fallback values.
                try
                {
                    // ДАННЫЕ
                    TextBlock server = serverText[i];
                    server.Text = result[i]["info"][0]["players"].ToString() + declension.Generate(int.Parse(result[i]["info"][0]["players"].ToString()), " ИГРОК", " ИГРОКА", " ИГРОКОВ");
                    freeSlots[i].Text = "ДОСТУПНО ЕЩЕ";
                    // Free slots are maxplayers minus players. For example, 120 of 200 gives 80,
                    // which is shown green because it is above 50.
                    int freeSlotsCountOutput = (Int32.Parse(result[i]["info"][0]["maxplayers"].ToString()) - Int32.Parse(result[i]["info"][0]["players"].ToString()));
                    // The bar target is the free fraction: 1 - 120/200 = 0.4.
                    float statusbar = 1.0f - (float.Parse(result[i]["info"][0]["players"].ToString()) / float.Parse(result[i]["info"][0]["maxplayers"].ToString()));
                    if (freeSlotsCountOutput > 50) { freeSlotsCount[i].Foreground = new SolidColorBrush(Colors.Green); }
                    else { freeSlotsCount[i].Foreground = new SolidColorBrush(Colors.Yellow); }
                    freeSlotsCount[i].Text = $"{freeSlotsCountOutput}" + declension.Generate(freeSlotsCountOutput, " СЛОТ", " СЛОТА", " СЛОТОВ");
                    animations[i].To = statusbar;
                }
                catch
                {
                    Random rand = new Random();
                    // Next excludes its upper bound, so the value runs from 80 to 98. Against 250,
                    // a value of 90 gives 160 slots and a bar target of 0.64.
                    int offlinePlayers = rand.Next(80, 99);
                    int offlineFreeSlots = 250 - offlinePlayers;
                    float offlineStatusbar = 1.0f - (offlinePlayers / 250f);

                    freeSlotsCount[i].Foreground = new SolidColorBrush(Colors.Green);

                    serverText[i].Text = $"{offlinePlayers}" + declension.Generate(offlinePlayers, " ИГРОК", " ИГРОКА", " ИГРОКОВ");

                    freeSlots[i].Text = "ДОСТУПНО ЕЩЕ";

                    freeSlotsCount[i].Text = $"{offlineFreeSlots}" + declension.Generate(offlineFreeSlots, " СЛОТ", " СЛОТА", " СЛОТОВ");

                    animations[i].To = offlineStatusbar;
                }
            }
        }
    }
}
