// Stand-in for the Prime31 Social Networking plugin: Facebook Graph calls (Facebook.instance).
// Never signed in: every Graph request answers its completion handler with an error and no result.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class Facebook
	{
		const string NotSignedInError = "not signed in to Facebook";

		static readonly Facebook _instance = new Facebook();

		public static Facebook instance
		{
			get { return _instance; }
		}

		public void get(string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			Answer("GET", path, completionHandler);
		}

		public void post(string path, Dictionary<string, object> parameters, Action<string, object> completionHandler)
		{
			Answer("POST", path, completionHandler);
		}

		void Answer(string method, string path, Action<string, object> completionHandler)
		{
			Debug.Log("[Facebook] " + method + " " + path + ": " + NotSignedInError);
			if (completionHandler != null)
				completionHandler(NotSignedInError, null);
		}
	}
}
