/*
 * Untyped marker interface plus the typed validator returning ValidationResult.
 */
namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    public interface IValidator
    {
    }

    public interface IValidator<T> : IValidator
    {
        ValidationResult Validate(T value);
    }
}
