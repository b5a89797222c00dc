/*
 * Drives volume1 with random samples: a button starts and stops its timer, and each NextMeasure
 * event the control raises is answered with one sample.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GroupTalk
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        BearWare.TeamTalk4 ttclient;

        public MainWindow()
        {
            InitializeComponent();
            ttclient = new BearWare.TeamTalk4(false);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribing here means samples are supplied only after the window has loaded.
            volume1.NextMeasure += new RoutedEventHandler(volume1_NextMeasure);
        }

        private void volume1_NextMeasure(object sender, RoutedEventArgs e)
        {
            SetNextValue();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if(button1.Content == "Stop")
            {
                volume1.Stop();
                // The button's caption doubles as the state and reads Stop while the meter runs.
                button1.Content = "Start";
                
            }
            else
            {
                volume1.Start();
                button1.Content = "Stop";
            }
        }
        private void SetNextValue()
        {
            Random r = new Random();
            // Uniform in [0, Maximum), so the peak can land anywhere on the bar.
            double result = volume1.Maximum * r.NextDouble();
            volume1.ProcessMeasurement(result);
        }
    }
}
