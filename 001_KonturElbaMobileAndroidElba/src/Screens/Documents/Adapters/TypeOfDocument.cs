namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters
{
    /// <summary>
    /// Where a recognition row stands in its group of the documents list, which decides its bold
    /// dividers: first, last, both (the only row) or neither.
    /// </summary>
    public enum TypeOfDocument
    {
        FirstRecognition,
        LastRecognition,
        FirstLastRecognition,
        DefaultRecognition
    }
}
