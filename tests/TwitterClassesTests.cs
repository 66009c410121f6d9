/*
 * Unit tests fix the exact outputs of the helpers behind the Twitter sign-in code: string and
 * claim utilities in GenUtil, OAuth percent-encoding and signing in oAuthTwitter, and parsing of
 * the verify-credentials JSON into TwitterData. Each test builds its own inputs and objects and
 * compares against literal expected values.
 */
using SPTwitterAuthSPSVB2013.classes;
using Xunit;

namespace Security.Tests
{
    public class TwitterClassesTests
    {
        [Fact]
        public void GenUtilReadsLoginNamesAndBlankValues()
        {
            // A claims-encoded login and a padded plain name both yield the bare name, so callers
            // can pass either form.
            Assert.Equal("bob", GenUtil.ExtractLoginNameFromClaims("i:0#.f|AspNetSqlMembershipProvider|bob"));
            Assert.Equal("bob", GenUtil.ExtractLoginNameFromClaims(" bob "));
            // Whitespace-only text counts as blank just like null, while text with surrounding
            // spaces counts as present.
            Assert.True(GenUtil.IsNull(null));
            Assert.True(GenUtil.IsNull(" \t"));
            Assert.False(GenUtil.IsNull(" x "));
            // Null gives an empty string instead of an exception.
            Assert.Equal("", GenUtil.SafeTrim(null));
            Assert.Equal("12", GenUtil.SafeTrim(" 12 "));
            // Keys ignore case and leading spaces, so one user gets one key whatever form of the
            // name comes in.
            Assert.Equal(GenUtil.GetPropBagKeyName("bob"), GenUtil.GetPropBagKeyName(" Bob"));
            Assert.Equal("t1", GenUtil.JSONHelper.DeSerialize("{\"Token\":\"t1\",\"TokenSecret\":\"s1\"}").Token);
        }

        [Fact]
        public void OAuthSignsAsThePublishedExampleAndEncodesReservedCharacters()
        {
            // The signed POST of statuses/update in Twitter's "Creating a signature" example.
            var oAuth = new oAuthTwitter
            {
                ConsumerKey = "xvz1evFS4wEEPTGEFPHBog",
                ConsumerSecret = "kAzPIfP79Ty20p7aeg5IA8N2EOpkZ0VliBBeS8T7aCc",
                Token = "370773112-GmHxMAgYyLbNEtIKZeRNFsMKPR9EyMZeS9weJAEb",
                TokenSecret = "LsukesMgRwP8rfpOu3erTl4C94tRXMEQjU6YOh0gV"
            };
            // Signature receives postData as sent, so the status is encoded before signing.
            string postData = "status=" + oAuth.UrlEncode("Hello Ladies + Gentlemen, a signed OAuth request!");

            // Spaces become %20 rather than +, and the plus, comma and exclamation mark are
            // escaped.
            Assert.Equal("status=Hello%20Ladies%20%2B%20Gentlemen%2C%20a%20signed%20OAuth%20request%21", postData);
            // Passing the nonce and timestamp explicitly makes the signature deterministic, so it
            // can be compared to a fixed value.
            Assert.Equal("tnnArxj06cWHq44gCs1OSKk/jLY=", oAuth.Signature(oAuthTwitter.Method.POST,
                "https://api.twitter.com/1/statuses/update.json?include_entities=true", postData,
                "kYjzVBB8Y0ZFabxSWbWovY3uYSQ2pTgmZeNu2VS4cg", "1318622958"));
            // Only the unreserved marks stay literal; é becomes its two UTF-8 bytes.
            Assert.Equal("-._~%2A%27%28%29%3A%2F%3F%23%5B%5D%40%C3%A9", oAuth.UrlEncode("-._~*'():/?#[]@é"));
        }

        [Fact]
        public void TwitterDataReadsVerifyCredentialsWithAndWithoutStatus()
        {
            // The nested status object supplies the post text and time, and markup in the text is
            // kept raw.
            TwitterData withStatus = TwitterData.ProcessJsonResponseFromVerify(
                "{\"screen_name\":\"bob\",\"profile_image_url\":\"http://x/p.png\",\"status\":{\"text\":\"hi <b>\",\"created_at\":\"Sun Dec 13 21:43:21 +0000 2026\"}}");
            Assert.Equal("http://x/p.png", withStatus.ProfileImageUrl);
            Assert.Equal("hi <b>", withStatus.LatestPostText);
            Assert.Equal("Sun Dec 13 21:43:21 +0000 2026", withStatus.LatestPostCreatedAt);

            // Without a status object the post fields stay null rather than empty, so callers must
            // check for null.
            TwitterData withoutStatus = TwitterData.ProcessJsonResponseFromVerify("{\"profile_image_url\":\"http://x/p.png\"}");
            Assert.Equal("http://x/p.png", withoutStatus.ProfileImageUrl);
            Assert.Null(withoutStatus.LatestPostText);
            Assert.Null(withoutStatus.LatestPostCreatedAt);
        }
    }
}
