/*
 * Stores ClientTransaction entries and lists pending ones. It also keeps a nullable
 * last-synchronization time that can be read, set or cleared with null.
 */
using System;
using System.Collections.Generic;

namespace TalsaRo.Core.Infrastructure.Transactions
{
    public interface IClientTransactionRepository
    {
        DateTime? GetLastSynchronization();

        void SetLastSynchronization(DateTime? lastSynchronization);

        void Add(ClientTransaction transaction);

        IList<ClientTransaction> FindPending();
    }
}
