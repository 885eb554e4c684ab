using System;
using System.Diagnostics.CodeAnalysis;

[assembly: CLSCompliant(true)]
