/*
 * An account identity backed by a string. The empty-id instance serves as Invalid, an AccountId
 * converts implicitly to its string, and a string needs an explicit cast to become an AccountId.
 */
using System;

namespace GalnoVik.Login.Ids
{
    [Serializable]
    public sealed class AccountId : Identity<string>
    {
        public AccountId() : base(string.Empty)
        {
        }

        public AccountId(string id) : base(id)
        {
        }

        public static readonly AccountId Invalid = new AccountId();
		
        public static implicit operator string(AccountId identity)
        {
            return identity.Id;
        }

        public static explicit operator AccountId(string id)
        {
			return new AccountId(id);
		}
	}
}
