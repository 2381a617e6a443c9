// Stand-in for the game's purchase validation service (Validation/api/Validate/Purchase), written
// for this project from the client code (IAPManager.PurchaseRequest / PurchaseResponse).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Services
{
    /// <summary>
    /// PurchaseRequest { PlayerId, OrderId, ProductId, Token, Payload, Receipt } ->
    /// PurchaseResponse { Result, OrderId }. Every order sent is valid: Result is Success. Result is
    /// the client's enum PurchaseResult (None 0, Success 1, PurchaseError 2, ConsumeError 3), written
    /// as its number the way Newtonsoft writes enums by default.
    /// </summary>
    public class PurchaseService
    {
        public const int ResultSuccess = 1;
        public const int ResultPurchaseError = 2;

        public Answer Validate(string body)
        {
            JObject request = null;
            try
            {
                request = JsonConvert.DeserializeObject<JObject>(body ?? string.Empty);
            }
            catch (JsonException)
            {
            }

            var orderToken = request == null ? null : request["OrderId"];
            var orderId = orderToken == null || orderToken.Type == JTokenType.Null ? null : orderToken.ToString();
            var productToken = request == null ? null : request["ProductId"];
            var productId = productToken == null ? null : productToken.ToString();

            // A request without an order is the only thing refused; the client's failure path reads
            // any Result other than Success.
            int result = string.IsNullOrEmpty(orderId) ? ResultPurchaseError : ResultSuccess;

            var response = new JObject
            {
                ["Result"] = result,
                ["OrderId"] = orderId
            };
            return Answer.Json(response.ToString(Formatting.None),
                string.Format("order {0} product {1}: {2}", orderId, productId, result == ResultSuccess ? "Success" : "PurchaseError"));
        }
    }
}
