// Stands in for the Skip attribute of the Beebyte Obfuscator (Beebyte.Obfuscator), which can't be
// had: it marks a type to keep its names when the build is obfuscated. Nothing here obfuscates, so
// it only marks.
using System;

namespace Beebyte.Obfuscator
{
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	public class SkipAttribute : Attribute
	{
	}
}
