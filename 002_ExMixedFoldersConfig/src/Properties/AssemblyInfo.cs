using System.Runtime.CompilerServices;

// the tests run the Excel export and import (Excel/EditinExcel.cs) without the window
[assembly: InternalsVisibleTo("ExMixedFolders.Tests")]
