namespace Kontur.Elba.Mobile.Core.DomainModel.Documents
{
    /// <summary>
    /// The file format a printed document is shared in.
    /// </summary>
    public enum FileExtension
    {
        pdf,
        Pdf = pdf,
        docx,
        Doc = docx,
    }
}
