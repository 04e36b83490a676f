namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    /// <summary>
    /// iPhone screen size class that shortens the money list filter caption; Other leaves it whole.
    /// </summary>
    public enum IphoneVersion
    {
        Other,
        Iphone5,
        Iphone7
    }
}
