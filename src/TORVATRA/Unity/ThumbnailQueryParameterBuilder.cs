/*
 * Maps the thumbnail size enum and the VGA-adjust flag onto string entries in the inherited
 * _parameters dictionary, under the keys size and adjust_vga. Each getter decodes the stored
 * string, and each setter either encodes the value or removes the key, so an unset option is
 * simply absent.
 */
using System;
using System.Collections.Generic;
using TORVATRA.Unity.Api;

namespace TORVATRA.Unity
{
    /// <summary>
    /// サムネイル用APIを呼び出す際のクエリパラメータを構築するビルダークラスです。
    /// </summary>
    public class ThumbnailQueryParameterBuilder : QueryParameterBuilder
    {
        /// <summary>
        /// サムネイルサイズ
        /// </summary>
        public Thumbnail.Size? size
        {
            get
            {
                // A stored string other than the four known names returns null.
                switch (this._parameters["size"] as string)
                {
                    case "small":
                        return Thumbnail.Size.Small;
                    case "normal":
                        return Thumbnail.Size.Normal;
                    case "large":
                        return Thumbnail.Size.Large;
                    case "huge":
                        return Thumbnail.Size.Huge;
                    default:
                        return null;
                }
            }
            set
            {
                if (!value.HasValue)
                {
                    // Assigning null deletes the size entry instead of storing a null value.
                    this._parameters.Remove("size");
                }
                else
                {
                    switch (value.Value)
                    {
                        case Thumbnail.Size.Small:
                            this._parameters["size"] = "small";
                            break;
                        case Thumbnail.Size.Normal:
                            this._parameters["size"] = "normal";
                            break;
                        case Thumbnail.Size.Large:
                            this._parameters["size"] = "large";
                            break;
                        case Thumbnail.Size.Huge:
                            this._parameters["size"] = "huge";
                            break;
                        default:
                            // An enum value cast from an undefined integer, such as
                            // (Thumbnail.Size)99, reaches this branch and is rejected.
                            throw new ArgumentOutOfRangeException("value");
                    }
                }
            }
        }
        /// <summary>
        /// 縦横比を640x480に揃えて出力します。
        /// </summary>
        public bool adjustVga
        {
            get
            {
                // ContainsKey is checked first so that a missing entry reads as false, and only
                // the exact string "on" counts as true.
                return this._parameters.ContainsKey("adjust_vga") &&
                    this._parameters["adjust_vga"] as string == "on";
            }
            set
            {
                if (value)
                {
                    this._parameters["adjust_vga"] = "on";
                }
                else
                {
                    // False removes the key instead of storing an "off" value, which keeps the
                    // getter and the stored entry in step.
                    this._parameters.Remove("adjust_vga");
                }
            }
        }
    }
}
