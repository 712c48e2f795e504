/*
 * xUnit tests of ExtensionManager's string API, in which every answer is "code;data" text. The
 * AddInFolder fixture runs once for the class. It starts a local BasketService on a free port and
 * copies the ProSave add-in into a temporary folder with a config naming that URL. It also
 * compiles a decoy assembly beside the add-in and initializes the static manager on that folder.
 * Every test then shares that one manager, and settings a test sets remain for the tests after it.
 * For that reason, each test that needs a particular user calls SetUser first rather than relying
 * on order.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using ProSaveBasketService;
using Xunit;
using Zalrenix.Extensions;
using Zalrenix.Extensions.Models;
using Zalrenix.Extensions.ProSave.Models;

namespace Tests
{
    /// <summary>
    /// Calls ExtensionManager as the host does, with the ProSave add-in in a folder of its own and its
    /// .dll.config pointing at the basket service stand-in.
    /// </summary>
    public class ExtensionManagerTests : IClassFixture<ExtensionManagerTests.AddInFolder>
    {
        /// <summary>
        /// xUnit makes one instance for the whole class, hands it to each test's constructor and
        /// disposes it after the last test.
        /// </summary>
        public class AddInFolder : IDisposable
        {
            public readonly string BaseUrl;
            private readonly BasketService service;

            public AddInFolder()
            {
                // Each run gets its own free port, and the add-in's config below points at this
                // exact URL.
                BaseUrl = string.Format("http://127.0.0.1:{0}/", TestSupport.FreePort());
                // The service accepts only this user id and token; any other pair is answered with
                // ReturnValue -2.
                service = new BasketService(BaseUrl, "demo", "secret");
                service.Start();

                var folder = TestSupport.NewTempFolder();
                File.Copy(Path.Combine(TestSupport.BaseDirectory, "Zalrenix.Extensions.ProSave.dll"), Path.Combine(folder, "Zalrenix.Extensions.ProSave.dll"));
                File.WriteAllText(Path.Combine(folder, "Zalrenix.Extensions.ProSave.dll.config"),
                    "<configuration><appSettings><add key=\"BaseUrl\" value=\"" + BaseUrl + "\" /></appSettings></configuration>");
                // Beside it an add-in whose IExtension is another assembly's: found by the interface
                // name, it is no IExtension of this manager and must not spoil the list.
                new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                    new CompilerParameters { OutputAssembly = Path.Combine(folder, "Zalrenix.Extensions.Copy.dll") },
                    "namespace Zalrenix.Extensions { public interface IExtension { } public class CopyExtension : IExtension { } }");
                // If initialization does not answer "0;", fixture construction fails and with it
                // every test in the class.
                Assert.Equal("0;", ExtensionManager.InitializeExtensionManager(folder));
            }

            public void Dispose() => service.Stop();
        }

        private readonly AddInFolder addIns;

        public ExtensionManagerTests(AddInFolder addIns)
        {
            this.addIns = addIns;
        }

        /// <summary>
        /// The Id and Title become the basket's HostContainerId and HostContainerName, as the
        /// upload test checks.
        /// </summary>
        private static string OrderXml(params string[] lines) =>
            "<Order><Id>4711</Id><Title>Villa Nord</Title><OrderLines>" + string.Concat(lines) + "</OrderLines></Order>";

        /// <summary>
        /// Number is the only field that varies with the item text; whether it ends up as EAN or
        /// source id depends on its form.
        /// </summary>
        private static string Line(string number, string quantity, string price) =>
            $"<OrderLine><Number>{number}</Number><Quantity>{quantity}</Quantity><Text>Item {number}</Text><UnitName>stk</UnitName><NetUnitPrice>{price}</NetUnitPrice><SupplierName>Lys A/S</SupplierName></OrderLine>";

        /// <summary>
        /// The values stay in the shared manager after the test ends.
        /// </summary>
        private static void SetUser(string userId, string userToken)
        {
            Assert.Equal("0;", ExtensionManager.SetExtensionSettingValue("ProSave", "UserId", userId));
            Assert.Equal("0;", ExtensionManager.SetExtensionSettingValue("ProSave", "UserToken", userToken));
        }

        [Fact]
        public void Discovers_the_add_in_with_its_type_id_and_icons()
        {
            // Exactly one extension, because the decoy's IExtension is a different type from the
            // manager's.
            Assert.Equal(1, ExtensionManager.GetExtensionCount());
            Assert.Equal("0;ProSave", ExtensionManager.GetExtensionNames());
            Assert.Equal("0;OrderUpload", ExtensionManager.GetExtensionTypeId("ProSave"));

            // Hex text of the embedded bitmaps: "BM" and a 54 byte header before 24 bit pixels.
            var icon16 = ExtensionResponse.Parse(ExtensionManager.GetExtensionIcon16Data("ProSave"));
            var icon32 = ExtensionResponse.Parse(ExtensionManager.GetExtensionIcon32Data("ProSave"));
            Assert.StartsWith("424D", icon16.Data);
            // Two hex characters per byte: 2 * (54 + 768) = 1644 for 16x16. No row padding enters,
            // because 16 * 3 = 48 and 32 * 3 = 96 are both multiples of 4.
            Assert.Equal(2 * (54 + 16 * 16 * 3), icon16.Data.Length);
            Assert.Equal(2 * (54 + 32 * 32 * 3), icon32.Data.Length);
        }

        [Fact]
        public void Keeps_the_settings_it_is_given()
        {
            Assert.Equal("0;UserId;UserToken", ExtensionManager.GetExtensionSettingKeys("ProSave"));
            SetUser("someone", "token;with;semicolons");
            Assert.Equal("0;someone", ExtensionManager.GetExtensionSettingValue("ProSave", "UserId"));
            // Parse splits only at the first semicolon, so a token that itself holds semicolons
            // comes back whole in Data.
            Assert.Equal("token;with;semicolons", ExtensionResponse.Parse(ExtensionManager.GetExtensionSettingValue("ProSave", "UserToken")).Data);
            // An unknown key is no error; it answers code 0 with empty data.
            Assert.Equal("0;", ExtensionManager.GetExtensionSettingValue("ProSave", "Unknown"));
        }

        [Fact]
        public void Uploads_an_order_as_a_basket()
        {
            SetUser("demo", "secret");
            // The lines are given out of number order, with a fractional quantity (25.5) and a
            // price with three decimals (7.125).
            var answer = ExtensionManager.UploadOrder("ProSave", OrderXml(Line("KAB-3x1.5", "25.5", "7.125"), Line("5701234567890", "12", "89.95")));

            var response = ExtensionResponse.Parse(answer);
            Assert.Equal(0, response.ErrorCode);
            // Data is the service's ReturnMessage, its own prefix plus "baskets/" and the new
            // basket number.
            Assert.StartsWith(addIns.BaseUrl + "baskets/", response.Data);

            // The stand-in shows what it stored: lines sorted by number, EAN or source id, hundredths.
            var basket = JObject.Parse(new WebClient().DownloadString(response.Data));
            Assert.Equal("4711", (string)basket["HostContainerId"]);
            Assert.Equal("Villa Nord", (string)basket["HostContainerName"]);
            var lines = basket["Lines"].ToArray();
            // "5701234567890" sorts first because '5' comes before 'K'; as 13 digits it is an EAN,
            // while the other number goes to sourceID.
            Assert.Equal(new[] { "5701234567890", null }, lines.Select(l => (string)l["ean"]));
            Assert.Equal(new[] { null, "KAB-3x1.5" }, lines.Select(l => (string)l["sourceID"]));
            Assert.Equal(new[] { "1200", "2550" }, lines.Select(l => (string)l["qty"]));
            // 7.125 gives 712.5 hundredths, which rounds half to even to 712; 89.95 gives exactly
            // 8995.
            Assert.Equal(new[] { "8995", "712" }, lines.Select(l => (string)l["netPricePerUnit"]));
            Assert.Equal(new[] { "stk", "stk" }, lines.Select(l => (string)l["unit"]));
            Assert.Equal("Lys A/S", (string)lines[0]["vendorName"]);
        }

        [Fact]
        public void Answers_errors_as_codes()
        {
            Assert.Equal("1;Extension not found: Nope", ExtensionManager.GetExtensionTypeId("Nope"));
            Assert.Equal("1;Extension not found: Nope", ExtensionManager.UploadOrder("Nope", OrderXml()));
            // Truncated XML is reported as code 1 rather than thrown to the caller.
            Assert.StartsWith("1;", ExtensionManager.UploadOrder("ProSave", "<Order><Id>"));

            SetUser("demo", "wrong");
            // The service's message "Invalid user" and its ReturnValue -2 are folded into one
            // error text.
            Assert.Equal("1;Invalid user (-2)", ExtensionManager.UploadOrder("ProSave", OrderXml(Line("1", "1", "1"))));
        }

        [Fact]
        public void Response_text_reads_back()
        {
            var result = ExtensionResponse.Parse("0;a;b");
            Assert.Equal(0, result.ErrorCode);
            Assert.Equal("a;b", result.Data);
            Assert.Equal("0;a;b", result.ToString());

            // A non-zero code puts the rest of the text in ErrorMessage instead of Data, again
            // split at the first semicolon only.
            var error = ExtensionResponse.Parse("3;failed; badly");
            Assert.Equal(3, error.ErrorCode);
            Assert.Equal("failed; badly", error.ErrorMessage);
            Assert.Equal("3;failed; badly", error.ToString());

            Assert.Throws<ArgumentException>(() => ExtensionResponse.Parse("no separator"));
            Assert.Throws<ArgumentException>(() => ExtensionResponse.Parse("x;not a code"));
        }

        [Fact]
        public void Basket_rules()
        {
            // Sorted ordinally: "570123456789" is a prefix of the next two and so comes first, '0'
            // comes before 'X', and "B-2" comes after the digits.
            var order = Order.FromXml(OrderXml(
                Line("B-2", "0.125", "0.135"),
                Line("5701234567890", "2.5", "12.345"),
                Line("570123456789", "1", "1"),
                Line("570123456789X", "1", "1")));
            var items = Basket.FromOrder(order).Items;

            // Sorted by number; only 13 digits make an EAN number.
            Assert.Equal(new[] { "", "5701234567890", "", "" }, items.Select(i => i.EanNumber));
            Assert.Equal(new[] { "570123456789", "", "570123456789X", "B-2" }, items.Select(i => i.SourceId));
            // Hundredths, rounded half to even.
            Assert.Equal(new[] { 100, 250, 100, 12 }, items.Select(i => i.Quantity));
            // Price 12.345 becomes 1234.5, which rounds to 1234; 0.135 becomes 13.5, which rounds
            // to the even 14.
            Assert.Equal(new[] { 100, 1234, 100, 14 }, items.Select(i => i.NetPricePerUnit));

            // Publisher leaves out null values and keeps empty ones, which the form then drops.
            var basket = new Basket { HostContainerId = "1" };
            basket.Items.Add(new BasketItem { Text = "Spot", EanNumber = "", Quantity = 150 });
            var fields = basket.ToDictionary();
            // Field keys take the form content[index][field], with items indexed from 0.
            Assert.Equal("Spot", fields["content[0][name]"]);
            Assert.Equal("150", fields["content[0][qty]"]);
            Assert.Equal("", fields["content[0][ean]"]);
            Assert.False(fields.ContainsKey("content[0][unit]"));
            Assert.False(fields.ContainsKey("content[1][name]"));
        }

        [Fact]
        public void Shopping_manager_reports_setup_and_service_errors()
        {
            // Both the empty string and null count as unassigned, and the check happens in the
            // constructor.
            Assert.Equal("BaseUrl is unassigned", Assert.Throws<ShoppingException>(() => new ShoppingManager("", "app", "demo", "secret")).Message);
            Assert.Equal("AppId is unassigned", Assert.Throws<ShoppingException>(() => new ShoppingManager(addIns.BaseUrl, null, "demo", "secret")).Message);

            var manager = new ShoppingManager(addIns.BaseUrl + "elsewhere/", "app", "demo", "secret");
            // Under "elsewhere/" the service finds no route and answers 404; the manager reports
            // the HTTP status and reason as its message.
            Assert.Equal("404: Not Found", Assert.Throws<ShoppingException>(() => manager.UploadBasket(new Basket())).Message);
        }
    }
}
