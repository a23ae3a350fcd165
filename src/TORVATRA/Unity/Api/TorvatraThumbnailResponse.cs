/*
 * Defines the thumbnail request, its response and a serializable thumbnail value that converts to
 * and from Thumbnail. The request path is thumbnail/{AppId}/{Pid joined by commas}. Format, size
 * and adjustVga live in Parameters, which the base class sends as query pairs for GET. The
 * response always leaves Thumbnails as a non-null collection.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TORVATRA.Unity.Api
{
    [Serializable]
    [Obsolete("use TORVATRA.Unity.RestApiHelper instead.")]
    public class TorvatraThumbnail
    {
        public string Id { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// The response relies on this conversion when it casts each parsed Thumbnail.
        /// </summary>
        public static implicit operator TorvatraThumbnail(Thumbnail other)
        {
            return new TorvatraThumbnail { Id = other.id, Url = other.url };
        }

        public Thumbnail Compat()
        {
            return new Thumbnail
            {
                id = this.Id,
                url = this.Url,
            };
        }
    }

    [Obsolete("use TORVATRA.Unity.RestApiHelper instead.")]
    public class TorvatraThumbnailRequest : TorvatraRequest<TorvatraThumbnailResponse>
    {
        public string AppId { get; set; }

        public IList<string> Pid { get; private set; }

        public TorvatraThumbnailRequest(TorvatraApi api) : base(api)
        {
            this.AppId = "@app";
            this.Pid = new List<string>();
        }

        protected override void BuildEndpoint(UriBuilder uri)
        {
            NetUtility.AppendEncodedPath(uri, "thumbnail");
            NetUtility.AppendEncodedPath(uri, this.AppId);
            // Several ids go into a single segment, so ["1","2"] becomes "1,2".
            NetUtility.AppendEncodedPath(uri, string.Join(",", Pid.ToArray()));
        }

        protected override TorvatraThumbnailResponse GetTorvatraResponse(RawResult response)
        {
            return new TorvatraThumbnailResponse(this, response);
        }

        internal string Format
        {
            // Both getters read the dictionary by key, so reading Format or Size before it has
            // been set throws KeyNotFoundException.
            get { return (string)Parameters["format"]; }
            set { Parameters["format"] = value; }
        }

        public ThumbnailSize Size
        {
            // Size is stored boxed, so the query sends the enum name through the request's
            // ToString.
            get { return (ThumbnailSize)Parameters["size"]; }
            set { Parameters["size"] = value; }
        }

        public bool IsAdjustVga
        {
            get { return Parameters.ContainsKey("adjustVga") && (string)Parameters["adjustVga"] == "on"; }
            set
            {
                // False removes the key instead of storing "off", so the query leaves adjustVga
                // out entirely.
                if (!value)
                {
                    Parameters.Remove("adjustVga");
                }
                else
                {
                    Parameters["adjustVga"] = "on";
                }
            }
        }
    }

    [Obsolete("use TORVATRA.Unity.RestApiHelper instead.")]
    public class TorvatraThumbnailResponse : TorvatraResponse
    {
        public ReadOnlyCollection<TorvatraThumbnail> Thumbnails { get; private set; }

        public TorvatraThumbnailResponse(TorvatraThumbnailRequest request, RawResult response) : base(request, response)
        { 
        }

        protected override void LoadJson(RawResult response)
        {
            // A failed status or a missing entry both give an empty collection, so callers can
            // enumerate Thumbnails without a null check.
            if (IsSuccess)
            {
                var entry = LoadEntry<Thumbnail>(response);

                if (entry.GetEntry() != null) 
                {
                    Thumbnails = new ReadOnlyCollection<TorvatraThumbnail>(entry.GetEntry().Select(x => (TorvatraThumbnail)x).ToList());
                }
                else
                {
                    Thumbnails = new ReadOnlyCollection<TorvatraThumbnail>(new TorvatraThumbnail[] {});
                }
            }
			else
			{
				Thumbnails = new ReadOnlyCollection<TorvatraThumbnail>(new TorvatraThumbnail[] {});
			}
        }
    }
}
