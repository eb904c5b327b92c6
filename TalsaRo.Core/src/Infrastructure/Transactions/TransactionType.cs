/*
 * Kind of change a transaction records; Insert is pinned to 0, so Update and Delete take 1 and 2.
 */
namespace TalsaRo.Core.Infrastructure.Transactions
{
    public enum TransactionType
    {
        Insert=0,
        Update,
        Delete,

    }
}
