// Stand-in for Beebyte Obfuscator's marker attributes: no-ops (nothing is obfuscated here).
using System;

namespace Beebyte.Obfuscator
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
    public class SkipRenameAttribute : Attribute { }
}
