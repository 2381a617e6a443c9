/*
 * Defines the JSON message shapes for login and device linking. BaseResponse<T> wraps any payload
 * with an error code and message, and the request classes pair a SourceId with a LoginSource.
 * LoginRequest also derives an AccountId by normalizing its id text and appending the source name.
 */
using System;
using System.Text.RegularExpressions;

using GalnoVik.Login.Ids;
using GalnoVik.Login.Infos;

namespace GalnoVik.Login.RequestResponses
{
    public class BaseResponse
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }

        public BaseResponse()
        {
            // ErrorMessage starts as empty text rather than null, so a reply that omits the field
            // still yields a usable string.
            this.ErrorMessage = string.Empty;
        }
    }

    public class BaseResponse<T> : BaseResponse
    {
        public T Data { get; set; }

        public BaseResponse() 
        {            
        }
    }

    public class ConnectRequest
    {
        public LoginRequest From { get; set; }
        public LoginRequest To { get; set; }

        /// <summary>
        /// Both sides start with LoginRequest defaults (Invalid id, LoginSource.None), so neither
        /// is null before it is filled in.
        /// </summary>
        public ConnectRequest()
        {
            this.From = new LoginRequest();
            this.To = new LoginRequest();
        }
    }

    public class LinkNewDeviceRequest
    {
        public long PlayerId { get; set; }
        public string Code { get; set; }

        public LinkNewDeviceRequest()
        {         
        }
    }

    public class LinkNewDeviceResponse
    {
        public string Data { get; set; }

        public LinkNewDeviceResponse()
        {         
        }
    }

    public class LinkOldDeviceRequest
    {
        public long PlayerId { get; set; }
        public string Data { get; set; }

        public LinkOldDeviceRequest()
        {         
        }
    }

    public class LinkOldDeviceResponse
    {
        public string Code { get; set; }
        public int Expired { get; set; }

        public LinkOldDeviceResponse()
        {         
        }
    }

    public class LoginRequest
    {
        public SourceId Id { get; set; }
        public LoginSource Source { get; set; }

        public LoginRequest()
        {
            this.Id = SourceId.Invalid;
            this.Source = LoginSource.None;
        }

        /// <summary>
        /// Also trims surrounding whitespace before uppercasing, so " ab-cd-12 " becomes "ABCD12".
        /// The pattern "-" matches only a literal hyphen.
        /// </summary>
        public static string PurifyId(string id)
        {
            // 문자열 비교를 위해 id를 정제함.
            // - 문자열을 모두 대문자로 변경
            // - 하이픈('-')을 제거
            var idwoSpace = id.Trim().ToUpper();
            return Regex.Replace(idwoSpace, "-", string.Empty);
        }

        public AccountId GetAccountId()
        {
            // The == operator compares by value, so any Id equal to SourceId.Invalid returns
            // AccountId.Invalid, not only that shared instance.
            if (this.Id == null || this.Id == SourceId.Invalid)
            {
                return AccountId.Invalid;
            }

            // id는 { 공급자 아이디 + '@' + 로그인 소스 }로 만들어짐.
            // - 공급자 아이디: { 문자열을 모두 대문자로 변경 + 하이픈('-')을 제거 }된 값.
            var myId = PurifyId(this.Id.Id);
            // For example, an Id of "ab-12" yields "AB12@" followed by the source's ToString text.
            return new AccountId(string.Format("{0}@{1}", myId, this.Source.ToString()));
        }
    }

    public class LoginResponse
    {
        public PlayerInfo Me { get; set; }
        public bool NewPlayer { get; set; }

        public LoginResponse()
        {         
        }
    }
}
