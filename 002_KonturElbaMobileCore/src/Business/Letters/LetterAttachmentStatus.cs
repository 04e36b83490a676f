namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    /// <summary>
    /// Download state of a letter attachment. An attachment waits until its download starts; while
    /// it is updating it must not be displayed, once updated it can be.
    /// </summary>
    public enum LetterAttachmentStatus
    {
        Waiting,
        Updating,
        MustNotDisplay = Updating,
        Updated,
        CanDisplay = Updated
    }
}
