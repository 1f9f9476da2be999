using System.Runtime.CompilerServices;

// The unit tests reach the internal serializers and helpers.
[assembly: InternalsVisibleTo("Brironix.ServiceModel.Tests")]
