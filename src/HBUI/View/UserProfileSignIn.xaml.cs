/*
 * Shows the signed-in user's name; a click opens signOutPopup. Its Sign Out button closes the
 * popup, flags HomeBaseViewModel as signing out, tracks the event and calls the view model's
 * StateCommandWrapper.SignOut.
 */
using HBUI.Utils;
using HBUI.ViewModel;
using ManagedCommon.Utils.Tracing;
using System;
using System.Windows;
using System.Windows.Controls;

namespace HBUI.View
{
    /// <summary>
    /// The signed-in user's name; a click opens a popup with Sign Out.
    /// </summary>
    public partial class UserProfileSignIn : UserControl
    {
        public UserProfileSignIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public, so code outside this control can close the popup as well.
        /// </summary>
        public void HidePopup()
        {
            signOutPopup.IsOpen = false;
        }

        private void userNameBtn_Click(object sender, RoutedEventArgs e)
        {
            signOutPopup.IsOpen = true;
        }

        private void signOutBtn_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("signOutBtn_Click Begins ...");
            try
            {
                // Closed first, so the popup is gone even if a later step throws.
                HidePopup();
                // Set before the tracking and SignOut calls, so the flag stays set even when
                // either of them throws.
                HomeBaseViewModel.Instance.SignoutInProgress = true;
                ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_SignOut);
                HomeBaseViewModel.Instance._stateCommandWrapper.SignOut();
            }
            catch (Exception ex)
            {
                // Failures are only logged; by then the popup is already closed.
                TraceMessage.Error("Error in sign Out Button click in HomeBase " + ex.Message);
            }
            TraceMessage.Info("signOutBtn_Click Ends ...");
        }
    }
}
