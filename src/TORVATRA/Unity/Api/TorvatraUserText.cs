/*
 * Holds one user-text record and builds it from the wire type UserText. The two timestamps use a
 * converter fixed to one pattern.
 */
using System;
using System.ComponentModel;
using UnityEngine;

namespace TORVATRA.Unity.Api
{
    [Serializable]
    [Obsolete("use TORVATRA.Unity.RestApiHelper instead.")]
    public class TorvatraUserText
    {
        public string TextId { get; set; }
        public string AppId { get; set; }
        public string AuthorId { get; set; }
        public string OwnerId { get; set; }
        public string Data { get; set; }
        public UserTextStatus Status { get; set; }
        [TypeConverter(typeof(CustomDateTimeConverter))]
        public DateTime? CreatedTime { get; set; }
        [TypeConverter(typeof(CustomDateTimeConverter))]
        public DateTime? ModifiedTime { get; set; }

        private class CustomDateTimeConverter : TORVATRA.Unity.TorvatraDateTimeConverter
        {
            public override string FormatString
            {
                // The getter always returns this pattern and ignores whatever the setter stored,
                // so times are formatted as date, a literal T and the time, with no fraction or
                // zone.
                get { return "yyyy-MM-dd\\THH:mm:ss"; }
                set { base.FormatString = value; }
            }
        }

        public static implicit operator TorvatraUserText(UserText other)
        {
            return new TorvatraUserText
            {
                TextId = other.textId,
                AppId = other.appId,
                AuthorId = other.authorId,
                OwnerId = other.ownerId,
                Data = other.data,
                Status = (UserTextStatus)(other.status.Value),
                CreatedTime = other.ctime,
                ModifiedTime = other.mtime,
            };
        }
    }
}
