using System.Reflection;
using Newtonsoft.Json;
using ValsaTor.BC;
using ValsaTor.BC.Models.Responses;
using ValsaTor.Helpers;
using Xunit;

namespace ValsaTor.Tests
{
    public class BCTests
    {
        /// <summary>
        /// bcsubscriptions HandleSubscriptions keeps the ERP's webhook subscriptions in line with
        /// its table: it creates, renews and deletes them through the HQ company's environment root
        /// (the table itself needs SQL Server).
        /// </summary>
        [Fact]
        public void HandleSubscriptions_CreatesRenewsAndDeletesSubscriptionsOfTheHqCompany()
        {
            var handler = new BCSubscriptionHandler();
            // Call reaches private methods by name. A rename makes GetMethod return null and fails
            // at run time, not at compile time.
            RestfulResponse Call(string name, params object[] args) =>
                (RestfulResponse)typeof(BCSubscriptionHandler).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(handler, args);
            string hq = Common.StaticVariables.CurrentHqClientState;
            // The fresh Guid in the URL keeps this subscription apart from records left by other
            // runs, so Contains and DoesNotContain match only this one.
            string notificationUrl = "https://hooks.example/" + Guid.NewGuid();

            var created = JsonConvert.DeserializeObject<BCSubscription>(
                Call("CreateSubscription", notificationUrl, "api/v2.0/companies(3e3c3913-3d3f-ed11-97e8-000d3ab78230)/items", hq, "api/v2.0/subscriptions").Content);
            Assert.True(Call("RenewSubscription", hq, "api/v2.0/subscriptions", created.subscriptionId).IsSuccessStatusCode);
            Assert.Contains(TestEnvironment.Records("subscriptions"), r => (string)r["notificationUrl"] == notificationUrl && (string)r["clientState"] == hq);

            Assert.True(Call("DeleteSubscription", hq, "api/v2.0/subscriptions", created.subscriptionId).IsSuccessStatusCode);
            Assert.DoesNotContain(TestEnvironment.Records("subscriptions"), r => (string)r["notificationUrl"] == notificationUrl);
        }
    
        [Fact]
        public void FixNextLink_TurnsTheErpPagingLinkIntoAPathBelowTheEnvironment()
        {
            // The base URL and the environment segment are stripped. The query string, including
            // $skiptoken, is kept as it is.
            string link = Common.StaticVariables.BcBaseUrl + "ProductionCCGroup/api/v2.0/companies(c1)/customers?$skiptoken=20";

            Assert.Equal("api/v2.0/companies(c1)/customers?$skiptoken=20", Common.StaticVariables.FixNextLink(link));
        }
    }
}
