/*
 * Offers the buy-or-decline choice. The buy button opens the Marketplace detail page for the
 * content ID set in its handler, and the no button moves on to the main page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Controls;

namespace WPChessWell
{
  public partial class NagPage : PhoneApplicationPage
  {
    public NagPage() {
      InitializeComponent();
      bool isTrial = (App)App.Current != null && ((App)App.Current).IsTrial;
    }

    private void buyButton_Click(object sender, RoutedEventArgs e) {
      MarketplaceDetailTask marketplace = new MarketplaceDetailTask();
      marketplace.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
      marketplace.Show();
    }

    private void noButton_Click(object sender, RoutedEventArgs e) {
      // Navigate pushes a new MainPage entry onto the back stack rather than returning to an
      // earlier one.
      this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
    }
  }
}
