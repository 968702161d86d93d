// Stand-in for QuickBooks' LeftNavigationPane sign-in state machine and its QIMWrapper. Signing
// in and out goes through the IPPLogin stand-in; no dialog is shown.
using IPPLogin;

namespace LeftNavigationPane.MyApplications.Model
{
    public enum IAMLoginState
    {
        SignedOut,
        SignedIn,
        SignOutAnyUser,
        OfflineAnyUser,
        OfflineWithUser
    }

    public static class QIMWrapper
    {
        /// <summary>Settings: the stand-in user, the connection and Intuit's servers.</summary>
        public static string UserName = "owner@example.com";
        public static bool InternetConnectionAvailable = true;
        public static bool IPPUp = true;

        public static string GetSignedInUserName()
        {
            return SignedInUser.Name;
        }

        public static bool IsInternetConnectionAvailable()
        {
            return InternetConnectionAvailable;
        }

        public static bool IsIPPUp()
        {
            return IPPUp;
        }

        public static bool CallSignIn()
        {
            if (!InternetConnectionAvailable || !IPPUp)
            {
                return false;
            }
            SignedInUser.SignIn(UserName);
            return true;
        }

        // The stand-in's credentials are in memory once signed in: nothing to load.
        public static void LoadIPPCredentials()
        {
        }

        public static void SignOut()
        {
            SignedInUser.SignOut();
        }
    }
}

namespace LeftNavigationPane.MyApplications.ViewModel
{
    using LeftNavigationPane.MyApplications.Model;

    /// <summary>Told by the state machine when the sign-in state changes.</summary>
    public interface ILoginStateOwner
    {
        void OnLoginStateChanged();
    }

    public class LoginStateManager
    {
        public IAMLoginState GetCurrentState()
        {
            bool signedIn = !string.IsNullOrEmpty(QIMWrapper.GetSignedInUserName());
            if (!QIMWrapper.IsInternetConnectionAvailable())
            {
                return signedIn ? IAMLoginState.OfflineWithUser : IAMLoginState.OfflineAnyUser;
            }
            return signedIn ? IAMLoginState.SignedIn : IAMLoginState.SignedOut;
        }
    }

    public static class LoginStateFactory
    {
        private static readonly LoginStateManager manager = new LoginStateManager();

        public static LoginStateManager GetStateManager()
        {
            return manager;
        }

        public static LoginState GetInstance(ILoginStateOwner owner, IAMLoginState state)
        {
            switch (state)
            {
                case IAMLoginState.SignedOut:
                    return new SignOutState(owner);
                case IAMLoginState.SignOutAnyUser:
                    return new CatchAllState(owner);
                case IAMLoginState.OfflineAnyUser:
                    return new OfflineState(owner, state);
                default:
                    return new LoginState(owner, state);
            }
        }
    }

    public class LoginState
    {
        private readonly ILoginStateOwner owner;

        public LoginState(ILoginStateOwner owner, IAMLoginState state)
        {
            this.owner = owner;
            CurrentState = state;
        }

        public IAMLoginState CurrentState { get; private set; }

        public bool ShowOfflineDialog()
        {
            return false;
        }

        public bool ShowServerDownDialog()
        {
            return false;
        }

        /// <summary>Tells the owner when the state has moved away from this one.</summary>
        public void HandleState()
        {
            if (LoginStateFactory.GetStateManager().GetCurrentState() != CurrentState && owner != null)
            {
                owner.OnLoginStateChanged();
            }
        }

        protected void SignIn()
        {
            QIMWrapper.CallSignIn();
            HandleState();
        }
    }

    public class SignOutState : LoginState
    {
        public SignOutState(ILoginStateOwner owner) : base(owner, IAMLoginState.SignedOut)
        {
        }

        public void OnSignInCommandExecuted(string source)
        {
            SignIn();
        }
    }

    public class CatchAllState : LoginState
    {
        public CatchAllState(ILoginStateOwner owner) : base(owner, IAMLoginState.SignOutAnyUser)
        {
        }

        public void OnCatchAllCommandExecuted(string source)
        {
            SignIn();
        }
    }

    public class OfflineState : LoginState
    {
        public OfflineState(ILoginStateOwner owner, IAMLoginState state) : base(owner, state)
        {
        }

        public void OnOfflineDialogCommandExecuted(string source)
        {
            SignIn();
        }
    }
}
