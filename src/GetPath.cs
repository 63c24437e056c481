/*
 * Fetches two remote XML lists and keeps their contents in public fields. One list gives the
 * download, patch and news addresses; the other gives the server address and port pairs that the
 * play buttons launch.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Drawing2D;
using System.Xml;
using Microsoft.Win32;

namespace GarviNor
{
    class GetPath
    {
        public string DownloadLink;
        public string PatchLink;
        public string NewsLink;

        public void GetUrlStrings()
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load("http://launcher.example/path.xml");
            // Attributes are read by position, not by name. Each item overwrites all three fields,
            // so when there are several items the last one's values remain.
            foreach (XmlElement ParentNode in xDoc.GetElementsByTagName("item"))
            {
                this.DownloadLink = ParentNode.Attributes[0].InnerText;
                this.PatchLink = ParentNode.Attributes[1].InnerText;
                this.NewsLink = ParentNode.Attributes[2].InnerText;
            }
        }
        public struct IpPort
        {
            public string ServerIP;
            public string Port;
        }

        public List<IpPort> IpPortList = new List<IpPort>();
        public void GetServerStrings()
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.Load("http://launcher.example/servers.xml");
            // Entries are appended to the existing list, so a second call adds duplicates after
            // the first set; list order sets the play indices.
            foreach (XmlElement ParentNode in xDoc.GetElementsByTagName("item"))
            {
                IpPort Server;
                Server.ServerIP = ParentNode.Attributes[0].InnerText;
                Server.Port = ParentNode.Attributes[1].InnerText;
                this.IpPortList.Add(Server);
            }
        }
    }
}
