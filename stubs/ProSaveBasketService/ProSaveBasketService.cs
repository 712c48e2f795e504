// Stand-in for the ProSave basket service that the ProSave add-in (002) posts orders to; it is not
// that service. On 127.0.0.1 it takes POST api/external/pscreateupdatebasket with the multipart form
// of ShoppingManager, keeps each accepted basket under a new number and shows it at baskets/{number}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace ProSaveBasketService
{
    public class BasketService : Stubs.HttpStandIn
    {
        static readonly string[] ItemFields = { "ean", "name", "qty", "unit", "netPricePerUnit", "sourceID", "vendorName" };

        readonly string prefix;
        readonly string userId;
        readonly string userToken;
        readonly Dictionary<int, object> baskets = new Dictionary<int, object>();

        public BasketService(string prefix, string userId, string userToken) : base(prefix)
        {
            this.prefix = prefix;
            this.userId = userId;
            this.userToken = userToken;
        }

        /// <summary>
        /// Arguments: port, the user id and the user token it accepts; runs until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            var prefix = string.Format("http://127.0.0.1:{0}/", args[0]);
            new BasketService(prefix, args[1], args[2]).Start();
            Console.WriteLine("ProSave basket service stand-in at {0}", prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        protected override void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var path = request.Url.AbsolutePath.Trim('/');
            object answer;
            try
            {
                if (request.HttpMethod == "POST" && path == "api/external/pscreateupdatebasket")
                    answer = CreateBasket(ReadForm(request), response);
                else if (request.HttpMethod == "GET" && path.StartsWith("baskets/"))
                    answer = GetBasket(path.Substring("baskets/".Length), response);
                else
                    answer = Reply(response, 404, -1, "Not found: " + path);
            }
            catch (Exception e)
            {
                answer = Reply(response, 500, -1, e.Message);
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer, Formatting.Indented));
            response.ContentType = "application/json; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        object CreateBasket(Dictionary<string, string> form, HttpListenerResponse response)
        {
            if (!form.ContainsKey("appID"))
                return Reply(response, 400, -1, "appID is missing");
            if (Value(form, "userID") != userId || Value(form, "userToken") != userToken)
                return Reply(response, 400, -2, "Invalid user");

            var lines = new List<Dictionary<string, string>>();
            var failedProducts = new List<Dictionary<string, string>>();
            for (var i = 0; form.Keys.Any(k => k.StartsWith(string.Format("content[{0}]", i))); i++)
            {
                var item = ItemFields.ToDictionary(f => f, f => Value(form, string.Format("content[{0}][{1}]", i, f)));
                if (item["ean"] == null && item["sourceID"] == null)
                {
                    item["ImportMessage"] = "Neither ean nor sourceID given";
                    failedProducts.Add(item);
                }
                else
                {
                    lines.Add(item);
                }
            }

            int number;
            lock (baskets)
            {
                number = baskets.Count + 1;
                baskets[number] = new
                {
                    Number = number,
                    HostContainerId = Value(form, "hostContainerID"),
                    HostContainerName = Value(form, "hostContainerName"),
                    PurchaseRef = Value(form, "purchaseRef"),
                    Lines = lines
                };
            }
            return new { ReturnValue = number, ReturnMessage = prefix + "baskets/" + number, FailedProducts = failedProducts };
        }

        object GetBasket(string number, HttpListenerResponse response)
        {
            lock (baskets)
            {
                int key;
                return int.TryParse(number, out key) && baskets.ContainsKey(key) ? baskets[key] : Reply(response, 404, -1, "No basket " + number);
            }
        }

        static object Reply(HttpListenerResponse response, int status, int returnValue, string message)
        {
            response.StatusCode = status;
            return new { ReturnValue = returnValue, ReturnMessage = message };
        }

        static string Value(Dictionary<string, string> form, string key)
        {
            string value;
            return form.TryGetValue(key, out value) ? value : null;
        }

        static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            return ReadParts(request).ToDictionary(p => p.Headers.ContentDisposition.Name.Trim('"'), p => p.ReadAsStringAsync().Result);
        }
    }
}
