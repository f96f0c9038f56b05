using System.Runtime.CompilerServices;

// The client tests reach the pivot editor's internal MDX and update-script builders.
[assembly: InternalsVisibleTo("Lanvafen.Client.Tests")]
