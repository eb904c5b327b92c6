/*
 * Submits a RegistrationInputRecord asynchronously and returns the RegistrationApiResult.
 */
using TalsaRo.Core.Infrastructure;
using TalsaRo.Core.NavigationEntities;
using System.Threading.Tasks;

namespace TalsaRo.Core.RestApi.Registration
{
    public interface IRegistrationService
    {
        Task<RegistrationApiResult> GetRegistrationAsyn(RegistrationInputRecord registrationInput);
    }
}
