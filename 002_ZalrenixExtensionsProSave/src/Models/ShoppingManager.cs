/*
 * Posts a basket to the service as multipart form data and returns the URI that the service sends
 * back. The constructor requires a base URL and an app id. UploadBasket combines the credentials
 * and the basket's flattened fields into one form and blocks on the POST. It accepts success and
 * 400 responses and reads the JSON result. A non-positive return code throws; otherwise any
 * rejected products are shown in a message box. Finally the return message is parsed as the result
 * URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;

namespace Zalrenix.Extensions.ProSave.Models
{
    public class ShoppingManager
    {
        private readonly Uri baseUri;
        private readonly string appId;
        private readonly string userId;
        private readonly string userToken;

        public ShoppingManager(string baseUrl, string appId, string userId, string userToken)
        {
            if (string.IsNullOrEmpty(baseUrl))
                throw new ShoppingException("BaseUrl is unassigned");

            if (string.IsNullOrEmpty(appId))
                throw new ShoppingException("AppId is unassigned");

            // new Uri throws for a malformed URL, so a bad setting fails here rather than at
            // upload time.
            this.baseUri = new Uri(baseUrl);
            this.appId = appId;
            this.userId = userId;
            this.userToken = userToken;
        }

        public Uri UploadBasket(Basket basket)
        {
            using var client = new HttpClient();
            var address = new Uri(this.baseUri, "api/external/pscreateupdatebasket");
            using var formDataContent = new MultipartFormDataContent();
            var basketDictionary = basket.ToDictionary();

            AddFormDataValue(formDataContent, "appID", this.appId);
            AddFormDataValue(formDataContent, "userID", this.userId);
            AddFormDataValue(formDataContent, "userToken", this.userToken);
            AddFormDataValues(formDataContent, basketDictionary);

            // Blocks the calling thread until the response arrives.
            using var response = client.PostAsync(address, formDataContent).Result;
            
            if (!response.IsSuccessStatusCode)
            {
                // A 400 response is allowed through so that its JSON body, via CheckResult,
                // supplies the error message and code.
                if (response.StatusCode != System.Net.HttpStatusCode.BadRequest)
                {
                    throw new ShoppingException(
                        string.Format("{0}: {1}", (int)response.StatusCode, response.ReasonPhrase));
                }
            }

            var content = response.Content.ReadAsStringAsync().Result;
            var result = JsonConvert.DeserializeObject<BasketResult>(content);
            // A return value of zero or less throws with the service message followed by the code
            // in parentheses.
            CheckResult(result.ReturnValue, result.ReturnMessage);

            // Rejected products do not stop the upload: the modal box lists each EAN with its
            // import message, and the URI is still returned.
            if (result.HasFailedProducts)
            {
                var failedProductInfos = result.FailedProducts.Select(GetProductResultInfo);
                var message = string.Join(Environment.NewLine, failedProductInfos);
                System.Windows.Forms.MessageBox.Show(message, "Error", System.Windows.Forms.MessageBoxButtons.OK);
            }

            // On success ReturnMessage is expected to hold an absolute URI; anything else makes
            // the Uri constructor throw.
            return new Uri(result.ReturnMessage);
        }

        private static string GetProductResultInfo(BasketResult.ProductResult result)
        {
            return string.Format("{0}, {1}", result.Ean, result.ImportMessage);
        }

        private static void CheckResult(int result, string message)
        {
            if (result <= 0)
            {
                throw new ShoppingException(string.Format("{0} ({1})", message, result));
            }
        }

        private static void AddFormDataValues(MultipartFormDataContent content, IEnumerable<KeyValuePair<string, string>> values)
        {
            // Null or empty values are skipped, which drops the unused one of ean or sourceID for
            // each item and any missing header field.
            foreach (var kv in values.Where(kv => !string.IsNullOrEmpty(kv.Value)))
                AddFormDataValue(content, kv.Key, kv.Value);
        }

        private static void AddFormDataValue(MultipartFormDataContent content, string key, string value)
        {
            // The field name is sent wrapped in quotes as the form-data name.
            content.Add(new StringContent(value), string.Format("\"{0}\"", key));
        }
    }
}
