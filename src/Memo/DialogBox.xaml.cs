using System;
using System.Windows;
using System.Windows.Controls;

namespace Memo
{
    /// <summary>
    /// Logique d'interaction pour DialogBox.xaml
    /// </summary>
    public sealed partial class DialogBox : Window
    {

        public DialogBox()
        {
            InitializeComponent();
            this.DataContext = SharedState.Texts;
            Animations.Start();
            ChangeRess();
        }


        /// <summary>
        /// Resizes the window through MainWindow.GetRes. The width-to-height ratio is passed in,
        /// and the value returned through out is not used.
        /// </summary>
        void ChangeRess()
        {
            double fontsize2 = this.Width / this.Height;
            Point p1 = MainWindow.GetRes(new Point(this.Width, this.Height), fontsize2, out fontsize2);
            this.Width = p1.X;
            this.Height = p1.Y;
            this.InvalidateVisual();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// DialogResult is set before Close, so ShowDialog returns true for OK and false for
        /// Cancel.
        /// </summary>
        private void _messageboxOk_Click(object sender, RoutedEventArgs e)
        {
            // On sort
            this.DialogResult = true;

            // On ferme la fenêtre
            this.Close();
        }

        private void _messageboxCancel_Click(object sender, RoutedEventArgs e)
        {
            // On sort
            this.DialogResult = false;

            // On ferme la fenêtre
            this.Close();
        }

        /// <summary>
        /// Paired with the Animations.Start call in the constructor.
        /// </summary>
        private void DialogBox_Closed(object sender, System.EventArgs e)
        {
            Animations.Stop();
        }
    }
}
