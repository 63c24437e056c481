/*
 * Reads news entries from an XML address into a list and shows the first entry's picture, title
 * and text in the main window's news area. readXmlContent must run before CreateNews, or nothing
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Drawing.Drawing2D;
using System.Xml;
using Microsoft.Win32;

namespace GarviNor
{
    class NewsLoading
    {
        public int number = 0;

        public struct CarouselContent
        {
            public string Title;
            public string Description;
            public BitmapImage Image;
        }

        List<CarouselContent> CarouselItemList = new List<CarouselContent>();
        public void readXmlContent(string url)
        {

            XmlDocument xDoc = new XmlDocument();
            xDoc.Load(url);

            foreach (XmlElement ParentNode in xDoc.GetElementsByTagName("item"))
            {
                CarouselContent Content;
                Content.Title = ParentNode.Attributes[0].InnerText;
                Content.Description = ParentNode.Attributes[1].InnerText;
                // The third attribute must be an absolute URI for the picture. A malformed one
                // makes the Uri constructor throw out of the method, and the items added before it
                // stay in the list.
                Content.Image = new BitmapImage(new Uri(ParentNode.Attributes[2].InnerText));
                CarouselItemList.Add(Content);
            }
        }
        public void CreateNews()
        {


            MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
            // With no entries loaded, the news area keeps its current contents.
            if (CarouselItemList.Count == 0) return;
            mainWindow.newsimage.Fill = new ImageBrush(CarouselItemList[0].Image);
            mainWindow.titlebox.Text = CarouselItemList[0].Title;
            mainWindow.contentbox.Text = CarouselItemList[0].Description;



        }
    }
}
