/*
 * Base for transactions that carry an Id and a TransactionType. Equality rests on the Id alone:
 * Equals defers to ==, which compares the Ids by value, and GetHashCode hashes the same Id, so two
 * equal transactions also share a hash code.
 */
using System;

namespace TalsaRo.Core.Infrastructure.Transactions
{
    public abstract class Transaction
    {
        private object id;
        private TransactionType type;

        protected Transaction(object id, TransactionType type)
        {
            // A null key is replaced by a fresh Guid, so a transaction built without a key still
            // gets a unique, non-null Id.
            this.Id = id;
            if (this.Id == null)
                this.Id = Guid.NewGuid();
            this.type = type;
        }

        public TransactionType Type
        {
            get { return this.type; }
        }

        public object Id
        {
            get { return id; }
            set { id = value; }
        }

        public override bool Equals(object transaction)
        {
            if (transaction == null)
                return false;
            if (!(transaction is Transaction))
                return false;

            // Type is never compared. Two transactions with Id 5, one of type Insert and one of
            // type Delete, are equal.
            return (this == (Transaction)transaction);
        }

        public static bool operator == (Transaction base1, Transaction base2)
        {
            if (((object)base1) == null && ((object)base2) == null)
                return true;
            if (((object)base1) == null || ((object)base2) == null)
                return false;

            // Ids are compared by value, so two boxed Guids with the same value match.
            if (!object.Equals(base1.Id, base2.Id))
                return false;

            return true;
        }

        public static bool operator != (Transaction base1, Transaction base2)
        {
            return !(base1 == base2);
        }

        public override int GetHashCode()
        {
            // This hashes the same value that == compares, which keeps hashing consistent with
            // equality.
            return Id.GetHashCode();
        }
    }
}
