/*
 * A transaction that also holds the entity it concerns. The key and the type go to the base class,
 * which alone decides equality, so the entity plays no part in comparisons.
 */
using TalsaRo.Core.DomainBase;
using TalsaRo.Core.Infrastructure.RepositoryFramework;

namespace TalsaRo.Core.Infrastructure.Transactions
{
    public class ClientTransaction : Transaction
    {
        private IEntity entity;

        public ClientTransaction(object key, TransactionType type, IEntity entity)
            : base(key, type)
        {
            this.entity = entity;
        }


        public IEntity Entity
        {
            get { return this.entity; }
        }
    }
}
