/*
 * Drives the home page control. It fills two paged rows of six app buttons, one for subscribed
 * entitlements and one for recommended ones, from service metadata. It also shows login and
 * registration state and opens account, company-info and help pages through host commands. The
 * constructor wires three feeds: the view model's state-change delegate calls refreshUI, the
 * service manager's listener calls RefreshUI with changed metadata, and a background worker
 * updates the user's grant. Both refresh paths do their work on the dispatcher and serialize on
 * refreshLock; refreshUI ends in RefreshAll, which rebuilds both lists from the full metadata,
 * while RefreshUI merges only the changed entries. Every list-drawing method reads the two
 * entitlement lists and the paging pointers currPtr and currRecPtr.
 */
using HBServiceEngine;
using HBUI.Utils;
using HBUI.ViewModel;
using ManagedCommon.Utils.Tracing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LeftNavigationPane.MyApplications.Model;
using LeftNavigationPane.MyApplications.ViewModel;
using HBUtility;
using ManagedCommon.Utils;
using ManagedCommon.QBEnvironment;
using System.Windows.Automation;
using DataSyncUtils;
using IPPLogin.Utils.Hydration;
using ROAHelper.Model;
using ROAHelper.Utils;
using System.Net;

namespace HBUI.View
{
    /// <summary>
    /// Interaction logic for HomeBaseView.xaml
    /// </summary>
    public partial class HomeBaseView : UserControl
    {
        #region Private Variables

        /// <summary>
        /// Shared singleton view model. Its _qbUserInfo is the data context and also holds the two
        /// lists that the button rows are drawn from.
        /// </summary>
        private HomeBaseViewModel _homeBaseModel;
        private ProxyToQB m_ProxyQB;
        /// <summary>
        /// Index into HBEntitlements of the entry shown on the first My Apps button. It moves in
        /// steps of APP_POSITION and is pulled back into range by UpdateSubscriptions when the list
        /// shrinks.
        /// </summary>
        private int currPtr;
        /// <summary>
        /// Same role as currPtr for HBRecommendedEntitlements and the recommended row;
        /// UpdateRecommendedSubscriptions clamps it.
        /// </summary>
        private int currRecPtr;
        private QBServiceManager srvMgr;
        private WORKCOMPLETEDUI m_callbackUI;
        /// <summary>
        /// Read once in the constructor. refreshUI later uses it to decide whether owner details
        /// from an earlier user are cleared; nothing in this class updates it after construction.
        /// </summary>
        bool isDifferentUser;
        /// <summary>
        /// Paging step for both rows. Six buttons are drawn per page but the pointer moves by five,
        /// so the last entry of one page is shown again as the first entry of the next.
        /// </summary>
        const int APP_POSITION = 5;
        // constants to identify camp url from configuration file
        const string CAMPS = "CAMPS";
        /// <summary>
        /// Section and key passed to HBUtil.IniReadValue when the account URL is built; a non-empty
        /// value there replaces the built-in default address.
        /// </summary>
        const string ESTORE_MY_ACCOUNT_PROD_URL = "ESTORE_MY_ACCOUNT_PROD_URL";
        #endregion

        #region Public Variables

        /// <summary>
        /// Guards for the forward clicks. My Apps advances only while currPtr is below
        /// HBEntitlements.Count minus entMax, and Recommended only while currRecPtr is below its
        /// count minus recEntMax. Example: with 12 subscribed entries, currPtr 0 and 5 may advance
        /// (both are below 8), reaching 10, and the guard then stops.
        /// </summary>
        private int entMax = 4;
        private int recEntMax = 2;


        #endregion

        /// <summary>
        /// Order matters here. The user check and the name refresh run before any UI exists, and
        /// the state-change hook is set before services are loaded. InitializeComponent must come
        /// before the DataContext is set and before any named control is used.
        /// </summary>
        public HomeBaseView()
        {
            _homeBaseModel = HomeBaseViewModel.Instance;
            isDifferentUser = _homeBaseModel._stateCommandWrapper.IsDifferentUser();
            _homeBaseModel._stateCommandWrapper.refreshSignedInUserName();
            // This is a plain assignment, so it replaces any delegate already set; only the most
            // recently constructed view receives state changes.
            _homeBaseModel.m_StateChange = this.refreshUI;
            currPtr = 0;
            currRecPtr = 0;
            m_ProxyQB = new ProxyToQB();

            InitializeComponent();

            // Bindings in the markup resolve against _qbUserInfo, while the app rows are filled in
            // code by the Update methods.
            this.DataContext = _homeBaseModel._qbUserInfo;

            // Registers RefreshUI as the service listener after the controls it redraws exist.
            InitializeServices();
            // Runs on every construction. The grant work happens on a worker thread, so the
            // constructor does not wait for it.
            SyncGrantIfRequired();
        }

        /// <summary>
        /// Serializes a full rebuild through RefreshAll with the partial merge queued by RefreshUI,
        /// because both rewrite the same entitlement lists and button rows.
        /// </summary>
        private object refreshLock = new object();
        /// <summary>
        /// Does not marshal to the dispatcher itself. Callers must already be on the UI thread,
        /// because UpdateControls changes controls and the mouse cursor.
        /// </summary>
        public void RefreshAll()
        {
            lock (this.refreshLock)
            {
                UpdateControls();
            }
        }
        #region Worker Thread
        /// <summary>
        /// Loads every service into the shared QBServiceManager singleton and makes RefreshUI its
        /// listener. The delegate is kept in m_callbackUI so Cleanup can clear it.
        /// </summary>
        private void InitializeServices()
        {
            m_callbackUI = this.RefreshUI;
            srvMgr = HBServiceEngine.QBServiceManager.Instance;
            srvMgr.LoadAllServices();
            srvMgr.SetListener(m_callbackUI);
        }

        /// <summary>
        /// Detaches this view from the service manager. Afterwards srvMgr is null, so
        /// RefreshAppStatus throws, appBtn_Click shows its error box and UpdateControls only logs;
        /// call this only when the view is being discarded.
        /// </summary>
        public void Cleanup()
        {
            m_callbackUI = null;
            srvMgr.ResetListener();
            srvMgr = null;
        }

        // Partial refresh of only Subscribed/Recommended Apps
        public void RefreshUI(List<srvMetaData> metadata)
        {
            // Can be called from any thread. The merge is queued on the dispatcher at
            // ApplicationIdle priority and this method returns at once, so the Ends trace is
            // written before the lists change.
            TraceMessage.Info("RefreshUI (for Subscribed and Recommended Apps) Begins ...");
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
               new ThreadStart(delegate()
               {
                   // Takes the same lock as RefreshAll, so a full rebuild and this merge never
                   // interleave on the shared lists.
                   lock (this.refreshLock)
                   {
                       try
                       {
                           // ORGANIZE Metadata according to current state and sorted State.
                           List<srvMetaData> existingEnt = new List<srvMetaData>();
                           List<srvMetaData> existingRecEnt = new List<srvMetaData>();

                           bool found = false;

                           // First pass: each current subscribed entry whose serviceID is absent
                           // from the update is kept. Entries present in the update are dropped
                           // here and re-added from metadata below, possibly into the other list.
                           foreach (var oldItem in _homeBaseModel._qbUserInfo.HBEntitlements)
                           {

                               foreach (var item in metadata)
                               {
                                   if (oldItem.serviceID == item.serviceID)
                                   {
                                       found = true;
                                       break;
                                   }
                               }
                               if (found == false)
                               {
                                   existingEnt.Add(oldItem);
                               }
                               found = false;
                           }

                           found = false;
                           // Same filter for recommended entries. found is reset after each entry
                           // so a match does not carry over to the next one.
                           foreach (var oldItem in _homeBaseModel._qbUserInfo.HBRecommendedEntitlements)
                           {
                               foreach (var item in metadata)
                               {
                                   if (oldItem.serviceID == item.serviceID)
                                   {
                                       found = true;
                                       break;
                                   }
                               }
                               if (found == false)
                               {
                                   existingRecEnt.Add(oldItem);
                               }
                               found = false;
                           }


                           // Cleared in place only after both survivor lists are built, because
                           // the loops above read these same lists.
                           _homeBaseModel._qbUserInfo.HBEntitlements.Clear();
                           _homeBaseModel._qbUserInfo.HBRecommendedEntitlements.Clear();

                           // Worked example: subscribed [A, B], recommended [C], update [B
                           // unsubscribed, D subscribed]. The survivors are [A] and [C]; adding
                           // the update gives subscribed [A, D] and recommended [C, B], so B moves
                           // to the other row.
                           foreach (var item in metadata)
                           {
                               if (item.isSubscribed)
                               {
                                   existingEnt.Add(item);
                               }
                               else
                               {
                                   existingRecEnt.Add(item);
                               }
                           }
                           // OrderBy is stable, so among entries with equal priority the surviving
                           // ones stay ahead of the newly added ones.
                           existingEnt = (from o in existingEnt orderby o.priority ascending select o).ToList<srvMetaData>();
                           existingRecEnt = (from o in existingRecEnt orderby o.priority ascending select o).ToList<srvMetaData>();

                           _homeBaseModel._qbUserInfo.HBEntitlements.AddRange(existingEnt);
                           _homeBaseModel._qbUserInfo.HBRecommendedEntitlements.AddRange(existingRecEnt);

                           // Redraws both rows from the merged lists; each redraw pulls its own
                           // paging pointer back if its list shrank.
                           UpdateRecommendedSubscriptions();
                           UpdateSubscriptions();
                       }
                       catch (Exception ex)
                       {
                           // Any failure is only logged and the lists keep whatever state they
                           // reached; nothing is rethrown from the dispatched work.
                           TraceMessage.Error("Refresh UI " + ex.Message);
                       }
                   }
               }));
            TraceMessage.Info("RefreshUI (for Subscribed and Recommended Apps) Ends ...");
        }

        // Full refresh for all controls
        public void UpdateControls()
        {
            try
            {
                // Shows the wait cursor for the whole rebuild; the finally block always resets it.
                Mouse.OverrideCursor = Cursors.Wait;
                // New list objects replace the old ones rather than clearing them, so any holder
                // of the previous lists keeps their old contents.
                _homeBaseModel._qbUserInfo.HBEntitlements = new List<srvMetaData>();
                _homeBaseModel._qbUserInfo.HBRecommendedEntitlements = new List<srvMetaData>();

                // Pulls the complete metadata from the service manager. Unlike RefreshUI, nothing
                // from the previous lists survives.
                List<srvMetaData> metadata = srvMgr.GetServiceMetaData();
                List<srvMetaData> newEntitlementList = new List<srvMetaData>();
                List<srvMetaData> newRecEntitlementList = new List<srvMetaData>();

                foreach (var item in metadata)
                {
                    if (item.isSubscribed)
                    {
                        newEntitlementList.Add(item);
                    }
                    else
                    {
                        newRecEntitlementList.Add(item);
                    }
                }
                // Both lists are ordered by ascending priority, so lower values are drawn first.
                newEntitlementList = (from o in newEntitlementList orderby o.priority ascending select o).ToList<srvMetaData>();
                newRecEntitlementList = (from o in newRecEntitlementList orderby o.priority ascending select o).ToList<srvMetaData>();

                _homeBaseModel._qbUserInfo.HBEntitlements.AddRange(newEntitlementList);
                _homeBaseModel._qbUserInfo.HBRecommendedEntitlements.AddRange(newRecEntitlementList);

                UpdateSubscriptions();
                UpdateRecommendedSubscriptions();

            }
            catch (Exception ex)
            {
                // Errors from the service manager or from drawing are only logged, which can leave
                // one or both lists empty.
                TraceMessage.Error("Update controls :" + ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion Worker Thread
        /// <summary>
        /// After the redraw the forward button may be hidden, so focus moves to the first app
        /// button of the new page.
        /// </summary>
        private void forward_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("forward_Click Begins ...");
            if (currPtr < _homeBaseModel._qbUserInfo.HBEntitlements.Count() - entMax)
            {
                currPtr += APP_POSITION;
                UpdateSubscriptions();
                this.btnMyApp1.Focus();
            }
            TraceMessage.Info("forward_Click Ends ...");
        }

        private void backward_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("backward_Click Begins ...");
            // Steps back only while currPtr is at least APP_POSITION, so the pointer never goes
            // negative.
            if (currPtr >= APP_POSITION)
            {
                currPtr -= APP_POSITION;
                this.UpdateSubscriptions();
                this.btnMyApp1.Focus();
            }
            TraceMessage.Info("backward_Click Ends ...");
        }

        /// <summary>
        /// Recommended-row counterpart of forward_Click, using currRecPtr and recEntMax.
        /// </summary>
        private void forwardUnSub_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("forwardUnSub_Click Begins ...");
            if (currRecPtr < _homeBaseModel._qbUserInfo.HBRecommendedEntitlements.Count() - recEntMax)
            {
                currRecPtr += APP_POSITION;
                UpdateRecommendedSubscriptions();
                this.btnAdd1.Focus();
            }
            TraceMessage.Info("forwardUnSub_Click Ends ...");
        }

        private void backwardUnSub_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("backwardUnSub_Click Begins ...");
            // Same lower bound as backward_Click, applied to currRecPtr.
            if (currRecPtr >= APP_POSITION)
            {
                currRecPtr -= APP_POSITION;
                this.UpdateRecommendedSubscriptions();
                this.btnAdd1.Focus();
            }
            TraceMessage.Info("backwardUnSub_Click Ends ...");
        }

        #region UI
        /// <summary>
        /// Display UI for Login , display owner name at the end
        /// </summary>
        public void refreshUI()
        {
            // Not the same method as RefreshUI, whose name differs only by case: this one responds
            // to login state changes. The sign-out flag is cleared synchronously, before the
            // queued UI work runs.
            HomeBaseViewModel.Instance.SignoutInProgress = false;
            TraceMessage.Info("refreshUI (Login) Begins ...");
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // The state manager is the source of truth. When the view model's state object
                    // reports a different state, the factory builds a new state object for the
                    // manager's state.
                    IAMLoginState prevState = LoginStateFactory.GetStateManager().GetCurrentState();
                    if (prevState != _homeBaseModel.State.CurrentState)
                    {

                        _homeBaseModel.State = LoginStateFactory.GetInstance(_homeBaseModel, prevState);
                    }
                    //refresh command wrapper state if there is a mismatch
                    if(_homeBaseModel._stateCommandWrapper._stateVal != _homeBaseModel.State)
                    {
                        // Keeps the command wrapper bound to the same state object as the view
                        // model, so its commands act on the current state.
                        _homeBaseModel._stateCommandWrapper._stateVal = _homeBaseModel.State;
                    }
                    // Signed-out and any-user states show the sign-in button and wipe the owner
                    // details, so the registration refresh below shows no owner name.
                    if (prevState == IAMLoginState.SignedOut || prevState == IAMLoginState.SignOutAnyUser || prevState == IAMLoginState.OfflineAnyUser)
                    {
                        signInBtn.Visibility = System.Windows.Visibility.Visible;
                        UserProfileSignIn.HidePopup();
                        UserProfileSignIn.Visibility = System.Windows.Visibility.Hidden;
                        _homeBaseModel.Customer = null;
                        _homeBaseModel._qbUserInfo.OwnerInfoDetails = null;
                        this.qbOwnerName.Text = "";
                    }
                    else if (prevState == IAMLoginState.SignedIn || prevState == IAMLoginState.OfflineWithUser)
                    {
                        // Owner info is also cleared when offline with a user, or when the
                        // constructor detected a different user, so a name from an earlier session
                        // is not shown; refreshRegUI may then show the see-owner button instead.
                        if (prevState == IAMLoginState.OfflineWithUser || this.isDifferentUser)
                        {
                            // clear owner info also
                            _homeBaseModel.Customer = null;
                            _homeBaseModel._qbUserInfo.OwnerInfoDetails = null;
                            this.qbOwnerName.Text = "";
                        }

                        // The profile control binds to the command wrapper, whose user name is
                        // refreshed before the control is made visible.
                        UserProfileSignIn.DataContext = _homeBaseModel._stateCommandWrapper;

                        _homeBaseModel._stateCommandWrapper.refreshSignedInUserName();
                        UserProfileSignIn.Visibility = System.Windows.Visibility.Visible;
                        signInBtn.Visibility = System.Windows.Visibility.Hidden;
                    }
                   
                    // States matched by neither branch still get the registration refresh and a
                    // full list rebuild. RefreshAll runs here inside dispatched work, so it is on
                    // the UI thread.
                    refreshRegUI();
                    this.RefreshAll();
                }
                catch (Exception ex)
                {
                    TraceMessage.Error("Error in refreshing homebase UI : " + ex.ToString());
                }

            }), DispatcherPriority.Normal);

            TraceMessage.Info("refreshUI (Login) Ends ...");
        }
        private void refreshRegUI()
        {
            // Hides every registration and owner element first, then turns on only those the
            // current state calls for, so nothing from an earlier state stays visible.
            this.qbOwnerLbl.Visibility = System.Windows.Visibility.Hidden;
            seeOwnerBtn.Visibility = System.Windows.Visibility.Hidden;
            this.qbOwnerName.Visibility = System.Windows.Visibility.Hidden;
            this.qbReg.Text = _homeBaseModel._qbUserInfo.MyCompanyInfo.QBRegistration;
            regStack.Visibility = System.Windows.Visibility.Hidden;
            alertImage.Visibility = System.Windows.Visibility.Hidden;
            qbRegisterLbl1.Visibility = System.Windows.Visibility.Hidden;
            registerNowBtn.Visibility = System.Windows.Visibility.Hidden;

            // Exact, case-sensitive match on the stored status string; SetRegistrationStatus
            // replaces it with ACTIVATED. A trial product that is not activated shows the status
            // text but no register prompt and no owner.
            if (_homeBaseModel._qbUserInfo.MyCompanyInfo.QBRegistration == "NOT ACTIVATED")
            {
                if (!m_ProxyQB.IsTrial())
                {
                    this.qbReg.Foreground = new SolidColorBrush(Colors.Red);
                    regStack.Visibility = System.Windows.Visibility.Visible;
                    alertImage.Visibility = System.Windows.Visibility.Visible;
                    qbRegisterLbl1.Visibility = System.Windows.Visibility.Visible;
                    registerNowBtn.Visibility = System.Windows.Visibility.Visible;
                }
            }
            else
            {
                this.qbReg.Foreground = new SolidColorBrush(Colors.Black);

                // Owner details appear only while signed in or offline with a user. An empty owner
                // name swaps in the see-owner button, whose handler loads the owner and calls back
                // here.
                if ((_homeBaseModel.State.CurrentState == IAMLoginState.SignedIn) || (_homeBaseModel.State.CurrentState == IAMLoginState.OfflineWithUser))
                {
                    this.qbOwnerLbl.Visibility = System.Windows.Visibility.Visible;
                    this.qbOwnerName.Text = _homeBaseModel.GetOwnerName();
                    if (this.qbOwnerName.Text == string.Empty)
                    {
                        seeOwnerBtn.Visibility = System.Windows.Visibility.Visible;
                        this.qbOwnerName.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        seeOwnerBtn.Visibility = System.Windows.Visibility.Hidden;
                        this.qbOwnerName.Visibility = System.Windows.Visibility.Visible;
                    }

                }
            }
        }

        private void HomeBaseView_Loaded(object sender, RoutedEventArgs e)
        {
            // These lines only un-hide the paging buttons when the lists exist. The refresh
            // started below then sets their final state from the pointers and counts.
            if (_homeBaseModel._qbUserInfo.HBEntitlements != null)
            {
                this.backBtn.Visibility = System.Windows.Visibility.Visible;
                this.forwardBtn.Visibility = System.Windows.Visibility.Visible;
            }

            if (_homeBaseModel._qbUserInfo.HBRecommendedEntitlements != null)
            {
                this.backWardUnSubBtn.Visibility = System.Windows.Visibility.Visible;
                this.forwardUnSubBtn.Visibility = System.Windows.Visibility.Visible;
            }
			
            // The sample company file hides canvasSUSI entirely.
            if (m_ProxyQB.IsSampleCoFile())
            {
                canvasSUSI.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                canvasSUSI.Visibility = System.Windows.Visibility.Visible;
            }

            // Queues the login-state refresh, which in turn rebuilds both app rows.
            this.refreshUI();

            // Users without edit permission get the non-admin company panel. Each branch also
            // records which view was shown.
            if (!m_ProxyQB.IsUserHasPermissionForEdit())
            {
                canvasCompanyInfo.Visibility = System.Windows.Visibility.Hidden;
                CompanyInfoBorder.Visibility = System.Windows.Visibility.Hidden;
                CompanyInfoNonAdminBorder.Visibility = System.Windows.Visibility.Visible;
                canvasCompanyInfoNonAdmin.Visibility = System.Windows.Visibility.Visible;
                ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_NonAdminView);
            }
            else
            {
                canvasCompanyInfo.Visibility = System.Windows.Visibility.Visible;
                CompanyInfoBorder.Visibility = System.Windows.Visibility.Visible;
                CompanyInfoNonAdminBorder.Visibility = System.Windows.Visibility.Hidden;
                canvasCompanyInfoNonAdmin.Visibility = System.Windows.Visibility.Hidden;
                ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_AdminView);
            }
            compName.Focus();
            
        }

        private void UpdateSubscriptions()
        {
            TraceMessage.Info("UpdateSubscriptions Begins ...");
            // Draws up to six My Apps buttons starting at currPtr. All six are first reset to
            // hidden, not clickable and not in tab order, so slots past the end of the list stay
            // hidden.
            Button[] btnList = new[] { btnMyApp1, btnMyApp2, btnMyApp3, btnMyApp4, btnMyApp5, btnMyApp6 };
            TextBlock[] textList = new[] { entitlementLbl1, entitlementLbl2, entitlementLbl3, entitlementLbl4, entitlementLbl5, entitlementLbl6 };
            foreach (Button btnItem in btnList)
            {
                btnItem.Visibility = System.Windows.Visibility.Hidden;
                btnItem.IsEnabled = true;
                btnItem.IsHitTestVisible = false;
                btnItem.IsTabStop = false;
                // Detaching here and reattaching in the loop keeps each button with a single Click
                // handler across redraws; removing a handler that is not attached does nothing.
                btnItem.Click -= new RoutedEventHandler(this.appBtn_Click);
            }

            foreach (TextBlock textItem in textList)
            {
                textItem.Visibility = System.Windows.Visibility.Hidden;
                
            }
            int count=0;
            // Pulls the pointer back in steps of APP_POSITION after the list shrinks. Example:
            // currPtr 10 with 7 entries becomes 5, and entries 5 and 6 are drawn. The loop stops
            // once currPtr is at most the count.
            while(currPtr>_homeBaseModel._qbUserInfo.HBEntitlements.Count())
            {
                currPtr=currPtr-APP_POSITION; 
            }
            int j = currPtr;
            // Filled slots are counted apart from list positions, so an entry that throws is
            // skipped and the next entry takes its slot.
            while (j < _homeBaseModel._qbUserInfo.HBEntitlements.Count() && count < btnList.Count())
            {
                try
                {
                    srvMetaData ent = _homeBaseModel._qbUserInfo.HBEntitlements[j];
                    btnList[count].Content = "QB Integration subscription";
                    var myStackPanel = new StackPanel();
                    myStackPanel.Orientation = Orientation.Horizontal;
                    myStackPanel.Margin = new Thickness(2, 2, 2, 2);
                    var im = new Image();
                    im.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    im.VerticalAlignment = VerticalAlignment.Top;
                    im.Height = 38;
                    im.Width = 38;
                    im.Margin = new Thickness(-3, 4, 0, 0);
                    try
                    {
                        // An icon failure is logged and the panel goes on without the image, so
                        // the text label still shows.
                        GetIconForApp(ent, ref im);
                        myStackPanel.Children.Add(im);
                    }
                    catch (Exception ex)
                    {
                        TraceMessage.Error("Subscriptions loading image failed:" + ex.ToString());
                    }

                    TextBlock appTextBlock = new TextBlock();
                    appTextBlock.Margin = new Thickness(8, 5, 0, 0);
                    appTextBlock.VerticalAlignment = VerticalAlignment.Top;
                    appTextBlock.FontWeight = FontWeights.Normal;
                    appTextBlock.Text = ent.srvText4Image;
                    appTextBlock.Height = 38;
                    appTextBlock.Width = 72;
                    appTextBlock.TextAlignment = TextAlignment.Left;
                    appTextBlock.TextWrapping = TextWrapping.Wrap;
                    myStackPanel.Children.Add(appTextBlock);
                    btnList[count].Content = myStackPanel;
                    btnList[count].Tag = ent;
                    // With neither label text nor an icon source, the service ID is shown so the
                    // button is not blank.
                    if (appTextBlock.Text.Length == 0 && im.Source == null)
                    {
                        appTextBlock.Text = ent.serviceID;
                    }

                    // Disabled entries stay visible but ignore clicks, and only enabled entries
                    // join the tab order.
                    textList[count].IsHitTestVisible=  !ent.isBtnDisabled ;
                    textList[count].Text = ent.srvTextunderImage;
                    appTextBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
                    btnList[count].IsHitTestVisible = !ent.isBtnDisabled;
                    if (ent.isBtnDisabled == false)
                    {
                        btnList[count].IsTabStop = true;
                    }
                    btnList[count].Click += new RoutedEventHandler(this.appBtn_Click);
                    btnList[count].Visibility = System.Windows.Visibility.Visible;
                    textList[count].Visibility = System.Windows.Visibility.Visible;
                    
                    // Screen-reader name: a single label when both texts match ignoring case,
                    // otherwise both joined with no separator. Example: "Payments" and "Setup"
                    // give "PaymentsSetup".
                    if (String.Compare(appTextBlock.Text, textList[count].Text, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        AutomationProperties.SetName(btnList[count], appTextBlock.Text);
                    }
                    else
                    {
                        AutomationProperties.SetName(btnList[count], appTextBlock.Text + textList[count].Text);
                    }
                    count++;
                    j++;
                }
                catch (Exception ex)
                {
                    // j advances but count does not, so the failed slot is filled by the next
                    // entry.
                    TraceMessage.Error("Subscriptions within loop:" + ex.ToString());
                    j++;
                }        
            }

            // Back shows from the second page on. Forward shows only while entries remain past the
            // six slots: currPtr 5 with 12 entries gives 11 < 12, so it stays visible, while at
            // currPtr 10 it hides.
            if (currPtr >= APP_POSITION)
            {
                this.backBtn.IsEnabled = true;
                this.backBtn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.backBtn.IsEnabled = false;
                this.backBtn.Visibility = System.Windows.Visibility.Hidden;
            }

            if ((currPtr + btnList.Count()) < _homeBaseModel._qbUserInfo.HBEntitlements.Count())
            {
                this.forwardBtn.IsEnabled = true;
                this.forwardBtn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.forwardBtn.IsEnabled = false;
                this.forwardBtn.Visibility = System.Windows.Visibility.Hidden;
            }

            TraceMessage.Info("UpdateSubscriptions Ends ...");
        }

        private void appBtn_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("appBtn_Click Begins ...");
            try
            {
                this.Cursor = Cursors.Wait;
                // Each My Apps button carries its srvMetaData in Tag, set by UpdateSubscriptions.
                // A missing or wrong Tag ends in the catch, which tells the user to check the
                // logs.
                srvMetaData ser = (srvMetaData)(sender as Button).Tag;
                TraceMessage.Info("ServiceId : " + ser.serviceID + "SubTypeId : " + ser.subTypeID);
                // The service and subtype IDs together select the service in the manager.
                srvMgr.SelectService(ser.serviceID, ser.subTypeID);
            }
            catch (Exception ex)
            {
                // Error !
                TraceMessage.Error(" Error in button click : " + ex.Message);
                MessageBox.Show("Failed to process this request. Please view logs for more details.");
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
            TraceMessage.Info("appBtn_Click Ends ...");
        }

        private void UpdateRecommendedSubscriptions()
        {
            TraceMessage.Info("UpdateRecommendedSubscriptions Begins ...");
            // Recommended-row counterpart of UpdateSubscriptions driven by currRecPtr. Buttons are
            // enabled or disabled rather than made hit-test invisible, and no Click handler is
            // attached here. The whole method sits in one try, so an error outside the per-entry
            // catch leaves the paging buttons as they were.
            Button[] btnList = new[] { btnAdd1, btnAdd2, btnAdd3, btnAdd4, btnAdd5, btnAdd6 };
            TextBlock[] textList = new[] { recentitlementLbl1, recentitlementLbl2, recentitlementLbl3, recentitlementLbl4, recentitlementLbl5, recentitlementLbl6 };
            try
            {
                foreach (Button btnItem in btnList)
                {
                    btnItem.Visibility = System.Windows.Visibility.Hidden;
                    btnItem.IsEnabled = true;
                }
                foreach (TextBlock textItem in textList)
                {
                    textItem.Visibility = System.Windows.Visibility.Hidden;
                }

                int count = 0;
                // Same clamp as the My Apps row, applied to currRecPtr.
                while (currRecPtr > _homeBaseModel._qbUserInfo.HBRecommendedEntitlements.Count())
                {
                    currRecPtr = currRecPtr - APP_POSITION;
                }
                int j = currRecPtr;
                while (j < _homeBaseModel._qbUserInfo.HBRecommendedEntitlements.Count() && count < btnList.Count())
                {
                    try
                    {
                        srvMetaData ent = _homeBaseModel._qbUserInfo.HBRecommendedEntitlements[j];
                        btnList[count].Content = "QB Integration Recommended";
                        var myStackPanel = new StackPanel();
                        myStackPanel.Orientation = Orientation.Horizontal;
                        myStackPanel.Margin = new Thickness(2, 2, 2, 2);
                        var im = new Image();
                        im.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        im.VerticalAlignment = VerticalAlignment.Top;
                        im.Height = 38;
                        im.Width = 38;
                        im.Margin = new Thickness(-3, 4, 0, 0);
                        try
                        {
                            this.GetIconForApp(ent, ref im);
                            myStackPanel.Children.Add(im);
                        }
                        catch (Exception ex)
                        {
                            TraceMessage.Error("Image failed " + ex.ToString());
                        }

                        TextBlock appTextBlock = new TextBlock();
                        appTextBlock.Margin = new Thickness(8, 5, 0, 0);
                        appTextBlock.VerticalAlignment = VerticalAlignment.Top;
                        appTextBlock.FontWeight = FontWeights.Normal;
                        appTextBlock.Text = ent.srvText4Image;

                        appTextBlock.Height = 38;
                        appTextBlock.Width = 72;
                        appTextBlock.TextAlignment = TextAlignment.Left;
                        appTextBlock.TextWrapping = TextWrapping.Wrap;
                        myStackPanel.Children.Add(appTextBlock);
                        btnList[count].Content = myStackPanel;
                        btnList[count].Tag = ent;
                        if (appTextBlock.Text.Length == 0 && im.Source == null)
                        {
                            appTextBlock.Text = ent.serviceID;
                        }

                        // Disabled entries show as disabled controls; the button copies the
                        // label's enabled state.
                        textList[count].IsEnabled = ent.isBtnDisabled == false;
                        textList[count].Text = ent.srvTextunderImage;
                        btnList[count].IsEnabled = textList[count].IsEnabled;
                        textList[count].Visibility = System.Windows.Visibility.Visible;
                        btnList[count].Visibility = System.Windows.Visibility.Visible;
                        if (String.Compare(appTextBlock.Text, textList[count].Text, StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            AutomationProperties.SetName(btnList[count], appTextBlock.Text);
                        }
                        else
                        {
                            AutomationProperties.SetName(btnList[count], appTextBlock.Text + textList[count].Text);
                        }
                        count++;
                        j++;
                    }
                    catch (Exception ex)
                    {
                        TraceMessage.Error("Recommended apps loading metadata: " + ex.ToString());
                        // As in the My Apps row, the failed slot is filled by the next entry.
                        j++;
                    }
                }

                // Same paging-button rules as the My Apps row, using currRecPtr and the
                // recommended count.
                if (currRecPtr >= APP_POSITION)
                {
                    this.backWardUnSubBtn.IsEnabled = true;
                    this.backWardUnSubBtn.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.backWardUnSubBtn.IsEnabled = false;
                    this.backWardUnSubBtn.Visibility = System.Windows.Visibility.Hidden;
                }

                if ((currRecPtr + btnList.Count()) < _homeBaseModel._qbUserInfo.HBRecommendedEntitlements.Count())
                {
                    this.forwardUnSubBtn.IsEnabled = true;
                    forwardUnSubBtn.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.forwardUnSubBtn.IsEnabled = false;
                    this.forwardUnSubBtn.Visibility = System.Windows.Visibility.Hidden;
                }

            }
            catch (Exception ex)
            {
                // Error !
                TraceMessage.Error("Recommended Apps " + ex.Message);
            }
            TraceMessage.Info("UpdateRecommendedSubscriptions Ends ...");
        }

        /// <summary>
        /// Cache of remote icons keyed by the icon string, kept for the life of the view. This
        /// class only adds entries, so each remote address is fetched once per view unless its
        /// stored entry is null.
        /// </summary>
        private Dictionary<string, BitmapImage> IconLookupList = new Dictionary<string, BitmapImage>();

        /// <summary>
        /// Sets img.Source from ent.srvIcon. An empty icon string leaves the image without a
        /// source, which lets the caller fall back to showing the service ID.
        /// </summary>
        private void GetIconForApp(srvMetaData ent, ref Image img)
        {
            if (string.IsNullOrEmpty(ent.srvIcon))
            {
                return;
            }
            try
            {
                if (ent.srvIcon.StartsWith("http:") || ent.srvIcon.StartsWith("https:") || ent.srvIcon.StartsWith("www."))
                {
                    BitmapImage bmpImage = null;
                    if (this.IconLookupList.TryGetValue(ent.srvIcon, out bmpImage) == false || bmpImage == null)
                    {
                        bmpImage = new BitmapImage();
                        bmpImage.BeginInit();
                        bmpImage.UriCachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.Default);
                        // OnLoad reads the whole image into memory once loading completes, and the
                        // default request cache policy lets the web cache serve repeat downloads.
                        bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                        bmpImage.UriSource = new Uri(ent.srvIcon, UriKind.RelativeOrAbsolute);
                        bmpImage.EndInit();
                        // Stored only after EndInit returns. A bad address throws before this
                        // point, is logged below, and leaves the image without a source.
                        this.IconLookupList[ent.srvIcon] = bmpImage;
                    }
                    img.Source = bmpImage;
                }
                else
                {
                    img.Source = new BitmapImage(new Uri(ent.srvIcon, UriKind.RelativeOrAbsolute));
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Exception in GetIconForApp while fetching icon from server/ lookUp: " + ex.Message);
            }
        }
        #endregion UI

        private void signInBtn_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("signInBtn_Click Begins ...");
            
            try
            {
                // Runs the command of the state object that matches the manager's state. The view
                // model's state is cast with as, so a mismatched type gives null and a
                // NullReferenceException, which the catch logs.
                IAMLoginState currState = LoginStateFactory.GetStateManager().GetCurrentState();

                if (currState == IAMLoginState.SignedOut)
                {
                    (_homeBaseModel.State as SignOutState).OnSignInCommandExecuted("From HomeBase");
                }
                else if(currState == IAMLoginState.SignOutAnyUser)
                {
                    (_homeBaseModel.State as CatchAllState).OnCatchAllCommandExecuted("From HomeBase");
                }
                else if(currState == IAMLoginState.OfflineAnyUser)
                {
                    (_homeBaseModel.State as OfflineState).OnOfflineDialogCommandExecuted("From HomeBase");
                }
                // Re-reads the state after the command, so the sign-in event is tracked only if
                // the flow left the user signed in.
                if(LoginStateFactory.GetStateManager().GetCurrentState() == IAMLoginState.SignedIn)
                {
                    // tracking SignIn event.
                    ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_SignIn);
                }               
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in sign In Button click in HomeBase " + ex.Message);
            }

            TraceMessage.Info("signInBtn_Click Ends ...");
        }

        // Help Link Click Handler
        private void missingAppsHelpLink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                TraceMessage.Info("missingAppsHelpLink_Click begins");

                // The help topic is looked up by key and run as a host command; failures are only
                // logged.
                m_ProxyQB.ExecQBCommand(ProxyToQB.GetQBHAPId("HAP_COMPANY_MISSING_APPS"));

                TraceMessage.Info("missingAppsHelpLink_Click ends");
            }
            catch (Exception ex)
            {
                TraceMessage.Error("error occurred while loading Help: " + ex.ToString());
            }
        }

        private void registerNowBtn_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("registerNowBtn_Click Begins ...");
            // tracking Register Now click
            ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_RegisterNow);

            m_ProxyQB.ExecQBCommand("qbw:handshakeProcessQBCmd?flow=Registration&isReminder=y");
            TraceMessage.Info("registerNowBtn_Click Ends ...");
        }

        public void SetRegistrationStatus()
        {
            // Only moves the status to ACTIVATED and redraws; while the product is not activated,
            // nothing changes.
            if (m_ProxyQB.IsProductActivated())
            {
                _homeBaseModel._qbUserInfo.MyCompanyInfo.QBRegistration = "ACTIVATED";
                refreshRegUI();
            }
        }

        public void RefreshAppStatus(string serviceId)
        {
            // Requires srvMgr, so it must not be called after Cleanup.
            srvMgr.UpdateService(serviceId);
        }

        /// <summary>
        /// Also called from Image_KeyDown with a null event argument, so this handler must not read
        /// e.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TraceMessage.Info("Company info Edit Begins ...");
            ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_EditWindow);

            m_ProxyQB.ExecQBCommand("qbw:company_info");
            TraceMessage.Info("Company info Edit Ends ...");
        }

        /// <summary>
        /// Returns a screen-coordinate rectangle for ID 1036 or 1037, as the inline comments label
        /// them. Any other ID gives an empty Rect at 0,0. PointToScreen throws
        /// InvalidOperationException when the element is not connected to a PresentationSource, so
        /// call this only while the view is displayed.
        /// </summary>
        public Rect GetFtuRect(int ftuId)
        {
            /// FTU Tooltip - centered to My Apps and Recommended Apps Container UIs
            /// The rectangle coordinates should be retrived in screen coordinates with reference to leftupper corner.
            Rect rect = new Rect();
            // The rectangle starts at ProductInfoBorder's top-left corner and ends at
            // MyAppBorder's bottom-right corner, so it spans both. Example: a top-left of (100,
            // 200) and a bottom-right of (700, 500) give X 100, Y 200, width 600, height 300.
            if (ftuId == 1036)//My Apps FTU tooltip
            {
                Point point = new Point(0, 0);
                point = ProductInfoBorder.PointToScreen(point);
                rect.X = point.X;
                rect.Y = point.Y;
                point.X = MyAppBorder.ActualWidth;
                point.Y = MyAppBorder.ActualHeight;
                point = MyAppBorder.PointToScreen(point);
                rect.Width = point.X - rect.X;
                rect.Height = point.Y - rect.Y;
            }
            else if (ftuId == 1037)//RecommendedApp FTU tooltip
            {
                // Both corners come from RecommendedAppBorder, so the rectangle is exactly that
                // border on screen.
                Point point = new Point(0, 0);
                point = RecommendedAppBorder.PointToScreen(point);
                rect.X = point.X;
                rect.Y = point.Y;
                point.X = RecommendedAppBorder.ActualWidth;
                point.Y = RecommendedAppBorder.ActualHeight;
                point = RecommendedAppBorder.PointToScreen(point);
                rect.Width = point.X - rect.X;
                rect.Height = point.Y - rect.Y;
            }
            return rect;
        }

        private void myAcctBtn_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("myAcctBtn_Click ( for Estore MyAccount) Begins ...");
            ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_ClickMyAcctBtn);
            string urlCommand = string.Empty;
            ManagedCommon.Utils.ProxyToQb pQB = new ManagedCommon.Utils.ProxyToQb();
            try
            {
                    // Non-admins get the message and the method returns; the finally block still
                    // clears the cursor.
                    if (!HBUtil.IsAdmin(true, "My Account", "Sorry, only the QuickBooks Administrator can see this information.\nPlease ask your Admin to sign in for you."))
                    {
                        return;
                    }
                    Mouse.OverrideCursor = Cursors.Wait;
                    

                    // When offline, the else branch shows a local Offline.html from the assembly's
                    // folder through a host command instead.
                    if (QIMWrapper.IsInternetConnectionAvailable())
                    {
                        string sURL = string.Empty;
                        string hydratedURL = string.Empty;
                        QBEnvironment qbEnv = QBEnvironment.CreateQBEnvironment();
                        string h_myAccountIntuitURL = "https://accounts.example/app/selfservice/index.html";
                        string sCAMPsProdURLinConfig = HBUtil.IniReadValue(CAMPS, ESTORE_MY_ACCOUNT_PROD_URL);

                        // Precedence: the built-in address, replaced by a non-empty INI value,
                        // then replaced again by a non-empty environment base URL for
                        // ESTORE_MYACCOUNT.
                        if (!string.IsNullOrEmpty(sCAMPsProdURLinConfig))
                        {
                            h_myAccountIntuitURL = sCAMPsProdURLinConfig;
                        }
                        if (qbEnv != null)
                        {
                            sURL = qbEnv.ReadBaseURLForKey("ESTORE_MYACCOUNT");
                        }
                        if (!string.IsNullOrEmpty(sURL))
                        {
                            h_myAccountIntuitURL = sURL;
                        }
                        string licNumWithoutDash = string.Empty;
                        string sLicNum = QBInformation.GetLicenseKey();
                        if (!string.IsNullOrEmpty(sLicNum))
                        {
                            // Dashes are stripped and the key is appended as the LK query value,
                            // e.g. 1234-5678 becomes ?LK=12345678. With no key, the URL gets no
                            // query.
                            licNumWithoutDash = sLicNum.Replace("-", "");
                        }

                        if (!string.IsNullOrEmpty(licNumWithoutDash))
                        {
                            h_myAccountIntuitURL = h_myAccountIntuitURL + "?LK=" + licNumWithoutDash;
                        }

                        // The hydrated URL is preferred; an empty result falls back to the plain
                        // URL, so the page still opens.
                        hydratedURL = Hydration.GetHydrationURLFromIAMOAuth2(h_myAccountIntuitURL);

                        if (!string.IsNullOrEmpty(hydratedURL))
                        {
                            pQB.LaunchQBInternalBrowser(hydratedURL, "");
                        }
                        else
                        {
                            pQB.LaunchQBInternalBrowser(h_myAccountIntuitURL, "");
                        }
                    }
                    else
                    {
                        string assemblypath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
                        urlCommand = "qbw:appcardbrowser?url=" + string.Format("{0}/HomeBase/Common/resources/Offline.html", assemblypath);
                        pQB.ProcessQBCommand(urlCommand, false);
                    }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in My Account Link click in HomeBase " + ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            TraceMessage.Info("myAcctBtn_Click ( for Estore MyAccount) Ends ...");
        }

        private void seeOwnerBtn_Click(object sender, RoutedEventArgs e)
        {
            TraceMessage.Info("seeOwnerBtn_Click ( for product owner) Begins ...");
            try
            {
                ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_ClickViewOwner);
                Mouse.OverrideCursor = Cursors.Wait;

                // Each check short-circuits. When online, the offline dialog is skipped; otherwise
                // the flow continues only if ShowOfflineDialog returns true. The service check
                // below works the same way with ShowServerDownDialog.
                if (LeftNavigationPane.MyApplications.Model.QIMWrapper.IsInternetConnectionAvailable() || _homeBaseModel.State.ShowOfflineDialog())
                {
                    if (LeftNavigationPane.MyApplications.Model.QIMWrapper.IsIPPUp() || _homeBaseModel.State.ShowServerDownDialog())
                    {

                        bool success = true;
                        // Offline with a user needs a fresh sign-in first. If it fails, owner info
                        // is not loaded and the display stays as it was.
                        if (_homeBaseModel.State.CurrentState == IAMLoginState.OfflineWithUser)
                        {
                            if (LeftNavigationPane.MyApplications.Model.QIMWrapper.CallSignIn())
                            {
                                LeftNavigationPane.MyApplications.Model.QIMWrapper.LoadIPPCredentials();
                                _homeBaseModel.State.HandleState();
                            }
                            else
                            {
                                success = false;
                            }
                        }

                        if (success == true)
                        {
                            // Loads owner details, then refreshRegUI shows the name or, if it is
                            // still empty, the see-owner button again.
                            _homeBaseModel.initializeOwnerInfo();
                            refreshRegUI();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in view Owner Button click in HomeBase " + ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
            TraceMessage.Info("seeOwnerBtn_Click ( for product owner) Ends ...");
        }

        public void SyncGrantIfRequired()
        {
            // The integrator is created on the calling thread and handed to the worker as its
            // argument. No condition is checked here, so every call starts an update.
            IUSIntegrator.IUSIntegratorClass IUSIntegratorObj = IUSIntegrator.IUSIntegratorClass.CreateIUSIntegrator(false);
            // Need to run UpdateGrant in a worker thread.
            BackgroundWorker workerThread = new BackgroundWorker();
            // No completion handler is attached, so results reach only the trace log.
            workerThread.DoWork += new System.ComponentModel.DoWorkEventHandler(UpdateGrant);
            workerThread.RunWorkerAsync(IUSIntegratorObj);
            
        }

        /// <summary>
        /// Updates the signed-in user's grant on the company's realm
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateGrant(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A null or wrong-type argument skips the update without any trace.
                IUSIntegrator.IUSIntegratorClass iusInteg = e.Argument as IUSIntegrator.IUSIntegratorClass;
                if (null != iusInteg)
                {
                    // The OAuth2 header is built for the signed-in user name before UpdateGrant is
                    // called. A false result or an exception is traced only as a warning.
                    WebHeaderCollection header = IUSHelper.GetOAuth2Header(new IUSOptions(QIMWrapper.GetSignedInUserName(), false, null));
                    iusInteg.setOAuth2Headers(header);
                    if (!iusInteg.UpdateGrant())
                    {
                        TraceMessage.Warning("UpdateGrant failed");
                    }
                }
            }
            catch (Exception ex)
            {
                TraceMessage.Warning(ex.Message);
            }
        }

        private void Image_KeyDown(object sender, KeyEventArgs e)
        {
            // Space and Enter give keyboard users the same action as clicking the company image.
            if (e.Key == Key.Space || e.Key == Key.Return)
            {
                Image_MouseLeftButtonDown(sender, null);
            }
        }

        #region SUSI

        private void manageAcctBtn_Click(object sender, RoutedEventArgs e)
        {

            TraceMessage.Info("manageAcctBtn_Click ( for Estore MyAccount) Begins ...");
            ProxyToQB.TrackQBHomeBaseEvents(HomeBaseTrackingCode.QB_HB_ClickMyAcctBtn);
            string urlCommand = string.Empty;
            ManagedCommon.Utils.ProxyToQb pQB = new ManagedCommon.Utils.ProxyToQb();

            try
            {
                    // Same flow as myAcctBtn_Click: tracking code, admin check, URL precedence,
                    // license-key query and offline page. Keep the two in step when either one
                    // changes.
                    if (!HBUtil.IsAdmin(true, "My Account",
                            "Sorry, only the QuickBooks Administrator can see this information.\nPlease ask your Admin to sign in for you."))
                    {
                        return;
                    }
                    Mouse.OverrideCursor = Cursors.Wait;

                    if (QIMWrapper.IsInternetConnectionAvailable())
                    {
                        string sURL = string.Empty;
                        string hydratedURL = string.Empty;
                        QBEnvironment qbEnv = QBEnvironment.CreateQBEnvironment();
                        string h_myAccountIntuitURL = "https://accounts.example/app/selfservice/index.html";
                        string sCAMPsProdURLinConfig = HBUtil.IniReadValue(CAMPS, ESTORE_MY_ACCOUNT_PROD_URL);

                        if (!String.IsNullOrEmpty(sCAMPsProdURLinConfig))
                        {
                            h_myAccountIntuitURL = sCAMPsProdURLinConfig;
                        }

                        if (qbEnv != null)
                        {
                                sURL = qbEnv.ReadBaseURLForKey("ESTORE_MYACCOUNT");
                        }

                        if (!String.IsNullOrEmpty(sURL))
                        {
                            h_myAccountIntuitURL = sURL;
                        }

                        string licNumWithoutDash = string.Empty;
                        string sLicNum = DataSyncUtils.QBInformation.GetLicenseKey();
                        if (!string.IsNullOrEmpty(sLicNum))
                        {
                            licNumWithoutDash = sLicNum.Replace("-", "");
                        }
                        if (!string.IsNullOrEmpty(licNumWithoutDash))
                        {
                            h_myAccountIntuitURL = h_myAccountIntuitURL + "?LK=" + licNumWithoutDash;
                        }

                        // As in myAcctBtn_Click, the hydrated URL is preferred and an empty result
                        // falls back to the plain one.
                        hydratedURL = IPPLogin.Utils.Hydration.Hydration.GetHydrationURLFromIAMOAuth2(h_myAccountIntuitURL);

                        if (!string.IsNullOrEmpty(hydratedURL))
                        {
                            pQB.LaunchQBInternalBrowser(hydratedURL, "");
                        }
                        else
                        {
                            pQB.LaunchQBInternalBrowser(h_myAccountIntuitURL, "");
                        }
                    }
                    else
                    {
                        // The offline page path is built from the executing assembly's CodeBase
                        // directory, the same way as in myAcctBtn_Click.
                        string assemblypath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
                        urlCommand = "qbw:appcardbrowser?url=" + string.Format("{0}/HomeBase/Common/resources/Offline.html", assemblypath);
                        pQB.ProcessQBCommand(urlCommand, false);
                    }
            }
            catch (Exception ex)
            {
                TraceMessage.Error("Error in My Account Link click in HomeBase " + ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            TraceMessage.Info("manageAcctBtn_Click ( for Estore MyAccount) Ends ...");
        }
        #endregion SUSI

    }

}
