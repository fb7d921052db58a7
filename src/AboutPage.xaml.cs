// AboutPage.xaml.cs
// Version 1.2.0.0

namespace WPChessWell {
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

public partial class AboutPage : PhoneApplicationPage {
    public AboutPage() {
        InitializeComponent();
    }

    /// <summary>
    /// Opens the marketplace review page for this app through the MarketplaceReviewTask launcher.
    /// This is the only action the About page performs.
    /// </summary>
    private void reviewButton_Click(object sender, RoutedEventArgs e) {
        Microsoft.Phone.Tasks.MarketplaceReviewTask marketplaceReviewTask = 
            new Microsoft.Phone.Tasks.MarketplaceReviewTask();
        marketplaceReviewTask.Show();
    }
} // class AboutPage

} // namespace WPChessWell
