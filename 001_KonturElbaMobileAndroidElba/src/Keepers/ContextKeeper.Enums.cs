/*
 * Two enums with fixed numeric values. ContextGet names the purpose a context is requested for,
 * such as ShowDialog; ContextSave names the kind of component being stored.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Keepers
{
    public enum ContextGet
    {
        UIAction = 0,
        NonUIAction = 1,
        ShowDialog = 2,
        StartActivity = 3,
        LayoutInflation = 4,
        StartService = 5,
        BindService = 6,
        SendBroadcast = 7,
        RegisterReceiver = 8,
        LoadResourceValues = 9
    }

    public enum ContextSave
    {
        Activity = 0,
        Service = 1,
        ContentProvider = 2,
        BroadcastReceiver = 3
    }
}
