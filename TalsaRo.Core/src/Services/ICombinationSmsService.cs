namespace TalsaRo.Core.Services
{
    /// <summary>
    /// Combinations listed for promotional SMS.
    /// </summary>
    public interface ICombinationSmsService : ICombinationService
    {
    }
}
