/*
 * Runs a first-run onboarding panel made of two grids: a consent grid shown at construction and an
 * intro grid that pages through recommendations, notifications, company and search. Allow swaps
 * the grids and raises AcceptedEvent. Next and Prev reuse the same four text blocks and recolour
 * four progress dots in place rather than switching views. The current page is held only by the
 * four bool fields, which Next sets in a fixed order and Prev clears in reverse. Deny, Skip and a
 * final Next all raise CloseEvent, leaving any closing to the subscriber.
 */
using Cytefen.Connect.Lormenex.Tools;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Cytefen.Connect.Outlook.VSTOAddIn
{
    /// <summary>
    /// Interaction logic for CytefenModal.xaml
    /// </summary>
    public partial class CytefenModal : UserControl
    {
        /// <summary>
        /// Page flags, set cumulatively: on the company page both notification and company are
        /// true, and on the search page all are true, so the current page is the latest flag set.
        /// Next and Prev each test these exact combinations, so any change to one method must keep
        /// the pattern the other expects.
        /// </summary>
        private bool _isRecommendationShown;
        private bool _isNotificationShown;
        private bool _isCompanyShown;
        private bool _isSearchShown;

        public CytefenModal()
        {
            InitializeComponent();
            // reassign the text in original resource
            btnNext.Content = Cytefen.Connect.Resources.Resources.CytefenResource.Next;
            onboard.Text = Cytefen.Connect.Resources.Resources.CytefenResource.OnboardingSubHeader;
            // In this class only BtnAllow makes the intro grid visible, so every paging method
            // assumes consent was given first.
            grdCytefenOnboarding.Visibility = Visibility.Visible;
            grdCytefenOnboardingIntro.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Raised by Deny, Skip and a Next click on the last page; the control never hides itself.
        /// </summary>
        public event EventHandler CloseEvent;

        /// <summary>
        /// Raised from BtnAllow after the intro grid is already visible.
        /// </summary>
        public event EventHandler AcceptedEvent;

        private void BtnAllow_Click(object sender, RoutedEventArgs e)
        {
            // setting the grid visibility
            grdCytefenOnboarding.Visibility = Visibility.Collapsed;
            grdCytefenOnboardingIntro.Visibility = Visibility.Visible;
            // Marks the recommendations page as current so Prev can recognise it; no intro text is
            // assigned here.
            _isRecommendationShown = true;
            AcceptedEvent?.Invoke(this, e);
        }

        /// <summary>
        /// Advances one page by finding the first unset flag in the order notification, company,
        /// search; with all three set the click closes instead. Example: on the company page the
        /// search branch runs, moves the highlight from dot3 to dot4 and relabels the button Close,
        /// so the next click raises CloseEvent.
        /// </summary>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            // Do next steps
            btnPrev.Visibility = Visibility.Visible;
            if (!_isNotificationShown)
            {
                // setting the grid elements
                txtIntro.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Notifications;
                txtIntroHeader.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Notifications;
                txtIntro1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.NotificationsIntroLine1;
                txtIntro2.Text = Cytefen.Connect.Resources.Resources.CytefenResource.NotificationsIntroLine2;
                // TryFindResource gives null for a missing key and the as cast gives null for any
                // other brush type, so either case leaves the dot unfilled instead of throwing.
                dot1.Fill = Application.Current.TryFindResource("GridFill") as SolidColorBrush;
                dot2.Fill = Application.Current.TryFindResource("AddInControlHighLight") as SolidColorBrush;

                _isNotificationShown = true;
            }
            else if (!_isCompanyShown)
            {
                // next click on company is shown
                txtIntro.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Company;
                txtIntroHeader.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Company;
                txtIntro1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.NotificationsIntroLine1;
                txtIntro2.Text = Cytefen.Connect.Resources.Resources.CytefenResource.SearchIntroLine2;
                dot2.Fill = Application.Current.TryFindResource("GridFill") as SolidColorBrush;
                dot3.Fill = Application.Current.TryFindResource("AddInControlHighLight") as SolidColorBrush;

                _isCompanyShown = true;
            }
            else if (!_isSearchShown)
            {
                // next click on search is shown
                txtIntro.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Search;
                txtIntroHeader.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Search;
                txtIntro1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.SearchIntroLine1;
                txtIntro2.Text = Cytefen.Connect.Resources.Resources.CytefenResource.SearchIntroLine2;
                dot3.Fill = Application.Current.TryFindResource("GridFill") as SolidColorBrush;
                dot4.Fill = Application.Current.TryFindResource("AddInControlHighLight") as SolidColorBrush;
                btnNext.Content = Cytefen.Connect.Resources.Resources.CytefenResource.Close;
                _isSearchShown = true;
            }
            else
            {
                // next click on close
                CloseEvent?.Invoke(this, e);
            }
        }

        /// <summary>
        /// Declining and skipping end onboarding the same way and never raise AcceptedEvent.
        /// </summary>
        private void BtnDeny_Click(object sender, RoutedEventArgs e)
        {
            CloseEvent?.Invoke(this, e);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Starts the link's absolute URI as a new process so it opens in its default handler;
            // marking the event handled stops further RequestNavigate handling.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri?.EncodeUrlForSpecialChars()));
            e.Handled = true;
        }

        private void BtnSkip_Click(object sender, RoutedEventArgs e)
        {
            CloseEvent?.Invoke(this, e);
        }

        // Prev button click event
        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            #region recommendation is shown

            // setting the grid elements based ont the bool values
            if (_isRecommendationShown && !_isSearchShown && !_isCompanyShown && !_isNotificationShown)
            {
                btnPrev.Visibility = Visibility.Hidden;
                _isRecommendationShown = false;
            }
            #endregion

            #region notification is shown
            // notification is shown
            if (!_isSearchShown && !_isCompanyShown && _isNotificationShown)
            {
                // Back from notifications to recommendations: restores that page's text, moves the
                // highlight from dot2 to dot1 and hides Prev, since no earlier page exists.
                txtIntro.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Recommendations;
                txtIntroHeader.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Recommendations;
                txtIntro1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.IntroductionLine1;
                txtIntro2.Text = Cytefen.Connect.Resources.Resources.CytefenResource.IntroductionLine2;
                dot1.Fill = Application.Current.TryFindResource("AddInControlHighLight") as SolidColorBrush;
                dot2.Fill = Application.Current.TryFindResource("GridFill") as SolidColorBrush;

                _isRecommendationShown = true;
                _isNotificationShown = false;
                btnPrev.Visibility = Visibility.Hidden;
            }
            #endregion

            #region company is shown
            if (!_isSearchShown && _isCompanyShown && _isNotificationShown)
            {
                // Notification is shown
                txtIntro.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Notifications;
                txtIntroHeader.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Notifications;
                txtIntro1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.NotificationsIntroLine1;
                txtIntro2.Text = Cytefen.Connect.Resources.Resources.CytefenResource.NotificationsIntroLine2;
                dot2.Fill = Application.Current.TryFindResource("AddInControlHighLight") as SolidColorBrush;
                dot3.Fill = Application.Current.TryFindResource("GridFill") as SolidColorBrush;

                _isNotificationShown = true;
                _isCompanyShown = false;
            }
            #endregion

            #region search is shown
            // The blocks are separate ifs checked in page order, so one block's flag changes can
            // only match blocks already passed. Stepping back from search leaves notification and
            // company set, which fits the company test above, but that test has already run, so
            // only one page is undone per click; reversing the order would cascade.
            if (_isSearchShown && _isCompanyShown && _isNotificationShown)
            {
                // Company is shown
                txtIntro.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Company;
                txtIntroHeader.Text = Cytefen.Connect.Resources.Resources.CytefenResource.Company;
                txtIntro1.Text = Cytefen.Connect.Resources.Resources.CytefenResource.SearchIntroLine1;
                txtIntro2.Text = Cytefen.Connect.Resources.Resources.CytefenResource.SearchIntroLine2;
                dot3.Fill = Application.Current.TryFindResource("AddInControlHighLight") as SolidColorBrush;
                dot4.Fill = Application.Current.TryFindResource("GridFill") as SolidColorBrush;
                // Restores the label that the search page replaced with Close.
                btnNext.Content = Cytefen.Connect.Resources.Resources.CytefenResource.Next;

                _isCompanyShown = true;
                _isSearchShown = false;
            }
            #endregion
        }
    }
}
