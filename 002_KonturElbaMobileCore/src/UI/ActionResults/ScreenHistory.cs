namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    /// <summary>
    /// How the screen stack changes when a screen is opened.
    /// </summary>
    public enum ScreenHistory
    {
        /// <summary>The new screen goes on top of the current one.</summary>
        Push,
        Default = Push,
        None = Push,
        Normal = Push,
        Include = Push,
        First = Push,
        Last = Push,
        NoHistory = Push,
        Separate = Push,

        /// <summary>The current screen is closed and the new one takes its place.</summary>
        SkipMyself,
        SkipCurrentScreen = SkipMyself,
        RemoveLast = SkipMyself,
        RemoveMe = SkipMyself,
        ChangeCurrent = SkipMyself,
        Replace = SkipMyself,

        /// <summary>Pushed, and kept out of the list of recent tasks.</summary>
        PushAndRemoveFromRecent,
        ClearHistoryRootWithOutRestart = PushAndRemoveFromRecent,

        /// <summary>The whole stack is cleared and the new screen becomes its root.</summary>
        Reset,
        ClearHistoryRoot = Reset,
        ClearStack = Reset,
        RemovePrevious = Reset,

        Save,
    }
}
