// MainPage.xaml.cs
// Version 1.2.0.0

namespace WPChessWell {
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

public partial class MainPage : PhoneApplicationPage {
    /// <summary>
    /// Holds 0 for random, 1 for white and 2 for black. The raw value is sent as the color query
    /// value, which GamePage maps to a piece color.
    /// </summary>
    private int pieceColor;

    public MainPage() {
        InitializeComponent();

        // The buy button stays only in the trial version.
        bool isTrial = (Application.Current as App).IsTrial;
        if (!isTrial) {
            // Remove buy button
            ContentPanel.Children.Remove(buyButton);
        }
    }

    private void easyButton_Click(object sender, System.Windows.RoutedEventArgs e) {
        // Easy, medium and hard differ only in the depth value of 2, 3 or 4 that GamePage passes
        // to the new game.
        NavigationService.Navigate(new Uri("/GamePage.xaml?" +
            "color=" + pieceColor + "&depth=2", UriKind.Relative));
    }

    private void mediumButton_Click(object sender, System.Windows.RoutedEventArgs e) {
        NavigationService.Navigate(new Uri("/GamePage.xaml?" +
            "color=" + pieceColor + "&depth=3", UriKind.Relative));
    }

    private void hardButton_Click(object sender, System.Windows.RoutedEventArgs e) {
        NavigationService.Navigate(new Uri("/GamePage.xaml?" +
            "color=" + pieceColor + "&depth=4", UriKind.Relative));
    }

    private void pieceColorButton_Click(object sender, System.Windows.RoutedEventArgs e) {
        // Cycles 0, 1, 2 and back to 0, so a press at 2 steps to 3 and wraps to random.
        pieceColor++;
        if (pieceColor > 2) {
            pieceColor = 0;
        }
        pieceColorButton.Content = "Piece color: " + GetPieceColorText();
    }

    private string GetPieceColorText() {
        // The wrap in pieceColorButton_Click keeps pieceColor within 0 to 2, so one of the three
        // cases always matches.
        string colorText = String.Empty;
        switch (pieceColor) {
        case 0:
            colorText = "random";
            break;
        case 1:
            colorText = "white";
            break;
        case 2:
            colorText = "black";
            break;
        }
        return colorText;
    }

    private void buyButton_Click(object sender, System.Windows.RoutedEventArgs e) {
        Microsoft.Phone.Tasks.MarketplaceDetailTask marketplaceDetailTask = 
            new Microsoft.Phone.Tasks.MarketplaceDetailTask();
        marketplaceDetailTask.ContentIdentifier = "00000000-0000-0000-0000-000000000000";
        marketplaceDetailTask.Show();
    }

    private void aboutButton_Click(object sender, System.Windows.RoutedEventArgs e) {
        NavigationService.Navigate(new Uri("/AboutPage.xaml", UriKind.Relative));
    }

    protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) {
        base.OnNavigatedTo(e); // Resume is handled by the XNA page

        // On the first navigation after loading, a saved game resumes through a URI without a
        // query string. GamePage accepts this because it reads the query only when no game exists.
        // Clearing the flag stops later returns to this page from redirecting.
        if (App.Loading) {
            // If there's a game in progress, continue it
            if (App.ChessGame != null) {
                NavigationService.Navigate(new Uri("/GamePage.xaml", UriKind.Relative));
            }
            App.Loading = false; // Page is resumed the first time
            return;
        }

        bool isTrial = (App.Current as App).IsTrial;
        // The nag page shows only in the trial, only while NagPageShown is false, and only when
        // StartCounter is a multiple of 5, such as 5 or 10. The flag is set before navigating so
        // that returning here does not show the page again.
        if (isTrial && !(App.Current as App).NagPageShown &&
                 (App.Current as App).StartCounter % 5 == 0) {
            (App.Current as App).NagPageShown = true;
            NavigationService.Navigate(new Uri("/NagPage.xaml", UriKind.Relative));
        }
    } // OnNavigatedTo()
} // class MainPage

} // namespace WPChessWell
