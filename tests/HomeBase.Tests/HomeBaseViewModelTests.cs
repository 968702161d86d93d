/*
 * Checks that the home-base view model shows the registration and company details read from
 * QuickBooks, and that signing in from the signed-out state runs the view model's state-change
 * callback exactly once.
 */
using HBUI.Model;
using HBUI.ViewModel;
using LeftNavigationPane.MyApplications.Model;
using LeftNavigationPane.MyApplications.ViewModel;
using System;
using Xunit;

namespace HomeBase.Tests
{
    public class HomeBaseViewModelTests
    {
        [Fact]
        public void ShowsTheRegistrationAndTheCompanyFromQuickBooks()
        {
            MyCompanyInfo info = HomeBaseViewModel.Instance._qbUserInfo.MyCompanyInfo;
            Assert.Equal("NOT ACTIVATED", info.QBRegistration);
            Assert.Equal("1234-5678-9012-345", info.LicenseNumber);
            Assert.Equal("Green Valley Landscaping", info.CompanyName);
            // The company address starts with the company name, while the legal address omits it
            // and ends with the country; both join their lines with Environment.NewLine.
            Assert.Equal(string.Join(Environment.NewLine, "Green Valley Landscaping", "120 Orchard Road", "Springfield, OR 97477"), info.CompanyAddress);
            Assert.Equal(string.Join(Environment.NewLine, "120 Orchard Road", "Springfield, OR 97477", "US"), info.LegalAddress);
            Assert.Equal("Form 1065 (Partnership)", info.IncomeTaxForm);
            Assert.Equal("Dana Reyes", info.PayrollContact);
        }

        [Fact]
        public void SignInReachesThePageThroughTheStateChange()
        {
            HomeBaseViewModel homeBase = HomeBaseViewModel.Instance;
            // Signing out first makes the manager's current state the signed-out one, so the
            // factory returns a SignOutState and the cast below holds.
            QIMWrapper.SignOut();
            int changes = 0;
            homeBase.m_StateChange = () => changes++;
            homeBase.State = LoginStateFactory.GetInstance(homeBase, LoginStateFactory.GetStateManager().GetCurrentState());
            ((SignOutState)homeBase.State).OnSignInCommandExecuted("From HomeBase");
            Assert.Equal(1, changes);
            Assert.Equal(IAMLoginState.SignedIn, LoginStateFactory.GetStateManager().GetCurrentState());
            // The view model is a shared singleton, so the callback is cleared to stop later state
            // changes from calling this test's counter.
            homeBase.m_StateChange = null;
        }
    }
}
