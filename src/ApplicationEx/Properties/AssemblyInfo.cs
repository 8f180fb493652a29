using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("ApplicationEx")]
[assembly: AssemblyProduct("ApplicationEx")]
[assembly: ComVisible(false)]
[assembly: Guid("3f6a2d1e-9b47-4c85-a0d3-7e12b5c46f08")]
[assembly: AssemblyVersion("1.0.0.0")]
