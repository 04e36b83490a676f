namespace Kontur.Elba.Mobile.Core.Business
{
    /// <summary>
    /// The platform clipboard, holding plain text.
    /// </summary>
    public interface IClipboard
    {
        void PutString(string text);

        string GetString();
    }
}
