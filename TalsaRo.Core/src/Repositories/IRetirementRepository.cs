using TalsaRo.Core.Entities;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Repositories
{
    public interface IRetirementRepository : IRepository<Retirement>
    {
    }
}
