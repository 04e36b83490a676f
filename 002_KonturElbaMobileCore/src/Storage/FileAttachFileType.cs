namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// Kinds of file a user may attach.
    /// </summary>
    public enum FileAttachFileType
    {
        Images,
        Pdf,
        Doc,
        Archives,

        Image = Images,
        Document = Pdf,
        MsWord = Doc,
        Archive = Archives
    }
}
