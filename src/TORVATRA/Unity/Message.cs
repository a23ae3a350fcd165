/*
 * Holds a message's title, body, recipients and URLs; both lists start empty rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TORVATRA.Unity
{
	public class Message {
		public string title;
		public string body;
		public List<string> recipients = new List<string>();
		public List<Url> urls = new List<Url>();
	}
}
