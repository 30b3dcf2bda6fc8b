/*
 * Static helpers that each turn one call into a Prime31 Facebook.instance Graph request: a photo
 * post to me/photos, an album listing under me/albums, and an album creation under me/albums. Each
 * passes the caller's completion handler through unchanged, so results come back only through that
 * callback.
 */
using System.Collections.Generic;

using Prime31;

public class FacebookExt
{
    public static void postImageNoStory( byte[] image, string message, System.Action<string,object> completionHandler )
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "picture", image },
                { "no_story","1"},
                { "message",message}
            };
        Facebook.instance.post( "me/photos", parameters, completionHandler );
    }

    public static void getAlbums(System.Action<string,object> completionHandler)
    {
        // The dictionary is empty, so the album listing sends no extra parameters.
        Dictionary<string, object> parameters = new Dictionary<string, object>{};
        Facebook.instance.get("me/albums", parameters, completionHandler);
    }

    public static void createAlbum(string albumName, System.Action<string,object> completionHandler)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
                {"name",albumName}
        };
        Facebook.instance.post("me/albums",parameters,completionHandler);
    }
}
