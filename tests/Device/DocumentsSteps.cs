using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using StubServer;
using Xunit;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>The steps of the document tests: a logged-in user on the main screen, a contractor of the organization, a bill with its items.</summary>
    internal static class DocumentsSteps
    {
        /// <summary>An account with one organization logs in and goes through the first run to the dashboard; returns the organization's id.</summary>
        public static Guid LogInToDashboard(DeviceRunner.Device device, string email)
        {
            var organizationId = AddAccount(device.Server, email);
            LogInToMainScreen(device, email);
            return organizationId;
        }

        /// <summary>A contractor saved on the stand-in, as if made on the web; the app gets it by its next sync.</summary>
        public static Guid AddContractor(BackendServer server, Guid organizationId, string name, string email = null)
        {
            lock (server.State)
            {
                var contractor = new MobileContractor { Id = Guid.NewGuid(), OrganizationId = organizationId, Name = name, Email = email, Inn = "6600000001" };
                server.State.Entities.Contractors.Save(organizationId, contractor);
                return contractor.Id;
            }
        }

        /// <summary>In the editor on the screen: adds an item by the item editor (name and unit typed into their hint lists); returns the editor's screen.</summary>
        public static string AddItem(DeviceRunner.Device device, string name, string quantity, string unit, string price)
        {
            device.Do("tap edit_document_add_item_button");
            device.Do("type edit_document_item_name " + name);
            device.Do("type control_autocomplete_editText " + name);
            device.Do("menu menu_select");
            device.Do("type edit_document_item_count_input " + quantity);
            device.Do("type edit_document_item_units " + unit);
            device.Do("type control_autocomplete_editText " + unit);
            Assert.DoesNotContain("edit_document_item_autocomplete", device.Do("menu menu_select"));
            device.Do("type edit_document_item_price_input " + price);
            return device.Do("menu menu_save");
        }

        /// <summary>From the dashboard: a new bill with two items, saved; returns the detail screen.</summary>
        public static string CreateBill(DeviceRunner.Device device)
        {
            device.Do("tap rlDashboardFragment");
            device.Do("tap FloatActionButton2");
            device.Do("tap bill_clickable_fab");
            AddItem(device, "Консультация", "2", "час", "1500");
            AddItem(device, "Договор поставки", "1", "шт", "2000");
            device.Do("menu menu_save");
            return device.Do("wait");
        }
    }
}
