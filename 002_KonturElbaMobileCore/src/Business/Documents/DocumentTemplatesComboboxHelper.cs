/*
 * Holds one mutable static HTML string containing a single link anchor, followed by plain text.
 */
namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public static class DocumentTemplatesComboboxHelper
    {
        public static string FooterTextHTML = "<a href='#'>Добавьте свои шаблоны в браузере</a>, если стандартные документы Эльбы вам не подходят";
    }
}
