using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("DormeDor.Tests")]
