/*
 * Asks the localization route for the "en" dictionary with "en" as fallback. It checks one entry's
 * text and that both localization headers answer "True".
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using Xunit;

namespace Lanvafen.Tests
{
    public class LocalizationControllerTests
    {
        [Fact]
        public void GetDictionary_AnswersTheNeutralTextsWithBothHeaders()
        {
            var response = WebApiHost.Send("api/localization/getDictionary/en?fallbackLanguage=en");

            // The body is the assert message, so a failed call shows the server's error.
            Assert.True(response.StatusCode == HttpStatusCode.OK, response.Content.ReadAsStringAsync().Result);
            var dictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(response.Content.ReadAsStringAsync().Result);
            Assert.Equal("Все", dictionary["All"]);
            Assert.Equal("True", response.Headers.GetValues("Localization-exists").Single());
            Assert.Equal("True", response.Headers.GetValues("Localization-complete").Single());
        }
    }
}
