using System;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Xunit;

namespace Tests.Core
{
    /// <summary>The rules the document jobs rest on: numbers and item sums (the free limit: DocumentServiceTests).</summary>
    public class DocumentsTests
    {
        private static readonly DateTime ThisYear = new DateTime(2025, 6, 10);

        /// <summary>
        /// A number is refused only when another document of the same type has it in the same calendar year; the
        /// message names the type in its gender. The document itself, other types, other years and incoming
        /// documents pass, as does an empty number (left to its own check).
        /// </summary>
        [Theory]
        [InlineData(MobileDocumentType.Bill, "7", 2025, false, "Счёт с таким номером в этом году уже создан")]
        [InlineData(MobileDocumentType.DeliveryNote, "7", 2025, false, "Накладная с таким номером в этом году уже создана")]
        [InlineData(MobileDocumentType.Bill, "7", 2025, true, null)]
        [InlineData(MobileDocumentType.Bill, "8", 2025, false, null)]
        [InlineData(MobileDocumentType.Bill, "7", 2024, false, null)]
        [InlineData(MobileDocumentType.Act, "7", 2025, false, null)]
        [InlineData(MobileDocumentType.IncomingBill, "7", 2025, false, null)]
        [InlineData(MobileDocumentType.Bill, "", 2025, false, null)]
        public void NumberIsUniquePerTypeAndYear(MobileDocumentType type, string number, int year, bool sameDocument, string error)
        {
            var scope = Scope();
            var existing = new Document { Id = Guid.NewGuid(), Type = type == MobileDocumentType.Act ? MobileDocumentType.Bill : type, Number = "7", Date = ThisYear };
            scope.Save(existing);
            var validated = new Document { Id = sameDocument ? existing.Id : Guid.NewGuid(), Type = type, Date = new DateTime(year, 12, 31, 23, 59, 0) };

            var result = new UniqueNumberValidator(scope, validated).Validate(number);

            Assert.Equal(error != null, result.IsError);
            if (error != null)
                Assert.Equal(error, Assert.Single(result.Descriptions));
        }

        /// <summary>
        /// A new document gets the number after the last one of its type made this year, skipping numbers taken and
        /// keeping a prefix; other types and other years do not count.
        /// </summary>
        [Fact]
        public void NewDocumentTakesTheNextFreeNumberOfItsTypeThisYear()
        {
            var scope = Scope();
            var now = DateTime.Now;
            void Add(MobileDocumentType type, string number, DateTime date, int minute) =>
                scope.Save(new Document { Id = Guid.NewGuid(), Type = type, Number = number, Date = date, Created = now.Date.AddMinutes(minute) });
            Add(MobileDocumentType.Bill, "А-9", now, 1);
            Add(MobileDocumentType.Bill, "А-10", now, 2);
            Add(MobileDocumentType.Bill, "А-12", now, 3);
            Add(MobileDocumentType.Bill, "А-11", now, 4);
            Add(MobileDocumentType.Act, "40", now, 5);
            Add(MobileDocumentType.Bill, "90", now.AddYears(-1), 6);
            var generator = new DocumentNumberGenerator(scope, new NumberGenerator(new DateTimeService()));

            Assert.Equal("А-13", generator.Generate(MobileDocumentType.Bill));
            Assert.Equal("1", generator.Generate(MobileDocumentType.Contract));
        }

        /// <summary>
        /// An item's sum: price times quantity (none counts as one) less the discount percent; a document with VAT
        /// adds the rate to a net price and keeps a price that includes it; without VAT the rate is ignored. Net and
        /// VAT are rounded to kopecks each.
        /// </summary>
        [Theory]
        [InlineData(MobileNdsRate.Nds20, false, false, "1500", "2", null, "3000")]
        [InlineData(MobileNdsRate.Nds20, false, false, "1500", null, null, "1500")]
        [InlineData(MobileNdsRate.Nds20, false, false, "1000", "3", "10", "2700")]
        [InlineData(MobileNdsRate.Nds20, true, false, "100", "3", "10", "324")]
        [InlineData(MobileNdsRate.Nds20, true, true, "120", "3", null, "360")]
        [InlineData(MobileNdsRate.Nds10, true, false, "0.33", "3", null, "1.09")]
        [InlineData(MobileNdsRate.Nds20, true, false, null, "3", null, null)]
        public void ItemSum(MobileNdsRate rate, bool documentWithNds, bool priceWithNds, string price, string quantity, string discount, string expected)
        {
            decimal? Parse(string value) => value == null ? (decimal?)null : decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

            Assert.Equal(Parse(expected), DocumentExtensions.CalcSum(rate, documentWithNds, priceWithNds, Parse(price), Parse(quantity), Parse(discount)));
        }

        /// <summary>
        /// Offline unit suggestions hold the units of saved items beside the standard ones; a unit the user hides is
        /// no longer offered.
        /// </summary>
        [Fact]
        public void HiddenUnitIsNoLongerSuggestedOffline()
        {
            var units = new UnitNameIndexRepository(new DictionaryKeyValueStorage(), null);
            units.CreateIndex(new ChangedDataAdaptedToFTS
            {
                DocumentItems = new[] { new DocumentItem { UnitName = "Упак.", UnitNameSearchIndex = "упак." } }
            });

            units.DeleteIndex("шт.");

            Assert.Contains("упак.", units.GetUnitNames(""));
            Assert.DoesNotContain("шт.", units.GetUnitNames(""));
        }

        /// <summary>
        /// A documents filter saved before any list has loaded the filters (the dashboard's "bills needing
        /// attention") is the one the list then reads.
        /// </summary>
        [Fact]
        public void FilterSavedBeforeTheListLoadsItIsKept()
        {
            var context = new FixedOrganizationContext(Guid.NewGuid());
            var scope = new OrganizationScope(new InMemoryDatabase(), context);

            new FilterRepository(scope, context, null).Save(DocumentListFilterData.CreateEmpty(DocumentsQuerieMode.Outcoming).ChangeAttention(true));

            var list = new FilterRepository(scope, context, null);
            list.InitFilterData();
            Assert.True(list.GetDocumentsFilters(DocumentsQuerieMode.Outcoming).NeedAttention);
        }

        private static OrganizationScope Scope()
        {
            return new OrganizationScope(new InMemoryDatabase(), new FixedOrganizationContext(Guid.NewGuid()));
        }
    }
}
