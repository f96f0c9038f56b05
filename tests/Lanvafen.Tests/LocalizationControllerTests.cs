using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using Lanvafen.Analytics.PivotGrid;
using Newtonsoft.Json;
using Xunit;

namespace Lanvafen.Tests
{
    public class LocalizationControllerTests
    {
        private static HttpResponseMessage Get(string url)
        {
            var config = new HttpConfiguration();
            WebApiConfig.Register(config);
            config.EnsureInitialized();
            using (var client = new HttpClient(new HttpServer(config)))
                return client.GetAsync("http://localhost/" + url).Result;
        }

        [Fact]
        public void GetDictionary_AnswersTheNeutralTextsWithBothHeaders()
        {
            var response = Get("api/localization/getDictionary/en?fallbackLanguage=en");

            Assert.True(response.StatusCode == HttpStatusCode.OK, response.Content.ReadAsStringAsync().Result);
            var dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("Все", dictionary["All"]);
            Assert.Equal("True", response.Headers.GetValues("Localization-exists").Single());
            Assert.Equal("True", response.Headers.GetValues("Localization-complete").Single());
        }
    }
}
