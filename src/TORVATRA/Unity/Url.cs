/*
 * Pairs a URL value with a type string; Type lists the three known type strings: mobile, touch and
 * canvas.
 */
using System;
using UnityEngine;

namespace TORVATRA.Unity
{
	public class Url {
		public static class Type {
			public static readonly string Mobile = "mobile";
			public static readonly string Touch  = "touch";
			public static readonly string Canvas = "canvas";
		}

		public string value;
		public string type;
	}
}
