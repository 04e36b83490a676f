/*
 * Hands out new builders for alerts, menus, wait windows, date pickers and multiple image
 * selection.
 */
namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    public interface IDialogs
    {
        AlertBuilder NewAlert();

        MenuBuilder NewMenu();

        WaitWindowBuilder NewWaitWindow();

        DatePickerBuilder NewDatePicker();

        ImagesMultiselectBuilder NewImagesMultiselect();
    }
}
