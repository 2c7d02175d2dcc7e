/*
 * Checks the fallback order of LantavoTextWithLanguage.GetLocalizedText, with the texts written
 * compactly as language=body pairs.
 */
using System.Linq;
using De.Lantavo.Common.Model;
using Xunit;

namespace De.Lantavo.Client.Common.Tests
{
    public class TextWithLanguageTests
    {
        // "language=body;..." with an empty language for a neutral text.
        private static LantavoTextWithLanguage[] Texts(string texts)
        {
            // For example, "en-US=Hello;=Neutral" gives two texts, the second with a null
            // LanguageId; a pair without "=" throws.
            return texts.Split(';').Select(x => x.Split('='))
                .Select(x => new LantavoTextWithLanguage { LanguageId = x[0] == "" ? null : x[0], Body = x[1] }).ToArray();
        }

        /// <summary>
        /// Asking for de matches de-DE by prefix; fr has no match, so a neutral text wins, then
        /// en-US, then the first text.
        /// </summary>
        [Theory]
        [InlineData("en-US=Hello;=Neutral;de-DE=Hallo", "de", "Hallo")]
        [InlineData("en-US=Hello;=Neutral;de-DE=Hallo", "fr", "Neutral")]
        [InlineData("de-DE=Hallo;en-US=Hello", "fr", "Hello")]
        [InlineData("de-DE=Hallo;it-IT=Ciao", "fr", "Hallo")]
        public void LanguagePrefixThenNeutralThenEnglishThenFirst(string texts, string language, string expected)
        {
            Assert.Equal(expected, LantavoTextWithLanguage.GetLocalizedText(Texts(texts), language));
        }

        [Fact]
        public void NoTextsGiveNull()
        {
            // Both null and an empty array give null.
            Assert.Null(LantavoTextWithLanguage.GetLocalizedText(null, "de"));
            Assert.Null(LantavoTextWithLanguage.GetLocalizedText(new LantavoTextWithLanguage[0], "de"));
        }
    }
}
