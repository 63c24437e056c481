/*
 * Gives hover feedback for the main window's TextBlock menu items by animating elements that the
 * main window exposes. Each handler reads the sender's Tag as an integer index. 0 to 3 select one
 * of the four play images, which fade in on enter and out on leave. 4 animates the two text
 * elements g1 and g2 in size and opacity. Both handlers get the window through
 * Application.Current.MainWindow rather than from the sender, so they rely on that window being a
 * MainWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace GarviNor
{
    class Design
    {
        /// <summary>
        /// Each animation starts From the current property value, so a leave cut short by a quick
        /// re-enter resumes from wherever the fade had reached instead of jumping. The sender must
        /// be a TextBlock whose Tag parses as an integer. A Tag outside 0 to 4 matches no branch,
        /// and nothing animates.
        /// </summary>
        public void mouseEnterAnimations(object sender, MouseEventArgs a)
        {
            MainWindow window = (MainWindow)Application.Current.MainWindow;

            object obj = ((TextBlock)sender).Tag;

            for (int i = 0; i < 4; i++)//анимации при наведении
            {
                if (i == int.Parse(obj.ToString()))
                {
                    // Index i maps straight into this array, so Tag 2 fades play3.
                    Image[] source = { window.play1, window.play2, window.play3, window.play4 };
                    DoubleAnimation anim = new DoubleAnimation();
                    anim.From = source[i].Opacity;
                    anim.To = 1;
                    anim.Duration = TimeSpan.FromSeconds(0.5);
                    source[i].BeginAnimation(Image.OpacityProperty, anim);
                }
            }

            // Tag 4 enlarges g1 from its current size to 30 and g2 to 41. Each is 2 points above
            // the size the leave handler returns it to, and both rise to full opacity.
            if (int.Parse(obj.ToString()) == 4)
            {
                DoubleAnimation anim = new DoubleAnimation();
                DoubleAnimation anim1 = new DoubleAnimation();
                anim1.From = window.g1.FontSize;
                anim1.To = 30;
                anim.From = window.g1.Opacity;
                anim.To = 1;
                // g1's opacity fade takes 0.5 seconds, longer than its 0.3-second size change,
                // while g2 uses 0.3 seconds for both.
                anim.Duration = TimeSpan.FromSeconds(0.5);
                anim1.Duration = TimeSpan.FromSeconds(0.3);
                window.g1.BeginAnimation(TextBlock.FontSizeProperty, anim1);
                window.g1.BeginAnimation(TextBlock.OpacityProperty, anim);

                DoubleAnimation anim2 = new DoubleAnimation();
                DoubleAnimation anim3 = new DoubleAnimation();
                anim3.From = window.g2.FontSize;
                anim3.To = 41;
                anim2.From = window.g2.Opacity;
                anim2.To = 1;
                anim2.Duration = TimeSpan.FromSeconds(0.3);
                anim3.Duration = TimeSpan.FromSeconds(0.3);
                window.g2.BeginAnimation(TextBlock.FontSizeProperty, anim3);
                window.g2.BeginAnimation(TextBlock.OpacityProperty, anim2);

            }


        }

        /// <summary>
        /// Mirrors the enter handler. Images fade to fully transparent, and Tag 4 shrinks g1 to 28
        /// and g2 to 39 and dims both to 0.75 opacity. Everything runs over 0.3 seconds except the
        /// 0.5-second image fade.
        /// </summary>
        public void mouseLeaveAnimations(object sender, MouseEventArgs a)
        {
            MainWindow window = (MainWindow)Application.Current.MainWindow;

            object obj = ((TextBlock)sender).Tag;
            Image[] source = { window.play1, window.play2, window.play3, window.play4 };

            for (int i = 0; i < 4; i++)
            {
                if (i == int.Parse(obj.ToString()))
                {
                    DoubleAnimation anim = new DoubleAnimation();
                    anim.From = source[i].Opacity;
                    anim.To = 0;
                    anim.Duration = TimeSpan.FromSeconds(0.5);
                    source[i].BeginAnimation(Image.OpacityProperty, anim);
                }
            }
            if (int.Parse(obj.ToString()) == 4)
            {
                DoubleAnimation anim = new DoubleAnimation();
                DoubleAnimation anim1 = new DoubleAnimation();
                anim1.From = window.g1.FontSize;
                anim1.To = 28;
                anim.From = window.g1.Opacity;
                anim.To = 0.75;
                anim.Duration = TimeSpan.FromSeconds(0.3);
                anim1.Duration = TimeSpan.FromSeconds(0.3);
                window.g1.BeginAnimation(TextBlock.FontSizeProperty, anim1);
                window.g1.BeginAnimation(TextBlock.OpacityProperty, anim);

                DoubleAnimation anim2 = new DoubleAnimation();
                DoubleAnimation anim3 = new DoubleAnimation();
                anim3.From = window.g2.FontSize;
                anim3.To = 39;
                anim2.From = window.g2.Opacity;
                anim2.To = 0.75;
                anim2.Duration = TimeSpan.FromSeconds(0.3);
                anim3.Duration = TimeSpan.FromSeconds(0.3);
                window.g2.BeginAnimation(TextBlock.FontSizeProperty, anim3);
                window.g2.BeginAnimation(TextBlock.OpacityProperty, anim2);
            }
        }
            
    }
}
