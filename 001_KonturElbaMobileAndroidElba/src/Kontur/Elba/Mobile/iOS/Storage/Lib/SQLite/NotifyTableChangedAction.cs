 /*
  * Three kinds of table change: insert, update and delete, numbered 0 to 2.
  */
 namespace Kontur.Elba.Mobile.iOS.Storage.Lib.SQLite
{
    public enum NotifyTableChangedAction
    {
        Insert,
        Update,
        Delete
    }
}
