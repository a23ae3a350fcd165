/*
 * Pairs a URL string with its kind and converts to and from the wire type Url, which names the
 * kind as a string.
 */
using System;

namespace TORVATRA.Unity.Api
{
    [Obsolete("use TORVATRA.Unity.RestApiHelper instead.")]
    public class TorvatraUrl
    {
        public TorvatraUrl()
        {
        }

        public TorvatraUrl(UrlType type, string value)
        {
            Type = type;
            Value = value;
        }

        public string Value { get; set; }
        public UrlType Type { get; set; }

        public static implicit operator TorvatraUrl(Url other)
        {
            // Any type other than "touch" or "canvas", including null or an unknown string, is
            // read as Mobile.
            var type = UrlType.Mobile;
            if (other.type == "touch")
            {
                type = UrlType.Touch;
            }
            else if (other.type == "canvas")
            {
                type = UrlType.Canvas;
            }
            return new TorvatraUrl { Type = type, Value = other.value };
        }

        public Url Compat()
        {
            // A Type value outside the three known kinds leaves the wire type null.
            string type = null;
            if (Type == UrlType.Mobile)
            {
                type = "mobile";
            }
            else if (Type == UrlType.Touch)
            {
                type = "touch";
            }
            else if (Type == UrlType.Canvas)
            {
                type = "canvas";
            }
            return new Url
            {
                type = type,
                value = this.Value,
            };
        }
    }
}
