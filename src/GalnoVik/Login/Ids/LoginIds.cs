/*
 * Wraps raw values in typed identifiers that compare by value instead of by reference. Identity<T>
 * holds the shared equality, hashing and text logic, and its JSON form goes through
 * IdentitySerializer. PlayerId wraps a long and SourceId wraps a string. Each subclass offers a
 * static Invalid instance from its parameterless constructor, an implicit conversion to the raw
 * value and an explicit conversion from it.
 */
using System;

using Newtonsoft.Json;

namespace GalnoVik.Login.Ids
{
    [Serializable]
    [JsonConverter(typeof(IdentitySerializer))]
    public abstract class Identity<T>
    {
        /// <summary>
        /// Zero is the raw value behind PlayerId.Invalid.
        /// </summary>
        protected static readonly int InvalidId = 0;
        protected static readonly int InvalidIndex = -1;

        public T Id { get; private set; }

        public Identity(T id)
        {
            this.Id = id;
        }

        /// <summary>
        /// Matches any Identity&lt;T&gt; whose Id is equal by T's own Equals. A null Id on this
        /// side gives false, even against another null Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var identity = obj as Identity<T>;
            if ((object)identity == null)
            {
                return false;
            }

            if (this.Id == null)
            {
                return false;
            }

            return this.Id.Equals(identity.Id);
        }

        public bool Equals(Identity<T> that)
        {
            if ((object)that == null)
            {
                return false;
            }

            if (this.Id == null)
            {
                return false;
            }

            return this.Id.Equals(that.Id);
        }

        /// <summary>
        /// Hashes only Id, so instances that compare equal also hash alike, as dictionary keys
        /// require.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode(); 
        }

        public override string ToString()
        {
          return this.Id.ToString();
        }

        /// <summary>
        /// The reference check runs first, so two null references are equal and a single null side
        /// is not. Otherwise the Ids compare by value, so new PlayerId(5) == new PlayerId(5) is
        /// true even though they are two separate objects.
        /// </summary>
        public static bool operator==(Identity<T> lhs, Identity<T> rhs)
        {      
            if (Object.ReferenceEquals(lhs, rhs))
            {
                return true;
            }

            if ((object)lhs == null || (object)rhs == null)
            {
                return false;
            }
                        
            if (lhs.Id == null)
            {
                return false;
            }

            return lhs.Id.Equals(rhs.Id);
        }

        public static bool operator!=(Identity<T> lhs, Identity<T> rhs)
        {
            return (!(lhs == rhs));
        }
    }

    [Serializable]
    public sealed class PlayerId : Identity<long>
    {
        public static readonly PlayerId Invalid = new PlayerId();

        public PlayerId() : base(InvalidId) 
        { 
        }

        public PlayerId(long id)
            : base(id)
        {
        }

        public static implicit operator long(PlayerId identity)
        {
            return identity.Id;
        }

        public static explicit operator PlayerId(long id)
        {
            return new PlayerId(id);
        }
    }

    [Serializable]
    public sealed class SourceId : Identity<string>
    {
        public static readonly SourceId Invalid = new SourceId();

        public SourceId() : base(string.Empty) 
        {
        }

        public SourceId(string id) : base(id) 
        { 
        }

        /// <summary>
        /// True only for a non-null, non-empty Id, so SourceId.Invalid and a SourceId built from
        /// null are both invalid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(this.Id);
            }
        }

        public static implicit operator string(SourceId identity)
        {
            return identity.Id;
        }

        public static explicit operator SourceId(string id)
        {
            return new SourceId(id);
        }
    }
}
