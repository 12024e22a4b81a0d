using System;
using System.Resources;

using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyCompany("Sample Software")]
[assembly: AssemblyCopyright("Sample Software")]
[assembly: AssemblyVersion("1.3.6.8")]
[assembly: ComVisible(false)]
[assembly: CLSCompliant(true)]
