// Stand-in for QuickBooks' ManagedCommon StateCommandWrapper: the signed-in user's name for the
// view, and sign-out through the sign-in state machine stand-in.
using LeftNavigationPane.MyApplications.Model;
using LeftNavigationPane.MyApplications.ViewModel;
using System.ComponentModel;

namespace ManagedCommon.Utils.CommandWrappers
{
    public class StateCommandWrapper : INotifyPropertyChanged
    {
        public LoginState _stateVal;

        public event PropertyChangedEventHandler PropertyChanged;

        public string SignedInUserName { get; private set; }

        public bool IsDifferentUser()
        {
            return QIMWrapper.GetSignedInUserName() != SignedInUserName;
        }

        public void refreshSignedInUserName()
        {
            SignedInUserName = QIMWrapper.GetSignedInUserName();
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("SignedInUserName"));
            }
        }

        public void SignOut()
        {
            QIMWrapper.SignOut();
            if (_stateVal != null)
            {
                _stateVal.HandleState();
            }
        }
    }
}
