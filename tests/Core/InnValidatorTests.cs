using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Xunit;

namespace Tests.Core
{
    public class InnValidatorTests
    {
        /// <summary>
        /// An entrepreneur's INN has 12 digits, a company's 10, and the check digits must match;
        /// an empty value is an error unless it is allowed. A null error means the INN passes.
        /// </summary>
        [Theory]
        [InlineData(MobileLegalFormType.Person, false, "", "ИНН необходимо заполнить")]
        [InlineData(MobileLegalFormType.Person, true, "", null)]
        [InlineData(MobileLegalFormType.Person, false, "7707083893", "ИНН должен состоять из 12 символов")]
        [InlineData(MobileLegalFormType.LegalFirm, false, "500100732259", "ИНН должен состоять из 10 символов")]
        [InlineData(MobileLegalFormType.Person, false, "500100732250", "ИНН указан неверно, исправьте его")]
        [InlineData(MobileLegalFormType.LegalFirm, false, "7707083890", "ИНН указан неверно, исправьте его")]
        [InlineData(MobileLegalFormType.Person, false, "500100732259", null)]
        [InlineData(MobileLegalFormType.LegalFirm, false, "7707083893", null)]
        public void Validate(MobileLegalFormType legalForm, bool allowEmpty, string inn, string expectedError)
        {
            var result = new InnValidator(legalForm, allowEmpty).Validate(inn);

            Assert.Equal(expectedError != null, result.IsError);
            if (expectedError != null)
                Assert.Equal(new[] { expectedError }, result.Descriptions);
        }
    }
}
