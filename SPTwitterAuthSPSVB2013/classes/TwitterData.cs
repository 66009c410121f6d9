/*
 * Holds a user's Twitter token pair, as read from stored JSON, together with the profile picture
 * and latest post taken from a verify_credentials response. Two routes fill the fields: JSON
 * deserialization fills Token and TokenSecret, and ProcessJsonResponseFromVerify fills only the
 * other three.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;

namespace SPTwitterAuthSPSVB2013.classes
{
    public class TwitterData
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string ProfileImageUrl { get; set; }
        public string LatestPostText { get; set; }
        public string LatestPostCreatedAt { get; set; }

        /// <summary>
        /// Reads the picture and the latest status from the body of account/verify_credentials;
        /// an account without a status leaves the post fields null.
        /// </summary>
        public static TwitterData ProcessJsonResponseFromVerify(string json)
        {
            // DeserializeObject gives a Dictionary<string, object> for a JSON object, so a body
            // that is not an object, such as an array, makes this cast throw.
            var user = (Dictionary<string, object>)new JavaScriptSerializer().DeserializeObject(json);
            var status = user.ContainsKey("status") ? user["status"] as Dictionary<string, object> : null;

            // Token and TokenSecret stay null in this result, so a caller that needs the tokens as
            // well must take them from another instance.
            return new TwitterData
            {
                ProfileImageUrl = user.ContainsKey("profile_image_url") ? user["profile_image_url"] as string : null,
                LatestPostText = status != null && status.ContainsKey("text") ? status["text"] as string : null,
                LatestPostCreatedAt = status != null && status.ContainsKey("created_at") ? status["created_at"] as string : null
            };
        }
    }
}
