/*
 * Carries a request's status code, rc value, body text and header map.
 */
using System.Collections.Generic;

namespace TORVATRA.Unity
{
	public class MakeRequestResult
	{
		public int statusCode;
		public int rc;
		public string body;
		public Dictionary<string, string> headers;
	}
}
