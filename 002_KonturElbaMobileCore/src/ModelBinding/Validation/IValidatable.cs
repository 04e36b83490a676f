namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    /// <summary>
    /// A control that can show the validation result of the value bound to it.
    /// </summary>
    public interface IValidatable
    {
        void SetValidationResult(ValidationResult result);
    }
}
