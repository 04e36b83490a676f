namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    /// <summary>
    /// A model that defines the validation rules of its screen.
    /// </summary>
    public interface IDefineValidation
    {
        void Define(ValidationRules validationRules);
    }
}
