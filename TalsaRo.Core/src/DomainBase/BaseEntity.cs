using System;

namespace TalsaRo.Core.DomainBase
{
    /// <summary>
    /// Entity with an Id; a null key gets a new Guid. Two entities of one type with the same Id
    /// (compared as text, so a Guid and its string match) are equal, by Equals and by ==.
    /// </summary>
    public abstract class BaseEntity : IEntity
    {
        protected BaseEntity() : this(null)
        {
        }

        protected BaseEntity(object key)
        {
            Id = key ?? NewKey();
        }

        public object Id { get; private set; }

        public static object NewKey()
        {
            return Guid.NewGuid();
        }

        public override bool Equals(object obj)
        {
            var other = obj as BaseEntity;
            return other != null && other.GetType() == GetType() && other.Id.ToString() == Id.ToString();
        }

        public static bool operator ==(BaseEntity a, BaseEntity b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(BaseEntity a, BaseEntity b) => !(a == b);

        public override int GetHashCode()
        {
            return Id.ToString().GetHashCode();
        }
    }
}
