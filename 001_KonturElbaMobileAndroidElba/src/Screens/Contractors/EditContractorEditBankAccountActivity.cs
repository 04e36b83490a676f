/*
 * Bank account edit screen for contractors. All of its behaviour comes from
 * BaseEditBankAccountActivity, specialised with EditContractorBankAccountViewModel, and it resizes
 * for the keyboard.
 */
using System.Runtime.Remoting;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Requisites;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]
    public class EditContractorEditBankAccountActivity : 
    BaseEditBankAccountActivity<EditContractorBankAccountViewModel>
    {
        
    }
}
